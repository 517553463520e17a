/*
 * Tuning asset for an icon bump: a scale factor, duration and DOTween ease for the in phase, and
 * the same three for the out phase, read-only to callers.
 */
using UnityEngine;
using DG.Tweening;

namespace fenlarix.rip.ui
{
    [CreateAssetMenu(fileName = "IconBumpAnimData", menuName = "Scriptable Objects/UI/Icon Bump Anim Data", order = 2)]
    public sealed class IconBumpAnimDataSO : ScriptableObject
    {
        /// <summary>
        /// These defaults apply only to newly created assets; values saved in an asset replace
        /// them.
        /// </summary>
        [SerializeField] private float bumpInFactor = 1.0f;
        [SerializeField] private float bumpInDuration = 1.0f;
        [SerializeField] private Ease bumpInEaseType = Ease.Linear;

        [SerializeField] private float bumpOutFactor = 1.0f;
        [SerializeField] private float bumpOutDuration = 1.0f;
        [SerializeField] private Ease bumpOutEaseType = Ease.Linear;

        public float BumpInFactor => bumpInFactor;
        public float BumpInDuration => bumpInDuration;
        public Ease BumpInEaseType => bumpInEaseType;

        public float BumpOutFactor => bumpOutFactor;
        public float BumpOutDuration => bumpOutDuration;
        public Ease BumpOutEaseType => bumpOutEaseType;
    }

}

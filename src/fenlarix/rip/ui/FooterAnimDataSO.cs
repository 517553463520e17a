/*
 * Tuning asset giving DOTween ease types and durations for hiding and for showing a footer, plus a
 * pause value, as read-only getters.
 */
using UnityEngine;
using DG.Tweening;

namespace fenlarix.rip.ui
{
    [CreateAssetMenu(fileName = "FooterAnimData", menuName = "Scriptable Objects/UI/Footer Anim Data", order = 1)]
    public sealed class FooterAnimDataSO : ScriptableObject
    {
        /// <summary>
        /// These fields lack the private keyword but are still private, as C# class members default
        /// to private.
        /// </summary>
        [SerializeField] Ease hideEaseType;
        [SerializeField] float hideDuration;

        [SerializeField] Ease showEaseType;
        [SerializeField] private float showDuration;

        [SerializeField] private float hideShowPauseDuration;            // pause between close and open

        public Ease     HideEaseType           => hideEaseType;
        public float    HideDuration           => hideDuration;
        public Ease     ShowEaseType           => showEaseType;
        public float    ShowDuration           => showDuration;
        public float    HideShowPauseDuration  => hideShowPauseDuration;
    } // public class FooterAnimDataSO : ScriptableObject
} // namespace fenlarix.rip.ui

/*
 * Holds tuning values for a sliding notification as an asset: durations and ease curves for slide
 * in and out, an icon bump in and out, a description fade-in, and a delay before hiding, each read
 * through a getter.
 */
using DG.Tweening;
using UnityEngine;

namespace fenlarix.rip.ui
{
    /// <summary>
    /// New assets made from this menu entry get the default file name FooterAnimData.
    /// </summary>
    [CreateAssetMenu(fileName = "FooterAnimData", menuName = "Scriptable Objects/UI/Slide Notification Anim Data", order = 1)]
    public sealed class SlideNotificationAnimDataSO : ScriptableObject
    {
        /// <summary>
        /// Durations start at zero and eases at Linear until set on the asset.
        /// </summary>
        [SerializeField] private float slideInDuration;
        [SerializeField] private Ease slideInEaseType = Ease.Linear;
        public float SlideInDuration => slideInDuration;

        public Ease SlideInEaseType => slideInEaseType;

        [SerializeField] private float slideOutDuration;
        [SerializeField] private Ease slideOutEaseType = Ease.Linear;
        public float SlideOutDuration => slideOutDuration;

        public Ease SlideOutEaseType => slideOutEaseType;

        [SerializeField] private float iconBumpInDuration;
        [SerializeField] private Ease iconBumpInEaseType = Ease.Linear;
        public float IconBumpInDuration => iconBumpInDuration;

        public Ease IconBumpInEaseType => iconBumpInEaseType;

        [SerializeField] private float iconBumpOutDuration;
        [SerializeField] private Ease iconBumpOutEaseType = Ease.Linear;
        public float IconBumpOutDuration => iconBumpOutDuration;

        public Ease IconBumpOutEaseType => iconBumpOutEaseType;

        [SerializeField] private float descriptionFadeInDuration;
        [SerializeField] private Ease descriptionFadeInEaseType = Ease.Linear;
        public float DescriptionFadeInDuration => descriptionFadeInDuration;

        public Ease DescriptionFadeInEaseType => descriptionFadeInEaseType;


        /// <summary>
        /// Unlike the other settings this has no ease partner; only a delay value is stored.
        /// </summary>
        [SerializeField] private float hideNotificationDelay;

        public float HideNotificationDelay => hideNotificationDelay;
    }
}

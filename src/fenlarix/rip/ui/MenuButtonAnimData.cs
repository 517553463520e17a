/*
 * Tuning data for menu button animations. Two serializable value classes describe a scale bump and
 * an alpha fade, each with separate in and out settings of delay, duration, target value and
 * DOTween ease, and the menu button asset holds two fades, two bumps and three state colours. None
 * of these types play any animation; they only expose serialized values through getters.
 */
using UnityEngine;

namespace fenlarix.rip.ui
{
    /// <summary>
    /// Marked Serializable so Unity stores it inline inside the owning asset rather than as a
    /// separate asset.
    /// </summary>
    [System.Serializable]
    public sealed class BumpAnimData
    {
        [SerializeField] float inDuration;
        [SerializeField] float inDelay;
        [SerializeField] float inScaleFactor;
        [SerializeField] DG.Tweening.Ease inEaseType;

        [SerializeField] float outDuration;
        [SerializeField] float outDelay;
        [SerializeField] float outScaleFactor;
        [SerializeField] DG.Tweening.Ease outEaseType;

        public float                InDuration  => inDuration;
        public float                InDelay     => inDelay;
        public float                InScaleFactor=> inScaleFactor;
        public DG.Tweening.Ease     InEaseType  => inEaseType;

        public float                OutDuration => outDuration;
        public float                OutScaleFactor => outScaleFactor;
        public DG.Tweening.Ease     OutEaseType => outEaseType;
        public float                OutDelay    => outDelay;
    }

    /// <summary>
    /// Same inline serialized form as BumpAnimData, but its targets are alpha values instead of
    /// scale factors.
    /// </summary>
    [System.Serializable]
    public sealed class FadeAnimData
    {
        [SerializeField] float fadeInDelay;
        [SerializeField] float fadeInDuration;
        [SerializeField] float fadeInAlpha;
        [SerializeField] DG.Tweening.Ease fadeInEaseType;

        [SerializeField] float fadeOutDelay;
        [SerializeField] float fadeOutDuration;
        [SerializeField] float fadeOutAlpha;
        [SerializeField] DG.Tweening.Ease fadeOutEaseType;

        // Public Props
        public float                FadeInDelay     => fadeInDelay;
        public float                FadeInDuration  => fadeInDuration;
        public float                FadeInAlpha     => fadeInAlpha;
        public DG.Tweening.Ease     FadeInEaseType  => fadeInEaseType;

        public float                FadeOutDelay    => fadeOutDelay;
        public float                FadeOutDuration => fadeOutDuration;
        public float                FadeOutAlpha    => fadeOutAlpha;
        public DG.Tweening.Ease     FadeOutEaseType => fadeOutEaseType;
    }

    /// <summary>
    /// The only asset-creating type in this file; the two classes above appear in it only as
    /// fields.
    /// </summary>
    [CreateAssetMenu(fileName = "MenuButtonAnimData", menuName = "Scriptable Objects/UI/Menu Button Anim Data", order = 1)]
    public sealed class MenuButtonAnimDataSO : ScriptableObject
    {
        /// <summary>
        /// Underline and diamond each get their own fade, so they can be tuned independently.
        /// </summary>
        [SerializeField] FadeAnimData underlineFadeAnimData;
        [SerializeField] FadeAnimData diamondFadeAnimData;

        /// <summary>
        /// Separate bumps let selecting and clicking play different scale animations.
        /// </summary>
        [SerializeField] BumpAnimData selectBumpAnimData;
        [SerializeField] BumpAnimData clickBumpAnimData;

        /// <summary>
        /// A new asset starts with all three colours as transparent black, since Color defaults to
        /// zero in every channel.
        /// </summary>
        [SerializeField] Color selectedColor;
        [SerializeField] Color unselectedColor;
        [SerializeField] Color disabledColor;

        public FadeAnimData             UnderlineFadeAnimData   => underlineFadeAnimData;
        public FadeAnimData             DiamondFadeAnimData     => diamondFadeAnimData;

        public BumpAnimData             SelectBumpAnimData      => selectBumpAnimData;
        public BumpAnimData             ClickBumpAnimData       => clickBumpAnimData;

        public Color                    SelectedColor           => selectedColor;
        public Color                    UnselectedColor         => unselectedColor;
        public Color                    DisabledColor           => disabledColor;
    }
} // namespace fenlarix.rip.ui

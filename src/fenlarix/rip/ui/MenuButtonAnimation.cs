/*
 * Animates a menu button with DOTween: hover and click fade an underline and two diamond images
 * and bump the label's font size, with timings from a MenuButtonAnimDataSO asset. In Start it
 * subscribes to the button's started events, and each animation's final tween calls back the
 * button's matching Complete method, so the button's flow goes on only when the animation ends.
 * Every tween targets this component, so each new animation first kills and completes whatever is
 * still running.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace fenlarix.rip.ui
{
    [RequireComponent(typeof(IButton))]
    public sealed class MenuButtonAnimation : MonoBehaviour, IButtonAnimation
    {
        [SerializeField] private MenuButtonAnimDataSO animData;

        [SerializeField] private Image underlineImage;
        [SerializeField] private Image diamondLeftImage;
        [SerializeField] private Image diamondRightImage;
        [SerializeField] private Text text;

        private IButton button;
        IButton IButtonAnimation.Button => button;

        /// <summary>
        /// Holds this as the interface, since explicit interface members can only be reached
        /// through an interface reference; InitialiseCallbacks subscribes them this way.
        /// </summary>
        private IButtonAnimation buttonAnimation;

        /// <summary>
        /// Base font size captured before any bump; hover targets are multiples of it, so repeated
        /// hovers do not compound. Example: 40 with a factor of 1.2 targets 48.
        /// </summary>
        private float fontSize;

        private void Awake()
        {
            button = GetComponentInChildren<IButton>();

            buttonAnimation = this;

            fontSize = text.fontSize;
        }

        private void Start()
        {
            InitialiseAnimData();

            // Once subscribed, later hover and press events wait for these animations to call the
            // button's Complete methods.
            InitialiseCallbacks();
        }

        private void InitialiseCallbacks()
        {
            button.onPointerEnterStarted += buttonAnimation.OnPointerEnter;
            button.onPointerExitStarted += buttonAnimation.OnPointerLeave;
            button.onButtonPressStarted += buttonAnimation.OnPointerClick;
        }

        public void InitialiseAnimData()
        {
           
        }

        void IButtonAnimation.OnPointerEnter(IButton button)
        {
            // Completing before killing jumps pending tweens to their end values and runs their
            // OnComplete, so an interrupted animation still calls its Complete method on the
            // button.
            DOTween.Kill(this, true);

            // Starting from the faded-out alpha makes each fade-in run over the same range.
            SetAlpha(underlineImage, animData.UnderlineFadeAnimData.FadeOutAlpha);
            SetAlpha(diamondLeftImage, animData.DiamondFadeAnimData.FadeOutAlpha);
            SetAlpha(diamondRightImage, animData.DiamondFadeAnimData.FadeOutAlpha);

            // These fades use scaled time, while the font tweens below use SetUpdate(true) and
            // keep running when time scale is zero.
            underlineImage
                .DOFade(animData.UnderlineFadeAnimData.FadeInAlpha, animData.UnderlineFadeAnimData.FadeInDuration)
                .SetTarget(this)
                .SetDelay(animData.UnderlineFadeAnimData.FadeInDelay)
                .SetEase(animData.UnderlineFadeAnimData.FadeInEaseType);

            diamondLeftImage
                .DOFade(animData.DiamondFadeAnimData.FadeInAlpha, animData.DiamondFadeAnimData.FadeInDuration)
                .SetTarget(this)
                .SetDelay(animData.DiamondFadeAnimData.FadeInDelay)
                .SetEase(animData.DiamondFadeAnimData.FadeInEaseType);

            diamondRightImage
               .DOFade(animData.DiamondFadeAnimData.FadeInAlpha, animData.DiamondFadeAnimData.FadeInDuration)
               .SetTarget(this)
               .SetDelay(animData.DiamondFadeAnimData.FadeInDelay)
               .SetEase(animData.DiamondFadeAnimData.FadeInEaseType);

            DOTween.To(TextScale, ScaleText, animData.SelectBumpAnimData.InScaleFactor * fontSize, animData.SelectBumpAnimData.InDuration)
                .SetTarget(this)
                .SetDelay(animData.SelectBumpAnimData.InDelay)
                .SetUpdate(true);

            // After OutDelay this tween takes the size to the out factor, and its completion calls
            // OnPointerEnterComplete on the button.
            DOTween.To(TextScale, ScaleText, animData.SelectBumpAnimData.OutScaleFactor * fontSize, animData.SelectBumpAnimData.InDuration)
                .SetTarget(this)
                .SetDelay(animData.SelectBumpAnimData.OutDelay)
                .SetUpdate(true)
                .OnComplete(OnPointerEnterAnimComplete);
        }

        private void OnPointerEnterAnimComplete()
        {
            button.OnPointerEnterComplete();
        }

        private void OnPointerLeaveAnimComplete()
        {
            button.OnPointerExitComplete();
        }

        private void OnPointerClickAnimComplete()
        {
            button.OnButtonPressComplete();
        }

        private void SetAlpha(Image image, float fAlpha)
        {
            image.color = new Color(image.color.r, image.color.g, image.color.b, fAlpha);
        }

        private float TextScale()
        {
            return text.fontSize;
        }

        private void ScaleText(float fValue)
        {
            // The cast truncates, so a target of 46.8 sets size 46.
            text.fontSize = (int)fValue;
        }

        void IButtonAnimation.OnPointerLeave(IButton button)
        {
            DOTween.Kill(this, true);

            // Snaps the size and alphas to their resting values at once, so the fades below start
            // from the faded-out alpha.
            ScaleText(animData.SelectBumpAnimData.OutScaleFactor * fontSize);
            SetAlpha(underlineImage, animData.UnderlineFadeAnimData.FadeOutAlpha);
            SetAlpha(diamondLeftImage, animData.DiamondFadeAnimData.FadeOutAlpha);
            SetAlpha(diamondRightImage, animData.DiamondFadeAnimData.FadeOutAlpha);

            // Exit completion waits for this underline fade's delay plus duration.
            underlineImage
                .DOFade(animData.UnderlineFadeAnimData.FadeOutAlpha, animData.UnderlineFadeAnimData.FadeOutDuration)
                .SetTarget(this)
                .SetDelay(animData.UnderlineFadeAnimData.FadeOutDelay)
                .SetEase(animData.UnderlineFadeAnimData.FadeOutEaseType)
                .SetUpdate(true)
                .OnComplete(OnPointerLeaveAnimComplete);

            diamondLeftImage
                .DOFade(animData.DiamondFadeAnimData.FadeOutAlpha, animData.DiamondFadeAnimData.FadeOutDuration)
                .SetTarget(this)
                .SetDelay(animData.DiamondFadeAnimData.FadeOutDelay)
                .SetEase(animData.DiamondFadeAnimData.FadeOutEaseType)
                .SetUpdate(true);

            diamondRightImage
                .DOFade(animData.DiamondFadeAnimData.FadeOutAlpha, animData.DiamondFadeAnimData.FadeOutDuration)
                .SetTarget(this)
                .SetDelay(animData.DiamondFadeAnimData.FadeInDelay)
                .SetEase(animData.DiamondFadeAnimData.FadeInEaseType)
                .SetUpdate(true);
        }

        void IButtonAnimation.OnPointerClick(IButton button)
        {
            DOTween.Kill(this, true);

            SetAlpha(underlineImage, animData.UnderlineFadeAnimData.FadeInAlpha);
            SetAlpha(diamondLeftImage, animData.DiamondFadeAnimData.FadeInAlpha);
            SetAlpha(diamondRightImage, animData.DiamondFadeAnimData.FadeInAlpha);

            // Click bumps scale from text.fontSize as left by the kill above, which has completed
            // any hover bump, not from the captured base.
            DOTween.To(TextScale, ScaleText, animData.ClickBumpAnimData.InScaleFactor * text.fontSize, animData.ClickBumpAnimData.InDuration)
                .SetTarget(this)
                .SetDelay(animData.ClickBumpAnimData.InDelay)
                .SetUpdate(true);

            // Its completion reaches OnButtonPressComplete, so MainMenu's actions run only after
            // the click bump ends.
            DOTween.To(TextScale, ScaleText, animData.ClickBumpAnimData.OutScaleFactor * text.fontSize, animData.ClickBumpAnimData.InDuration)
                .SetTarget(this)
                .SetDelay(animData.ClickBumpAnimData.OutDelay)
                .SetUpdate(true)
                .OnComplete(OnPointerClickAnimComplete);
        }

        void IButtonAnimation.OnEnable(IButton button)
        {
            
        }

        void IButtonAnimation.OnDisable(IButton button)
        {

        }
    }
}

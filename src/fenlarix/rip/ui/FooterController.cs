/*
 * Slides a footer vertically with DOTween between two positions. Shown is anchored y 0, and hidden
 * sits lower by the footer height plus half the divider height. Initialise, called from Awake,
 * waits until the end of the frame to measure. It then snaps to the start state and raises the
 * matching complete event. The complete callbacks set visibility, clear the tweener and raise the
 * events.
 */
using UnityEngine;

namespace fenlarix.rip.ui
{
    using DG.Tweening;
    using System.Collections;

    public sealed class FooterController : MonoBehaviour
    {
        public delegate void FooterShowAnimComplete();
        public event FooterShowAnimComplete OnFooterShowAnimComplete;

        public delegate void FooterHideAnimComplete();
        public event FooterHideAnimComplete OnFooterHideAnimComplete;


        [SerializeField]
        private FooterAnimDataSO footerAnimData;
        [SerializeField]
        private RectTransform footerRect;
        [SerializeField]
        private RectTransform footerDividerRect;
        [SerializeField]
        private bool bHideOnStart;


        /// <summary>
        /// Non-null only while a Show or Hide tween runs; Toggle ignores calls during that time.
        /// </summary>
        private Tweener tweener;

        /// <summary>
        /// Stays 0 until the delayed measurement, so hiding before then moves the footer to y 0.
        /// </summary>
        private float height;

        private bool isVisible;



        private bool isInitialised;



        public bool IsVisible { get { return isVisible; } }

        public RectTransform RootRect { get { return footerRect; } }

        private void Awake()
        {
            if (isInitialised) { return; }

            Initialise();
        }

        private void Start()
        {
        }
        private IEnumerator SetAfterAfterDelay() {
            yield return new WaitForEndOfFrame();
            height = RootRect.rect.height;
            // Example: a 60 high footer with a 4 high divider gives 62, so the hidden footer rests
            // 62 below its shown position.
            height += footerDividerRect.rect.height * 0.5f;

            if (bHideOnStart)
            {

                RootRect.anchoredPosition = new Vector2(RootRect.anchoredPosition.x, -height);
                OnHideFooterComplete();

            }
            else
            {

                RootRect.anchoredPosition = new Vector2(RootRect.anchoredPosition.x, 0);
                OnShowFooterComplete();
            }
        }



        public void Initialise()
        {

            if (isInitialised) { return; }
            isInitialised = true;
            StartCoroutine(SetAfterAfterDelay());
        }

        #region Methods - Public - FUNCTIONALITY
        /// <summary>
        /// Show and Hide can still be called directly during a tween; only Toggle waits.
        /// </summary>
        public void Toggle()
        {
            if (tweener != null) return;
            if (isVisible) { Hide(); } else { Show(); }
        }

        public void Show()
        {
            AkSoundEngine.PostEvent(AkEventId.PLAY_JOURNAL_FOOTER_OPEN, gameObject);
            tweener = RootRect.DOAnchorPosY(0, footerAnimData.ShowDuration).SetEase(footerAnimData.ShowEaseType).OnComplete(OnShowFooterComplete);
        }
        private void OnShowFooterComplete()
        {

            isVisible = true;
            tweener = null;

            if (OnFooterShowAnimComplete != null) OnFooterShowAnimComplete();
        }

        /// <summary>
        /// Jumps at once and leaves isVisible, the tweener and the events untouched.
        /// </summary>
        public void HideImmediate()
        {
            RootRect.DOAnchorPosY(-height, 0f);
        }

        public void Hide()
        {
            AkSoundEngine.PostEvent(AkEventId.PLAY_JOURNAL_FOOTER_CLOSE, gameObject);
            tweener = RootRect.DOAnchorPosY(-height, footerAnimData.HideDuration).SetEase(footerAnimData.HideEaseType).OnComplete(OnHideFooterComplete);
        }
        private void OnHideFooterComplete()
        {

            isVisible = false;
            tweener = null;

            if (OnFooterHideAnimComplete != null) OnFooterHideAnimComplete();
        }
        #endregion
    }
}

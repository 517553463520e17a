/*
 * Slides a notification panel in from the left along X with DOTween. It then plays an icon bump
 * that scales the icon up while fading it in, then scales it back while fading the description
 * text in. Only at the end of that chain is it marked visible and OnDialogueOpened raised. Hiding
 * slides the panel left by its own width, makes the icon and text transparent and raises
 * OnDialogueClosed. Setup waits for the end of the first frame so the width is known, and Stop and
 * Resume act on the slide tween held in _tweener.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace fenlarix.rip.ui
{
    public sealed class NotificationSlideAnimator : MonoBehaviour, IDialogueGUI
    {
        /* Private */

        #region Member Variables

        private bool bVisible;

        /// <summary>
        /// Read after layout. The hidden X position is minus this width, e.g. a width of 400 hides
        /// the panel at x = -400 and shows it at x = 0.
        /// </summary>
        private float _rectTransformWidth;

        private TweenCallback _tweenCallback;
        /// <summary>
        /// Holds only the slide tween; it is set to null when a slide finishes, so Stop and Resume
        /// can tell whether a slide is running.
        /// </summary>
        private Tweener _tweener;
        private Sequence _tweenSequence;
        #endregion

        /* Inspector */

        #region SerializeField

        [SerializeField]
        private RectTransform _rectTransform;

        [SerializeField]
        private RectTransform _iconRectTransform;

        [SerializeField]
        private Text _descriptionText;

        /// <summary>
        /// Found at initialisation among the icon transform's children, inactive ones included.
        /// </summary>
        private Image _iconImage;

        /// <summary>
        /// Each visible and hidden pair keeps the RGB captured at start-up and differs only in
        /// alpha, 1 or 0, so fading never changes the hue.
        /// </summary>
        private Color _iconVisibleColour;
        private Color _iconHiddenColour;

        private Color _textVisibleColour;
        private Color _textHiddenColour;

        [SerializeField]
        private bool _hideOnStart;
        #endregion

        /* Pseudo private */

        #region Animation Data

        [SerializeField]
        private SlideNotificationAnimDataSO animData;

        private float ShowDuration { get { return animData.SlideInDuration; } }
        private float HideDuration { get { return animData.SlideOutDuration; } }
        private Ease ShowEaseType { get { return animData.SlideInEaseType; } }
        private Ease HideEaseType { get { return animData.SlideOutEaseType; } }

        private float IconBumpInDuration { get { return animData.IconBumpInDuration; } }
        private Ease IconBumpInEaseType { get { return animData.IconBumpInEaseType; } }

        private float IconBumpOutDuration { get { return animData.IconBumpOutDuration; } }
        private Ease IconBumpOutEaseType { get { return animData.IconBumpOutEaseType; } }

        private float DescriptionFadeInDuration { get { return animData.DescriptionFadeInDuration; } }
        private Ease DescriptionFadeInEaseType { get { return animData.DescriptionFadeInEaseType; } }

        /// <summary>
        /// The bump grows the icon to 1.2 times its size, then returns it to 1.0.
        /// </summary>
        private float IconBumpInScale { get { return 1.2f; } }
        private float IconBumpOutScale { get { return 1.0f; } }

        #endregion

        /* Public */

        #region Public Properties

        bool IDialogueGUI.Visible { get { return bVisible; } }

        #endregion

        #region Public Events

        public event DialogueClosed OnDialogueClosed;
        public event DialogueOpened OnDialogueOpened;

        #endregion

        #region Public Functions

        /// <summary>
        /// bVisible turns true only after the icon bump chain ends and false when a hide completes.
        /// A show request made during a slide-in is therefore not blocked and starts a new slide
        /// tween.
        /// </summary>
        void IDialogueGUI.HideDialogue() { if (!bVisible) return; PlaySlideOutAnim(); }
        void IDialogueGUI.ShowDialogue() { if (bVisible) return; PlaySlideOnAnim(); }

        #endregion

        /* Private */

        #region MonoBehaviour Functions

        private void Awake()
        {
            if (null == _rectTransform)
                Debug.LogError("Null member variable _rectTransform - check setup!");

            // Until this coroutine runs, the width, icon image and colour fields keep their
            // default values.
            StartCoroutine(InitialiseAfterFirstFrame());
        }

        private IEnumerator InitialiseAfterFirstFrame()
        {
            // just need a moment - should be the end of first frame
            yield return new WaitForEndOfFrame();

            // once all initialisation of components has occurred, we can now
            // determine the width
            _rectTransformWidth = _rectTransform.rect.width;

            _iconImage = _iconRectTransform.GetComponentInChildren<Image>(true);

            _iconVisibleColour = new Color(_iconImage.color.r, _iconImage.color.g, _iconImage.color.b, 1);
            _iconHiddenColour = new Color(_iconImage.color.r, _iconImage.color.g, _iconImage.color.b, 0);

            _textVisibleColour = new Color(_descriptionText.color.r, _descriptionText.color.g, _descriptionText.color.b, 1);
            _textHiddenColour = new Color(_descriptionText.color.r, _descriptionText.color.g, _descriptionText.color.b, 0);

            // With _hideOnStart set, the panel snaps off-screen and the hide completion runs, so
            // the icon and text go transparent and OnDialogueClosed fires. Otherwise it snaps to x
            // = 0 and plays the icon bump as if it had just slid in.
            if (_hideOnStart)
            {
                _rectTransform.anchoredPosition = new Vector2(-_rectTransformWidth, _rectTransform.anchoredPosition.y);
                OnHideNotificationComplete();
            }
            else
            {
                _rectTransform.anchoredPosition = new Vector2(0, _rectTransform.anchoredPosition.y);
                OnShowNotificationComplete();
            }
        }

        #endregion

        #region Animation Functions

        private void PlaySlideOnAnim()
        {
            // Moves to x = 0 from wherever the panel currently is. When it finishes, it starts the
            // icon bump.
            _tweener = _rectTransform.DOAnchorPosX(0, ShowDuration).SetEase(ShowEaseType).OnComplete(OnShowNotificationComplete);
        }

        private void PlaySlideOutAnim()
        {
            _tweener = _rectTransform.DOAnchorPosX(-_rectTransformWidth, HideDuration).SetEase(HideEaseType).OnComplete(OnHideNotificationComplete);
        }
        #endregion

        #region Callbacks
        private void OnShowNotificationComplete()
        {
            // Clearing the reference tells Stop that no slide is playing while the bump runs.
            _tweener = null;

            _tweenSequence = DOTween.Sequence();

            // bump
            _tweenSequence.Append(_iconRectTransform.DOScale(new Vector2(IconBumpInScale, IconBumpInScale), IconBumpInDuration)).SetEase(animData.IconBumpInEaseType).OnComplete(OnIconBumpInComplete);
            _tweenSequence.Join(_iconImage.DOColor(_iconVisibleColour, IconBumpInDuration));

            // Independent update makes the sequence run on unscaled time, so it still plays when
            // Time.timeScale is 0.
            _tweenSequence.SetUpdate(true);
            _tweenSequence.Play();
        }

        private void OnIconBumpInComplete()
        {
            _tweenSequence = DOTween.Sequence();

            // bump
            _tweenSequence.Append(_iconRectTransform.DOScale(new Vector2(IconBumpOutScale, IconBumpOutScale), IconBumpOutDuration)).SetEase(animData.IconBumpOutEaseType).OnComplete(OnIconBumpOutComplete);
            // The text fade has its own duration, so this sequence ends when the longer of the
            // bump-out and the fade finishes.
            _tweenSequence.Join(_descriptionText.DOColor(_textVisibleColour, animData.DescriptionFadeInDuration)).SetEase(animData.DescriptionFadeInEaseType);

            _tweenSequence.SetUpdate(true);
            _tweenSequence.Play();
        }

        private void OnIconBumpOutComplete()
        {
            bVisible = true;
            _tweener = null;

            if (null == OnDialogueOpened)
                return;

            OnDialogueOpened();
        }

        private void OnHideNotificationComplete()
        {
            bVisible = false;
            _tweener = null;

            // Resetting to the hidden colours lets the next show fade the icon and text in again.
            Reset();

            if (null == OnDialogueClosed)
                return;

            OnDialogueClosed();
        }

        #endregion

        #region Utility functions

        private void Reset()
        {
            _iconImage.color = _iconHiddenColour;
            _descriptionText.color = _textHiddenColour;
        }

        #endregion

        #region Public Functions

        /// <summary>
        /// When visible with no slide running, it snaps off-screen and completes the hide at once.
        /// When visible with a slide-out playing, Complete(true) jumps to its end and fires the
        /// hide callback. When not visible with a slide playing, Rewind returns it to its start
        /// without firing its callback.
        /// </summary>
        public void Stop()
        {
            // stop
            if(bVisible)
            {
                if (null == _tweener)
                {
                    _rectTransform.anchoredPosition = new Vector2(-_rectTransformWidth, _rectTransform.anchoredPosition.y);
                    OnHideNotificationComplete();
                }
                else if (_tweener.IsPlaying())
                {
                    _tweener.Complete(true);
                }
            }
            else
            {
                if (null == _tweener)
                    return;

                if (!_tweener.IsPlaying())
                    return;

                _tweener.Rewind(true);
            }
        }

        /// <summary>
        /// Acts only while a slide tween is stored and playing and the panel is not visible. It
        /// then kills that tween and starts a new slide-in from the current position.
        /// </summary>
        public void Resume()
        {
            if (null == _tweener)
                return;

            if (_tweener.IsPlaying())
            {
                // if dialogue is visible, rewinding the tweener reverses it, which will be hidden
                // resuming the tween to play forward (and hide the dialogue)
                // so we will play the show anim here instead
                if (!bVisible)
                {
                    _tweener.Kill();
                    PlaySlideOnAnim();
                }
            }
        }
        #endregion

    }
}

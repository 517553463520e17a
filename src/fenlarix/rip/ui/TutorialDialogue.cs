/*
 * Shows and hides a modal tutorial panel that holds text, an optional backdrop, and next and close
 * buttons. While the panel is visible, the static InputManager.IsInputEnabled is switched off.
 * Show turns the root object on or off. Showing switches input off at once, while hiding switches
 * it back on only at the end of the frame through a coroutine. The close button hides the panel,
 * switches input on immediately and raises OnDialogueClosed; the next button only raises
 * OnNextButtonPressedCallback. If the component is destroyed while it still holds input off,
 * OnDestroy switches input back on.
 */
using System.Collections;
using fenlarix.rip;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace fenlarix.rip.ui
{
    public sealed class TutorialDialogue : MonoBehaviour, IDialogueGUI
    {
        [SerializeField]
        private GameObject _rootGO;

        [SerializeField]
        private Text _tutorialText;

        [SerializeField]
        private Button _nextButton;

        [SerializeField]
        private Button _closeButton;

        [SerializeField]
        private GameObject _closeButtonIcon;

        [SerializeField]
        private RawImage _backdrop;

        /// <summary>
        /// True from showing until the deferred re-enable runs, so OnDestroy knows whether it must
        /// restore input.
        /// </summary>
        private bool _isInputDisabled = false;

        public delegate void NextButtonPressed();

        private bool isVisible = false;

        public bool Visible
        {
            get { return isVisible; }
        }

        public FooterController Footer
        {
            // This dialogue has no footer, so callers of the interface get null.
            get { return null; }
        }

        public Button NextButton
        {
            get { return _nextButton; }
        }

        public void HideDialogue()
        {
            Show(false);
        }

        public void ShowDialogue()
        {
            Show(true);
        }

        public event DialogueClosed OnDialogueClosed;

        public event DialogueOpened OnDialogueOpened;

        public event TutorialDialogue.NextButtonPressed OnNextButtonPressedCallback;

// Unity Methods
        private void Awake()
        {
            // The panel starts hidden, matching isVisible being false.
            _rootGO.SetActive(false);
        }

// Public Methods
        public void SetText(string text)
        {
            _tutorialText.text = text;
        }

        public void SetBackdropImage(Texture2D backdropImage)
        {
            if (null == _backdrop)
            {
                // Fail silently, this means there isn't a backdrop image set up.
                return;
            }

            _backdrop.texture = backdropImage;

            if (backdropImage != null)
            {
                // Scales the backdrop width by the image aspect divided by the screen aspect,
                // leaving y and z unchanged. Example: a 2048x1024 image on a 1920x1080 screen
                // gives 2.0 / 1.778, so scale.x is about 1.125.
                float imageRatio = (float) Screen.width / Screen.height;
                Vector3 scale = _backdrop.transform.localScale;
                scale.x = (float) backdropImage.width / backdropImage.height / imageRatio;
                _backdrop.transform.localScale = scale;
            }

            // A null texture hides the backdrop instead of showing an empty image.
            _backdrop.enabled = backdropImage != null;
        }

// Private Methods
        private void Show(bool bShow)
        {
            isVisible = bShow;
            _rootGO.SetActive(bShow);

            if (bShow)
            {
                _isInputDisabled = true;
                InputManager.IsInputEnabled = false;
            }
            else
            {
                // Input stays off for the rest of this frame; the coroutine switches it on after
                // WaitForEndOfFrame.
                StartCoroutine(ReEnableInputNextFrame());
            }
        }

        private IEnumerator ReEnableInputNextFrame()
        {
            yield return new WaitForEndOfFrame();

            InputManager.IsInputEnabled = true;
            _isInputDisabled = false;
        }

// Events
        public void OnCloseButtonPressed()
        {
            AkSoundEngine.PostEvent(AkEventId.PLAY_SCREEN_CLOSE, this.gameObject);
            HideDialogue();
            // Input is switched on here at once as well. The coroutine started by HideDialogue
            // sets it again at the end of the frame and clears _isInputDisabled.
            InputManager.IsInputEnabled = true;
            if (OnDialogueClosed != null)
            {
                OnDialogueClosed.Invoke();
            }
        }

        public void OnNextButtonPressed()
        {
            if (OnNextButtonPressedCallback != null)
                OnNextButtonPressedCallback.Invoke();
        }

        public void ShowCloseButtonIcon()
        {
            ShowCloseButtonIcon(true);
        }

        public void HideCloseButtonIcon()
        {
            ShowCloseButtonIcon(false);
        }

        private void ShowCloseButtonIcon(bool bShow)
        {
            _closeButtonIcon.SetActive(bShow);
        }

        public void EnableCloseButton()
        {
            EnableCloseButton(true);
        }

        public void DisableCloseButton()
        {
            EnableCloseButton(false);
        }

        /// <summary>
        /// Toggles the Button component rather than its GameObject, so the button stays on screen
        /// but stops reacting to clicks.
        /// </summary>
        private void EnableCloseButton(bool bEnable)
        {
            _closeButton.enabled = bEnable;
        }

        private void OnDestroy()
        {
            // Coroutines stop when the component is destroyed, so if the deferred re-enable has
            // not run yet, input is restored here.
            if (_isInputDisabled)
            {
                InputManager.IsInputEnabled = true;
            }
        }
    } // TutorialDialogue
} // fenlarix.rip.ui

/*
 * Initialise finds a SettingsController among the children, inactive ones included, and
 * initialises it, or logs an error if none exists. Show and Hide activate or deactivate the whole
 * object. The close button plays a sound, hides the screen and then raises the close event.
 */
using UnityEngine;

namespace fenlarix.rip.ui
{
    public sealed class InGameSettingsScreen : MonoBehaviour
    {
        public delegate void OnButtonPressed();
        public event OnButtonPressed OnCloseButtonPressedCallback;

        private SettingsController _settingsController;

        public SettingsController SettingsController { get { return _settingsController; } }

        private void Update()
        {
        }

        public void Initialise()
        {
            _settingsController = GetComponentInChildren<SettingsController>(true);
            if (null == _settingsController) { Debug.LogError("Unable to find settings controller - check setup!"); return; }
            _settingsController.Initialise();
        }

        public void OnCloseButtonPressed()
        {
            AkSoundEngine.PostEvent(AkEventId.PLAY_SCREEN_CLOSE, gameObject);
            Hide();
            if (OnCloseButtonPressedCallback != null) OnCloseButtonPressedCallback();
        }
        public void Show()
        {
            Show(true);
        }

        public void Hide()
        {
            Show(false);
        }

        private void Show(bool bShow)
        {
            gameObject.SetActive(bShow);
        }
    }
}

/*
 * Wraps a UI Button and its Image so the button can be shown, hidden, enabled or dimmed.
 * Initialise must run before any other call. It caches the Button and Image and derives two
 * colours from the image's current colour, and the other methods use those cached references
 * without null checks.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace fenlarix.rip.ui
{
	[RequireComponent(typeof(Button))]
	public sealed class JournalButton : MonoBehaviour
	{
		//-----------------------------------------------
		// PUBLIC METHODS
		//-----------------------------------------------
        public Button Button
        {
            get { return button; }
        }

        public void Initialise()
        {
            if (bInitialised)
            {
                return;
            }

            button = GetComponentInChildren<Button>(true);
            image = GetComponentInChildren<Image>(true);

            // Both colours keep the image's RGB and differ only in alpha: an image at (0.2, 0.4,
            // 0.8, 0.5) gives (0.2, 0.4, 0.8, 1) enabled and (0.2, 0.4, 0.8, 0.6) disabled.
            enabledColour = new Color(image.color.r, image.color.g, image.color.b, 1.0f);
            disabledColour = new Color(image.color.r, image.color.g, image.color.b, fDisabledAlpha);

            bInitialised = true;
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
            button.gameObject.SetActive(bShow);
        }

        public void SetEnabled()
        {
            SetEnabled(true);
        }

        public void SetDisabled()
        {
            SetEnabled(false);
        }

        /// <summary>
        /// Disabling turns off the Button component, so clicks are ignored, while the button stays
        /// visible in the dimmed colour.
        /// </summary>
        private void SetEnabled(bool bEnabled)
        {
            button.enabled = bEnabled;
            image.color = bEnabled ? enabledColour : disabledColour;
        }

		//-----------------------------------------------
		// MEMBER VARIABLES
		//-----------------------------------------------
        private Button button;
        private Image image;
        private Color enabledColour;
        private Color disabledColour;
        private bool bInitialised;
        private float fDisabledAlpha = 0.6f;
	}
}

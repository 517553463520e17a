/*
 * Groups the journal's next, previous and close buttons and shows or hides them together.
 * Initialise runs each journal button's own Initialise once, which has to happen before they are
 * enabled or shown. Whether the close button is available is a stored flag that only takes effect
 * at the next Show or Hide.
 */
using UnityEngine;
using UnityEngine.UI;

namespace fenlarix.rip.ui
{
	public sealed class JournalButtonController : MonoBehaviour, IDialogueButtonController
	{
		//-----------------------------------------------
		// PUBLIC PROPERTIES
		//-----------------------------------------------
        public JournalButton NextButton
        {
            get { return nextButton; }
        }

        public JournalButton PrevButton
        {
            get { return prevButton; }
        }

        public Button CloseButton
        {
            get { return closeButton; }
        }

		//-----------------------------------------------
		// PUBLIC METHODS
		//-----------------------------------------------
        public void Initialise()
        {
            if (bInitialised)
            {
                return;
            }

            nextButton.Initialise();
            prevButton.Initialise();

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
            NextButton.gameObject.SetActive(bShow);
            PrevButton.gameObject.SetActive(bShow);
            // Example: after EnableCloseButton, Show displays all three buttons; after
            // DisableCloseButton, Show leaves the close button hidden. Changing the flag while the
            // buttons are already shown does nothing until Show or Hide is called again.
            CloseButton.gameObject.SetActive(bShow && bCloseButtonEnabled);
        }

        public void EnableCloseButton()
        {
            EnableCloseButton(true);
        }

        public void DisableCloseButton()
        {
            EnableCloseButton(false);
        }

        private void EnableCloseButton(bool bEnable)
        {
            bCloseButtonEnabled = bEnable;
        }

		//-----------------------------------------------
		// MEMBER VARIABLES
		//-----------------------------------------------
        [SerializeField] private JournalButton nextButton;
        [SerializeField] private JournalButton prevButton;
        [SerializeField] private Button closeButton;

		private bool bInitialised;
		private bool bCloseButtonEnabled;
		private bool bCloseButtonVisible;
	}
}

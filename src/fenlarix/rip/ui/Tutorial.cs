/*
 * Shows paged tutorial text in the HUD's TutorialDialogue while a WaitUntilNotifiedInteraction
 * runs. Awake registers for scene setup and subscribes to the interaction's start and end events.
 * OnInitialise fetches the dialogue from the HUD, so it must have run before the interaction
 * starts. Starting blocks pausing, hides the HUD, sets up Next and Close for the page count and
 * shows the dialogue. Closing the dialogue calls EndInteraction, and the end event unblocks
 * pausing and requests the HUD back.
 */
using UnityEngine;
using UnityEngine.UI;
#pragma warning disable 618


namespace fenlarix.rip.ui
{
	[RequireComponent(typeof (WaitUntilNotifiedInteraction))]
	public sealed class Tutorial : MonoBehaviour, ISceneSetup
	{
		public delegate void OnTutorialStarted();

		public event OnTutorialStarted OnTutorialStartedCallback;
		
		
		private WaitUntilNotifiedInteraction _waitUntilNotifiedInteraction;
		private TutorialDialogue			 _tutorialDialogue;

		[SerializeField]
		[TextArea]
		private string	 _tutorialText;

		[SerializeField]
		[TextArea]
		private string[] _tutorialTextList;

		[SerializeField]
		private Texture2D[] _backdropList;
		
		/// <summary>
		/// Indexes both _tutorialTextList and _backdropList; a page only gets a backdrop if
		/// _backdropList has an entry at that index.
		/// </summary>
		private int _currentTutorialTextIndex;

		private Button _nextPageButton;

		SceneSetupPriority ISceneSetup.Priority => SceneSetupPriority.Default;

		private void Awake() {
			(this as ISceneSetup).Register();
			
			_waitUntilNotifiedInteraction = GetComponent<WaitUntilNotifiedInteraction>();
			if (null != _waitUntilNotifiedInteraction) {
				_waitUntilNotifiedInteraction.OnInteractionStarted += OnInteractionStarted;
				_waitUntilNotifiedInteraction.OnInteractionEnded   += OnInteractionEnded;
			}
		}

		
		public void OnInteractionStarted(IInteraction interaction) {
			GameState.BlockPausing(this, true);
			Singleton<HUD>.Instance.RequestHideHud(gameObject, false);
			
			// Unsubscribing from the start event makes this a one-time run per instance.
			_waitUntilNotifiedInteraction.OnInteractionStarted -= OnInteractionStarted;

			_tutorialDialogue.OnDialogueClosed				+= OnDialogueClosed;
			_tutorialDialogue.OnNextButtonPressedCallback	+= OnNextPageButtonPressed;

			_nextPageButton = _tutorialDialogue.NextButton;

			// With a page list, two or more pages show Next and keep Close disabled until the last
			// page, while a single page shows Close at once. An empty list falls back to the
			// single _tutorialText. Example: three pages start at index 0 with Next shown and
			// Close disabled.
			if (_currentTutorialTextIndex < _tutorialTextList.Length) {
				if (_tutorialTextList.Length > 1) {
					_nextPageButton.gameObject.SetActive(true);
					_tutorialDialogue.DisableCloseButton();
				} else {
					_nextPageButton.gameObject.SetActive(false);
					_tutorialDialogue.EnableCloseButton();
				}

				_tutorialDialogue.SetText (_tutorialTextList[_currentTutorialTextIndex]);
			}
			else {
				_nextPageButton.gameObject.SetActive(false);
				_tutorialDialogue.EnableCloseButton();
				_tutorialDialogue.SetText (_tutorialText);
			}

			if (_currentTutorialTextIndex < _backdropList.Length)
				_tutorialDialogue.SetBackdropImage (_backdropList[_currentTutorialTextIndex]);

			
			// Raised after the buttons are set but before the dialogue is shown, so listeners can
			// change the button state first.
			OnTutorialStartedCallback?.Invoke();
				
				
			_tutorialDialogue.ShowDialogue();
		}

		public void OnInteractionEnded(IInteraction interaction) {
			GameState.BlockPausing(this, false);
			Singleton<HUD>.Instance.RequestShowHud(gameObject);
		}
		
		public void OnNextPageButtonPressed() {
			// Pre-increments: from index 0 the first press shows page 1. With three pages, the
			// second press reaches index 2, which is Length - 1, and the block below hides Next.
			_tutorialDialogue.SetText (_tutorialTextList [++_currentTutorialTextIndex]);

			if (_backdropList.Length > _currentTutorialTextIndex)
				_tutorialDialogue.SetBackdropImage (_backdropList[_currentTutorialTextIndex]);

			// On the last page Next is hidden and Close is enabled, unless the tutorial closes
			// through a cameo click.
			if (_currentTutorialTextIndex >= (_tutorialTextList.Length - 1)) {
				_nextPageButton.gameObject.SetActive (false);
				if (null == GetComponentInParent<Tutorial_RegisterForCameoClick>())
					_tutorialDialogue.EnableCloseButton();
			}
		}

		/// <summary>
		/// Clears the backdrop, removes both dialogue handlers, then ends the waiting interaction.
		/// </summary>
		public void OnDialogueClosed() {
			_tutorialDialogue.SetBackdropImage (null);
			_tutorialDialogue.OnDialogueClosed				-= OnDialogueClosed;
			_tutorialDialogue.OnNextButtonPressedCallback	-= OnNextPageButtonPressed;
			_waitUntilNotifiedInteraction.EndInteraction();
		}

		private void OnDestroy() {
			if (null != _waitUntilNotifiedInteraction) {
				_waitUntilNotifiedInteraction.OnInteractionStarted -= OnInteractionStarted;
			}

			if (null != _tutorialDialogue) {
				_tutorialDialogue.OnDialogueClosed -= OnDialogueClosed;
			}
		}

		void ISceneSetup.Register() {
			 Singleton<StageCoordinator>.Instance.RegisterSceneSetupInterface(this);
		}
		
		void ISceneSetup.Unregister() {
			Singleton<StageCoordinator>.Instance.UnregisterSceneSetupInterface(this);
		}
		
		void ISceneSetup.OnSceneBeacon() {}
		
		void ISceneSetup.OnAwake() {}

		void ISceneSetup.OnInitialise() {
			_tutorialDialogue = Singleton<HUD>.Instance.TutorialDialogue;
		}

		void ISceneSetup.OnStart() {}

		void ISceneSetup.OnSceneSetupComplete() {}
	}
}

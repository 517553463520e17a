/*
 * Lets a cameo click finish a Tutorial found on this object or its children, instead of the Close
 * button. When the tutorial starts, this component disables Close and waits for one cameo click.
 * That click re-enables Close and presses it through the dialogue.
 */
using UnityEngine;


namespace fenlarix.rip.ui
{
	public class Tutorial_RegisterForCameoClick : MonoBehaviour
	{
		private Tutorial _tutorial;
	
		private void Awake() {
			_tutorial = GetComponentInChildren<Tutorial>();
			if (_tutorial == null)
			{
				Debug.LogError("This component must be placed on a GameObject containing a Tutorial");
				return;
			}

			_tutorial.OnTutorialStartedCallback += OnTutorialStarted;
		}
		
		/// <summary>
		/// Runs after Tutorial has set its buttons, so disabling Close here overrides the Close
		/// that a single-page tutorial enables. Both subscriptions are removed after they fire
		/// once.
		/// </summary>
		private void OnTutorialStarted() {
			Singleton<HUD>.Instance.RequestShowHud(gameObject);
		
			_tutorial.OnTutorialStartedCallback -= OnTutorialStarted;
			Singleton<HUD>.Instance.TutorialDialogue.DisableCloseButton();
			
			Singleton<HUD>.Instance.CameoAnim.OnCameoClickCallback += OnCameoClick;
		}
		
		private void OnCameoClick() {
			Singleton<HUD>.Instance.TutorialDialogue.EnableCloseButton();
			Singleton<HUD>.Instance.CameoAnim.OnCameoClickCallback -= OnCameoClick;
			
			Singleton<HUD>.Instance.TutorialDialogue.OnCloseButtonPressed();
		}
	}
}

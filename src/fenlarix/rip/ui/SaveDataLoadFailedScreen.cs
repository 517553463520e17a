/*
 * Shows a save-load failure notice whose confirm button moves the front end to nextScreen. Start
 * caches the confirm button's IButton script, searching its children even when they are inactive.
 */
using System.Collections.Generic;
using fenlarix.rip.ui;
using UnityEngine;
using UnityEngine.UI;

namespace fenlarix.rip.ui
{
	public class SaveDataLoadFailedScreen : MonoBehaviour
	{
		[SerializeField] private FrontEndScreenController nextScreen;

		[SerializeField] private Button ConfirmButton;

		private FrontEndManager _frontEndManager;

		private List<IButton> buttons = new List<IButton>();
		// Use this for initialization
		void Start()
		{
			CacheButton(ConfirmButton);
		}

		private void CacheButton(Button button)
		{
			IButton buttonScript = button.GetComponentInChildren<IButton>(true);
			buttons.Add(buttonScript);
		}
		public void OnConfirmButton()
		{
			_frontEndManager = FindObjectOfType<FrontEndManager>();
			// Clears the selected state of each cached button before switching screens.
			foreach (var button in buttons)
			{
				button.OnDeselected();
			}
			_frontEndManager.SetFrontEndScreen(nextScreen);
		}
	}
}

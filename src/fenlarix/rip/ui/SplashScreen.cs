/*
 * Shows a timed splash screen, then switches to nextScreen. This happens after screenDuration, or
 * sooner through the close button or Space once pauseBeforeSkippableDuration has passed. The
 * timers use unscaled time, so they keep running while the time scale is zero.
 */
using fenlarix.rip.ui;
using UnityEngine;
using UnityEngine.UI;
using fenlarix.rip.savedata;

namespace fenlarix.rip.ui
{
	public class SplashScreen : MonoBehaviour
	{
		[SerializeField] private FrontEndScreenController nextScreen;
		[SerializeField] private float screenDuration = 5f;
		[SerializeField] private float pauseBeforeSkippableDuration = 1.0f;
		[SerializeField] private Button closeButton;
		[SerializeField] private eScreenSkippable skippableOn;

		[SerializeField] private string screenIDTag = string.Empty;

		private FrontEndManager _frontEndManager;
		private float timer;
		private float skippableTimer;

		// Use this for initialization
		void Start()
		{
			_frontEndManager = FindObjectOfType<FrontEndManager>();
			if (null != closeButton)
			{
				closeButton.gameObject.SetActive(false);
			}

			if (screenIDTag != string.Empty)
			{
				GameState.SetTaggedCounter(screenIDTag, 1);
			}
		}
		/// <summary>
		/// Unity calls OnEnable before the first Start, so when the screen first shows, its own
		/// Start has not yet marked the tag. Later enables skip it.
		/// </summary>
		private void OnEnable()
		{
			_frontEndManager = FindObjectOfType<FrontEndManager>();

			if (ShouldSkip())
			{
				_frontEndManager.SetFrontEndScreen(nextScreen);
			}
		}
		// Update is called once per frame
		void Update()
		{
			// With the default values, the button and Space work after 1 second, and the screen
			// closes by itself at 5 seconds.
			timer += Time.unscaledDeltaTime;
			skippableTimer += Time.unscaledDeltaTime;

			if (skippableTimer > pauseBeforeSkippableDuration)
			{
				if (null != closeButton)
				{
					closeButton.gameObject.SetActive(true);
				}
				if (Input.GetKeyDown(KeyCode.Space))
				{
					CloseScreen();
				}
			}
			if (timer >= screenDuration)
			{
				CloseScreen();
			}
		}
		public void OnCloseButton()
		{
			CloseScreen();
		}

		private void CloseScreen()
		{
			_frontEndManager.SetFrontEndScreen(nextScreen);
		}

		/// <summary>
		/// Skips when skippableOn is OnSaveGameExists and a save exists, or when the tag counter
		/// shows the screen was already seen.
		/// </summary>
		private bool ShouldSkip()
		{
			bool skip = false;
			if (skippableOn == eScreenSkippable.OnSaveGameExists)
			{
				if (SaveDataManager.SaveGameExists() == true)
				{
					skip = true;
				}
			}

			if (screenIDTag != string.Empty && GameState.GetTaggedCounter(screenIDTag) > 0)
			{
				skip = true;
			}

			return skip;
		}
	}
}

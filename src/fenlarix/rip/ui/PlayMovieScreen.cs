/*
 * Plays a video clip at most once per tag, then hands the front end on to nextScreen. Start fires
 * the start triggers. It goes straight to OnMovieEnd when the tag counter shows the clip was
 * already seen, when no clip is set, or when no VideoPlayerController exists. Otherwise it marks
 * the tag, plays the clip, notifies the HUD and hides the background. OnMovieEnd runs either
 * directly or from the player's playback-ended event. It undoes that setup, switches screens and
 * fires the end triggers.
 */
using System.Collections.Generic;
using fenlarix.rip.ui;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using TMPro;

namespace fenlarix.rip.ui
{
	public class PlayMovieScreen : MonoBehaviour
	{
		[SerializeField] private FrontEndScreenController nextScreen;
		[SerializeField] private GameObject CanvasBackground;
		[SerializeField] private VideoClip _videoClip;
		[SerializeField] private bool movieIsSkippable = true;
		[SerializeField] private string screenIDTag = string.Empty;
		[SerializeField] private List<MonoBehaviour> triggerEventsOnStart = new List<MonoBehaviour>();
		[SerializeField] private List<MonoBehaviour> triggerEventsOnEnd = new List<MonoBehaviour>();

		private VideoPlayerController _videoPlayer;
		private FrontEndManager _frontEndManager;

		void Start()
		{
			Triggerable.TriggerEvents(triggerEventsOnStart);

			// A counter above zero means this screen has already played. An empty tag turns the
			// check off, so the clip plays every time.
			if (screenIDTag != string.Empty && GameState.GetTaggedCounter(screenIDTag) > 0)
			{
				OnMovieEnd();
				return;
			}

			if (_videoClip == null)
			{
				OnMovieEnd();
				return;
			}

			if (screenIDTag != string.Empty)
			{
				GameState.SetTaggedCounter(screenIDTag, 1);
			}


			_videoPlayer = FindObjectOfType<VideoPlayerController>();
			if (_videoPlayer)
			{
				// Removing the handler before adding it leaves exactly one subscription, even if
				// it was already attached.
				_videoPlayer.OnMoviePlaybackEnded -= OnMovieEnd;

				_videoPlayer.OnMoviePlaybackEnded += OnMovieEnd;
				bool playSuccess = _videoPlayer.Play(_videoClip, fadeIn: true, FadeOut.FadeType.Default, movieIsSkippable);
				Singleton<HUD>.Instance.OnMovieStarted(null);

				if (CanvasBackground == null)
				{
					return;
				}
				CanvasBackground.SetActive(false);
			}
			else
			{
				Debug.LogError("Couldn't find Video Player!");
				OnMovieEnd();
			}
		}
		// Update is called once per frame
		void Update()
		{
		}

		private void OnMovieEnd()
		{
			if (_videoPlayer)
			{
				_videoPlayer.OnMoviePlaybackEnded -= OnMovieEnd;
			}

			if (CanvasBackground != null)
			{
				CanvasBackground.SetActive(true);
			}


			Singleton<HUD>.Instance.OnMovieEnded(null);

			if (_videoPlayer)
			{
				_videoPlayer.Stop();
			}
			_frontEndManager = FindObjectOfType<FrontEndManager>();

			_frontEndManager.SetFrontEndScreen(nextScreen);
			Triggerable.TriggerEvents(triggerEventsOnEnd);
		}
	}
}

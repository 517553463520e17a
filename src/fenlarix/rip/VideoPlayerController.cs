/*
 * Plays a VideoClip through a VideoPlayer and its AudioSource, handling preparation, skipping, an
 * end fade and a completion event. The public Play sets up the clip, audio routing and end fade.
 * The private Play(bool) then enables the target camera, starts Prepare and sets cuePlay. Update
 * starts playback once the player is prepared and marks playback as started once it reports
 * playing. It also lets Space seek near the end when skippable, begins the end fade, and raises
 * OnMoviePlaybackEnded on the frame playback stops.
 */
namespace fenlarix.rip
{
	using UnityEngine;
	using UnityEngine.Video;

	[ExecuteInEditMode]
	[AddComponentMenu("Video/VideoPlayerController")]
	public sealed class VideoPlayerController : MonoBehaviour
	{
		public delegate void MoviePlaybackEnded();

		[SerializeField] [HideInInspector] private VideoClip _movieClip;
		[SerializeField] [HideInInspector] private VideoPlayer _UnityVidPlayer;
		[SerializeField] [HideInInspector] private AudioSource _audioSource;
		private bool _isMoviePlaybackStarted;
		private bool skippable = true;
		public event MoviePlaybackEnded OnMoviePlaybackEnded;

		private void Awake()
		{
			// References are cached only in edit mode and kept by serialization; play mode uses
			// the serialized values.
			if(!Application.isPlaying)
			{
				_UnityVidPlayer = GetComponent<VideoPlayer>();
				_audioSource = GetComponent<AudioSource>();
			}
		}

		private FadeOut.FadeType fadeAtMovieEnd;
		private bool isFading;
		private const float blackoutTime = 0.2f;
		private const float fadeInTime = 0.4f;

		private double movieLength;

		public bool Play(VideoClip movieClip, bool fadeIn, FadeOut.FadeType endFadeType, bool movieIsSkippable)
		{
			if(movieClip == null)
			{
				return false;
			}

			_movieClip = movieClip;
			_UnityVidPlayer.clip = _movieClip;
			movieLength = _movieClip.length;

			_UnityVidPlayer.EnableAudioTrack(0, true);
			_UnityVidPlayer.controlledAudioTrackCount = movieClip.audioTrackCount;
			// Every audio track routes to the single AudioSource; with zero tracks the loop does
			// nothing.
			for (ushort i = 0; i < movieClip.audioTrackCount; i++)
			{
				_UnityVidPlayer.SetTargetAudioSource(i, _audioSource);
			}

			fadeAtMovieEnd = endFadeType;

			// Default resolves from fadeIn: true becomes InFromWhite, false becomes NoChange.
			// CalculateEndFade has no case for InFromWhite, so it starts no fade there.
			if(fadeAtMovieEnd == FadeOut.FadeType.Default)
			{
				fadeAtMovieEnd = fadeIn ? FadeOut.FadeType.InFromWhite : FadeOut.FadeType.NoChange;
			}

			skippable = movieIsSkippable;
			
			return Play(fadeIn);
		}

		private bool Play(bool fadeIn)
		{
			isFading = false;
			_UnityVidPlayer.targetCamera.enabled = true;

			// Prepare is asynchronous, so playback is deferred until Update sees isPrepared.
			_UnityVidPlayer.Prepare();
			cuePlay = true;

			return true;
		}

		private bool cuePlay;
		/// <summary>
		/// Seconds before the end that SkipToEnd seeks to.
		/// </summary>
		private float skipToEndBuffer = 2f;
		
		private void Update()
		{
			if(!Application.isPlaying)
			{
				return;
			}

			if(cuePlay && _UnityVidPlayer.isPrepared)
			{
				Play();
				cuePlay = false;
			}

			// Latching this flag makes completion an edge from playing to stopped, not the idle
			// state before playback begins.
			if(!_isMoviePlaybackStarted && _UnityVidPlayer.isPlaying)
			{
				_isMoviePlaybackStarted = true;
			}

			if (_UnityVidPlayer.isPlaying && skippable && Input.GetKeyDown(KeyCode.Space))
			{
				SkipToEnd();
				Debug.Log("VideoPlayer: Key 'Space' pressed. Skipping to end...");
			}

			CalculateEndFade();

			if(_isMoviePlaybackStarted && !_UnityVidPlayer.isPlaying)
			{
				_isMoviePlaybackStarted = false;
				OnMoviePlaybackComplete();
			}
		}

		private void CalculateEndFade()
		{
			if (!_isMoviePlaybackStarted)
			{
				return;
			}
			
			if(fadeAtMovieEnd == FadeOut.FadeType.NoChange)
			{
				return;
			}

			if(isFading)
			{
				return;
			}
			
			// time is short enough remaining -> start fading
			if(_UnityVidPlayer.time > movieLength - blackoutTime)
			{
				switch(fadeAtMovieEnd)
				{
					case FadeOut.FadeType.OutToBlack:
						FadeOut.Instance.TriggerTimedFade(0, blackoutTime, 0, FadeOut.FadeoutBG.Black);
						// isFading stops the fade from retriggering each frame; it is reset only
						// by the next Play.
						isFading = true;
						break;
						
					case FadeOut.FadeType.InFromBlack:
						FadeOut.Instance.TriggerTimedFade(0, blackoutTime, fadeInTime, FadeOut.FadeoutBG.Black);
						isFading = true;
						break;
				}
			}
			
		}
		

		private void Play()
		{
			FadeOut.Instance.CancelFade();
			_UnityVidPlayer.Play();
		}

		private void SkipToEnd()
		{
			if (!_UnityVidPlayer.canSetTime)
			{
				return;
			}
			
			if (_UnityVidPlayer && _UnityVidPlayer.isPlaying)
			{
				// Example: in a 30 s clip at 5 s, playback jumps to 28 s; at 29 s nothing changes,
				// so a skip never moves backwards.
				var skipTargetTime = movieLength - skipToEndBuffer;
				
				if (_UnityVidPlayer.time < skipTargetTime)
				{
					_UnityVidPlayer.time = skipTargetTime;
				}
			}
		}

		public void Stop()
		{
			if (_UnityVidPlayer && _UnityVidPlayer.isPlaying)
			{
				_UnityVidPlayer.Stop();
			}

			// The camera is disabled even when the player was not playing.
			_UnityVidPlayer.targetCamera.enabled = false;
		}

		private void OnMoviePlaybackComplete()
		{
			Debug.Log("MOVIE PLAYBACK COMPLETE!");
			if(OnMoviePlaybackEnded != null)
			{
				OnMoviePlaybackEnded();
			}
		}
	}
}

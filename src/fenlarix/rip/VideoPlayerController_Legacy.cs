/*
 * Plays a MovieTexture on a RawImage with its audio on an AudioSource. When the texture stops
 * playing, it hides the image and raises OnMoviePlaybackEnded. Play starts texture and audio
 * together, Update watches for the stop, and Space stops playback early while it is playing.
 */
namespace fenlarix.rip
{
	using UnityEngine;
	using UnityEngine.UI;

	[ExecuteInEditMode]
	[RequireComponent(typeof(RawImage), typeof(AudioSource))]
	[AddComponentMenu("Video/VideoPlayerController (legacy)")]
	public sealed class VideoPlayerController_Legacy : MonoBehaviour
	{
		public delegate void MoviePlaybackEnded();

		[SerializeField] [HideInInspector] private MovieTexture _movieTexture;
		[SerializeField] [HideInInspector] private AudioSource _audioSource;
		[SerializeField] [HideInInspector] private RawImage _rawImage;
		[SerializeField] [HideInInspector] private bool _isMoviePlaybackStarted;
		public event MoviePlaybackEnded OnMoviePlaybackEnded;

		private void Awake()
		{
			// Components are cached in edit mode and kept by serialization; both branches hide the
			// image until Play.
			if(!Application.isPlaying)
			{
				_rawImage = GetComponent<RawImage>();
				_audioSource = GetComponent<AudioSource>();
				_rawImage.enabled = false;
			}
			else
			{
				_rawImage.enabled = false;
			}
		}

		public bool Play(MovieTexture movieTexture)
		{
			if(movieTexture == null)
			{
				return false;
			}

			_movieTexture = movieTexture;
			_audioSource.clip = _movieTexture.audioClip;
			_rawImage.texture = _movieTexture;
			_rawImage.enabled = true;
			_movieTexture.Play();
			_audioSource.Play();
			// The started flag is set only if the texture reports playing right after Play;
			// otherwise no completion event follows.
			if(_movieTexture.isPlaying)
			{
				_isMoviePlaybackStarted = true;
			}

			return true;
		}

		public void Stop()
		{
			if(_movieTexture && _movieTexture.isPlaying)
			{
				_movieTexture.Stop();
			}
			if(_audioSource && _audioSource.isPlaying)
			{
				_audioSource.Stop();
			}
		}

		private void Update()
		{
			if(!Application.isPlaying || _movieTexture == null)
			{
				return;
			}

			if (_movieTexture.isPlaying && Input.GetKeyDown(KeyCode.Space))
			{
				// An early stop also counts as completion: the check below sees the texture
				// stopped in this same Update and raises the event.
				Stop();
				Debug.Log("VideoPlayer: Key 'Return' pressed. Video has been stopped.");
			}

			if(_isMoviePlaybackStarted && !_movieTexture.isPlaying)
			{
				_isMoviePlaybackStarted = false;
				OnMoviePlaybackComplete();
			}
		}

		private void OnMoviePlaybackComplete()
		{
			_rawImage.enabled = false;
			Debug.Log("MOVE PLAYBACK COMPLETE!");
			if(OnMoviePlaybackEnded != null)
			{
				OnMoviePlaybackEnded();
			}
		}
	}
}

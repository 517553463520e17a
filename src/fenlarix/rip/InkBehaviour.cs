/*
 * Timeline behaviour for one line of dialogue. When a clip starts playing, the next ProcessFrame
 * shows the speaker and line as HUD subtitles, makes the bound actor the camera speaker, and plays
 * a Wwise clip from that actor. Pausing hides and clears the subtitles. The PlayableDirector and
 * its setup tools are looked up lazily and cached for later frames.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;

namespace fenlarix.rip {
	/// <summary>
	/// Dialogue line data; Copy overwrites every field from another instance.
	/// </summary>
	[Serializable]
	public sealed class InkData {
		public string inkFileName;
		public string inkScriptLine;
		public string wwiseEventName;
		public string wwiseEventCharacter;
		public string inkFileAssetGUID;

		public void Copy(InkData inData) {
			inkFileName = inData.inkFileName;
			inkScriptLine = inData.inkScriptLine;
			wwiseEventName = inData.wwiseEventName;
			wwiseEventCharacter = inData.wwiseEventCharacter;
			inkFileAssetGUID = inData.inkFileAssetGUID;
		}
	}

	[Serializable]
	public sealed class InkBehaviour : PlayableBehaviour {
		private struct Cache {
			public TalvozaTimeLineSetupTools cameraTools;
			public PlayableDirector playDirector;
		}

		private WwiseClip wwiseClip;
		/// <summary>
		/// Set by OnBehaviourPlay and cleared after one ProcessFrame, so the subtitles and audio
		/// start once per play rather than every frame.
		/// </summary>
		private bool startThisFrame;

		private GameObject actor;

		[SerializeField]
		private InkData data = new InkData();

		private Cache cache;

		public InkData Data {
			get {
				return data;
			}
			set {
				SetData(value);
			}
		}

		private TalvozaTimeLineSetupTools cameraTools {
			get {
				if (!cache.cameraTools) {
					cache.cameraTools = cache.playDirector?.gameObject.GetComponent<TalvozaTimeLineSetupTools>();
				}
				return cache.cameraTools;
			}
		}

		/// <summary>
		/// Caches the graph's resolver as the director; if the resolver is not a PlayableDirector,
		/// the cache stays null and the lookup is retried on each call.
		/// </summary>
		private PlayableDirector director(Playable playable) {
			if (!cache.playDirector) {
				cache.playDirector = playable.GetGraph().GetResolver() as PlayableDirector;
			}
			return cache.playDirector;
		}

		public override void OnBehaviourPlay(Playable playable, FrameData info) {
			startThisFrame = true;
		}

		public override void OnBehaviourPause(Playable playable, FrameData info) {
			HUD hUD = (Singleton<HUD>.Instance);
			if (hUD) {
				hUD.HideSubtitles();
				hUD.SetSubtitleText(string.Empty);
			}
		}

		// Called each frame while the state is set
		public override void ProcessFrame(Playable playable, FrameData info, object playerData) {
			if(startThisFrame) {
				PlayableDirector playDirector = director(playable);
				TalvozaTimeLineSetupTools cameraTools = this.cameraTools;

				// Uses the track's bound GameObject when there is one, otherwise the director's
				// own GameObject.
				actor = (playerData is GameObject go && null != go) ? go : playDirector.gameObject;

				if (Singleton<HUD>.Instance) {
					Singleton<HUD>.Instance.SetSubtitleText(data.wwiseEventCharacter + ": " + data.inkScriptLine);
					Singleton<HUD>.Instance.ShowSubtitles();
				}

				CreateWWiseClip(actor);
				if(wwiseClip != null) {
					if(cameraTools) {
						cameraTools.Speaker = actor;
					}
					wwiseClip.Play();
				}
				startThisFrame = false;
			}
		}

		public override void OnGraphStart(Playable playable) {
		}

		private void CreateWWiseClip(GameObject actor) {
			// A new clip is created each play; any earlier clip is stopped before its reference
			// is replaced.
			Stop();
			wwiseClip = new WwiseClip(data.wwiseEventName, data.wwiseEventCharacter, actor);
		}

		/// <summary>
		/// Stores a copy, so later changes to the caller's InkData do not reach this behaviour; a
		/// null argument is logged and ignored.
		/// </summary>
		private void SetData(InkData inData) {
			if (inData == null) {
				string message = "Ink Behaviour data is being set with a null cache";
				Debug.LogError(message);
				return;
			}

			data = new InkData();
			data.Copy(inData);
		}

		public void Stop() {
			if(wwiseClip != null) {
				wwiseClip.Stop();
			}
		}
	}
}

using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace fenlarix.rip {
	/// <summary>
	/// A one-shot event on a timeline: Trigger runs once when the clip starts playing, with the
	/// director's table to resolve exposed references.
	/// </summary>
	public abstract class EventTrackClip : PlayableAsset, ITimelineClipAsset {
		/// <summary>
		/// Plays the clip's event once per play of the timeline.
		/// </summary>
		private sealed class EventBehaviour : PlayableBehaviour {
			public EventTrackClip clip;
			private bool triggered;

			public override void OnBehaviourPlay(Playable playable, FrameData info) {
				if (triggered || clip == null) {
					return;
				}
				triggered = true;
				IExposedPropertyTable resolver = playable.GetGraph().GetResolver();
				// The setup tools sit on the director's object, when there is a director.
				Component director = resolver as Component;
				clip.cameraTools = director ? director.GetComponent<TalvozaTimeLineSetupTools>() : null;
				clip.Trigger(resolver);
			}
		}

		/// <summary>
		/// The playing timeline's setup tools; null when it has none.
		/// </summary>
		protected TalvozaTimeLineSetupTools cameraTools { get; private set; }

		/// <summary>
		/// Events have no length to blend or loop.
		/// </summary>
		public ClipCaps clipCaps {
			get { return ClipCaps.None; }
		}

		public override Playable CreatePlayable(PlayableGraph graph, GameObject owner) {
			ScriptPlayable<EventBehaviour> playable = ScriptPlayable<EventBehaviour>.Create(graph);
			playable.GetBehaviour().clip = this;
			return playable;
		}

		public abstract void Trigger(IExposedPropertyTable resolver);
	}
}

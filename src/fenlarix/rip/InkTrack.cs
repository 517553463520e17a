/*
 * Timeline track that accepts InkClip clips and binds to a GameObject. It mixes them with an
 * InkMixerBehaviour created with one input per clip, and property gathering defers to the base
 * track.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace fenlarix.rip {
	[Serializable]
	[TrackColor(0.5f, 0.5f, 0.5f)]
	[TrackClipType(typeof(InkClip))]
	[TrackBindingType(typeof(GameObject))]
	public sealed class InkTrack : TrackAsset {
		public InkTrack() : base() { 
		}

		public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount) {
			return ScriptPlayable<InkMixerBehaviour>.Create(graph, inputCount);
		}

		public override void GatherProperties(PlayableDirector director, IPropertyCollector driver) {
			base.GatherProperties(director, driver);
		}
	}
}

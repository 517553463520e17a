/*
 * Timeline clip asset that holds a dialogue line in dataCache and passes it to the InkBehaviour it
 * creates. SetData copies new data into the cache and forwards it to the current behaviour, which
 * keeps its own copy. The clip offers no blending, looping or other clip capabilities.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using fenlarix.rip;

namespace fenlarix.rip {
	[Serializable]
	public sealed class InkClip : PlayableAsset, ITimelineClipAsset {
		public InkBehaviour behaviour = new InkBehaviour();

		[SerializeField, HideInInspector]
		private InkData dataCache = new InkData();

		private ScriptPlayable<InkBehaviour> playable;

		public ClipCaps clipCaps {
			get {
				return ClipCaps.None;
			}
		}

		public override Playable CreatePlayable(PlayableGraph graph, GameObject owner) {
			playable = ScriptPlayable<InkBehaviour>.Create(graph, behaviour, 0);
			behaviour = playable.GetBehaviour();
			if (behaviour != null) {
				behaviour.Data = dataCache;
			}
			return playable;
		}

		public void SetData(InkData data) {
			dataCache.Copy(data);
			if (null != behaviour) {
				behaviour.Data = dataCache;
			}
		}

		public void StopClip() {
			if (null == behaviour) {
				return;
			}
			behaviour.Stop();
		}

		public InkData GetData() {
			return dataCache;
		}
	}
}

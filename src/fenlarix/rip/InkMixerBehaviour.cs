/*
 * Mixer behaviour for the ink track; its per-frame processing does nothing.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;

namespace fenlarix.rip {
	[Serializable]
	public sealed class InkMixerBehaviour : PlayableBehaviour {
		public InkMixerBehaviour() { }

		public override void ProcessFrame(Playable playable, FrameData info, object playerData) {
		}
	}

}

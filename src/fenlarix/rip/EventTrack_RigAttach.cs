/*
 * Empty timeline event track type, shown with a light grey track colour.
 */
using UnityEngine;
using UnityEngine.Timeline;

namespace fenlarix.rip {
	[TrackColor(0.855f, 0.8623f, 0.87f)]
	public sealed class EventTrack_RigAttach : EventTrack {
	}
}

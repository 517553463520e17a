using UnityEngine.Timeline;

namespace fenlarix.rip {
	/// <summary>
	/// Track of event clips; each clip's Trigger runs once when the playhead reaches it.
	/// </summary>
	[TrackClipType(typeof(EventTrackClip))]
	public class EventTrack : TrackAsset {
	}
}

/*
 * Timeline clip asset that creates a playable from its serialized template behaviour, so the
 * profile set on each clip reaches the graph.
 */
namespace fenlarix.rip
{
	using System;
	using UnityEngine;
	using UnityEngine.Playables;
	using UnityEngine.Timeline;
	using UnityEngine.PostProcessing;

	[Serializable]
	public class PPSControlClip : PlayableAsset, ITimelineClipAsset
	{
		public PPSControlBehaviour template = new PPSControlBehaviour();

		/// <summary>
		/// Blending lets overlapping clips of this type crossfade on the track.
		/// </summary>
		public ClipCaps clipCaps => ClipCaps.Blending;

		public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
		{
			var playable = ScriptPlayable<PPSControlBehaviour>.Create(graph, template);
			return playable;
		}
	}
}

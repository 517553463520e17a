/*
 * A Timeline clip asset for the camera track that builds a RipCamBehaviour playable from its
 * serialized template.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace fenlarix.rip {
    [Serializable]
    public sealed class RipCamClip : PlayableAsset, ITimelineClipAsset
    {
        public RipCamBehaviour template = new RipCamBehaviour ();

        public ClipCaps clipCaps
        {
            // None means Timeline offers no blending, looping, speed or extrapolation options for
            // these clips.
            get { return ClipCaps.None; }
        }

        public override Playable CreatePlayable (PlayableGraph graph, GameObject owner)
        {
            var playable = ScriptPlayable<RipCamBehaviour>.Create (graph, template);
            return playable;
        }
    }
}

/*
 * A red Timeline track that holds RipCamClip clips, binds to a Camera and mixes them with
 * RipCamMixerBehaviour.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
namespace fenlarix.rip {
    [Serializable]
    [TrackColor(0.8f, 0.2f, 0.2f)]
    [TrackClipType(typeof(RipCamClip))]
    [TrackBindingType(typeof(Camera))]
    public sealed class RipCamTrack : TrackAsset
    {
        public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
        {
            return ScriptPlayable<RipCamMixerBehaviour>.Create (graph, inputCount);
        }

        public override void GatherProperties(PlayableDirector director, IPropertyCollector driver)
        {
            Camera trackBinding = director.GetGenericBinding (this) as Camera;
            // This deactivates the bound camera's GameObject so that it starts hidden; the mixer
            // turns it on once a clip's weight passes its threshold.
            if (null != trackBinding) { trackBinding.gameObject.SetActive (false); }
        }
    }
}

/*
 * A Timeline track that accepts PPSControlClip clips and binds to a PostProcessingController. Its
 * mixer is a PPSControlMixerBehaviour with one input per clip, which blends their post-processing
 * profiles.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.PostProcessing.Utilities;
using UnityEngine.Timeline;

namespace fenlarix.rip {
    [TrackClipType(typeof(PPSControlClip))]
    [TrackBindingType(typeof(PostProcessingController))]
    public class PPSControlTrack : TrackAsset
    {
        public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
        {
            return ScriptPlayable<PPSControlMixerBehaviour>.Create(graph, inputCount);
        }
    }
}

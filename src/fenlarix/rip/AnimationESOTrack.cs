/*
 * Timeline track, drawn grey, that accepts AkRTPCPlayable clips. Its mixer is a ScriptPlayable of
 * AkRTPCPlayableBehaviour with one input per clip. When the track is built, the mixer is created
 * and ConfigureTrack runs. GatherProperties records the director that owns the graph, and
 * OnProcessed clears the IsDirty flag.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace fenlarix.rip
{
    [Serializable]
    [TrackColor(0.5f, 0.5f, 0.5f)]
    [TrackClipType(typeof(AkRTPCPlayable))]
    public class AnimationESOTrack : TrackAsset
    {
        [SerializeField] private EntitySO trackSO;
        
        private PlayableDirector timeline;
        private bool isDirty;

        public bool IsDirty => isDirty;

        public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
        {
            ScriptPlayable<AkRTPCPlayableBehaviour> playable = ScriptPlayable<AkRTPCPlayableBehaviour>.Create(graph, inputCount);

            ConfigureTrack();

            return playable;
        }

        public override void GatherProperties(PlayableDirector director, IPropertyCollector driver)
        {
            base.GatherProperties(director, driver);

            // Keeps the director from the most recent property gathering for later use by the
            // track.
            timeline = director;
        }
        
        private void ConfigureTrack()
        {
        }

        public void OnProcessed()
        {
            isDirty = false;
        }
    }
}

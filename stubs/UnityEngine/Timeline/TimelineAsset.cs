// Stand-in for UnityEngine.Timeline's TimelineAsset (Unity engine): a list of tracks; the director plays it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    /// <summary>Root tracks (each may hold sub-tracks); duration is the latest clip end.</summary>
    public class TimelineAsset : PlayableAsset
    {
        [SerializeField] List<TrackAsset> m_Tracks = new List<TrackAsset>();

        public override double duration
        {
            get { double d = 0; foreach (var t in GetOutputTracks()) d = Math.Max(d, t.end); return d; }
        }

        public int rootTrackCount => m_Tracks.Count;
        public int outputTrackCount => GetOutputTracks().Count();
        public TrackAsset GetRootTrack(int index) => GetRootTracks().ElementAt(index);
        public TrackAsset GetOutputTrack(int index) => GetOutputTracks().ElementAt(index);

        /// <summary>A copy of the root tracks, so deleting while enumerating is safe.</summary>
        public IEnumerable<TrackAsset> GetRootTracks()
        {
            m_Tracks.RemoveAll(t => t == null);
            foreach (var t in m_Tracks) t.parentAsset = this;
            return m_Tracks.ToArray();
        }

        /// <summary>Every track, sub-tracks included, depth first.</summary>
        public IEnumerable<TrackAsset> GetOutputTracks()
        {
            var all = new List<TrackAsset>();
            foreach (var t in GetRootTracks()) t.Collect(all);
            return all;
        }

        public T CreateTrack<T>(string trackName) where T : TrackAsset, new() => CreateTrack<T>(null, trackName);
        public T CreateTrack<T>(TrackAsset parent, string trackName) where T : TrackAsset, new() => (T)CreateTrack(typeof(T), parent, trackName);

        /// <summary>Adds a track of type at the root (parent null) or under parent.</summary>
        public TrackAsset CreateTrack(Type type, TrackAsset parent, string trackName)
        {
            var track = (TrackAsset)CreateInstance(type);
            track.name = string.IsNullOrEmpty(trackName) ? type.Name : trackName;
            if (parent != null) parent.AddChild(track);
            else { track.parentAsset = this; m_Tracks.Add(track); }
            return track;
        }

        public bool DeleteTrack(TrackAsset track)
        {
            if (track == null) return false;
            if (m_Tracks.Remove(track)) { track.parentAsset = null; return true; }
            foreach (var t in GetOutputTracks()) if (t.RemoveChild(track)) return true;
            return false;
        }

        public bool DeleteClip(TimelineClip clip) => clip?.parentTrack != null && clip.parentTrack.RemoveClip(clip);

        /// <summary>Timelines are played by PlayableDirector, which builds their graph itself.</summary>
        public override Playable CreatePlayable(PlayableGraph graph, GameObject go) => Playable.Create(graph);
    }
}

// Stand-in for UnityEngine.Timeline's TrackAsset (Unity engine): a track of clips with a mixer.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    public abstract class TrackAsset : PlayableAsset
    {
        const double DefaultClipDuration = 5.0;

        [SerializeField] bool m_Muted;
        [SerializeField] List<TimelineClip> m_Clips = new List<TimelineClip>();
        [SerializeField] List<TrackAsset> m_Children = new List<TrackAsset>();
        [NonSerialized] internal PlayableAsset parentAsset;

        public bool muted { get => m_Muted; set => m_Muted = value; }
        /// <summary>The timeline or track holding this track.</summary>
        public PlayableAsset parent => parentAsset;
        public TimelineAsset timelineAsset
        {
            get { PlayableAsset p = parentAsset; while (p is TrackAsset t) p = t.parentAsset; return p as TimelineAsset; }
        }
        public bool isSubTrack => parentAsset is TrackAsset;
        public bool hasClips => m_Clips.Count > 0;
        public bool isEmpty => m_Clips.Count == 0;
        public double start { get { double s = double.MaxValue; foreach (var c in m_Clips) s = Math.Min(s, c.start); return m_Clips.Count == 0 ? 0 : s; } }
        public double end { get { double e = 0; foreach (var c in m_Clips) e = Math.Max(e, c.end); return e; } }
        public override double duration => end - start;

        public IEnumerable<TimelineClip> GetClips()
        {
            foreach (var c in m_Clips) c.parentTrack = this;
            return m_Clips.ToArray();
        }

        public IEnumerable<TrackAsset> GetChildTracks()
        {
            m_Children.RemoveAll(t => t == null);
            foreach (var t in m_Children) t.parentAsset = this;
            return m_Children.ToArray();
        }

        /// <summary>Mixer with one input per clip; the default is a plain playable.</summary>
        public virtual Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount) => Playable.Create(graph, inputCount);

        /// <summary>Editor preview hook; the player does not call it.</summary>
        public virtual void GatherProperties(PlayableDirector director, IPropertyCollector driver) { }

        public override Playable CreatePlayable(PlayableGraph graph, GameObject go) => Playable.Null;

        /// <summary>A clip whose asset is a new T, placed after the track's last clip.</summary>
        public TimelineClip CreateClip<T>() where T : ScriptableObject, IPlayableAsset => CreateClipOfType(typeof(T));

        /// <summary>A clip of the first [TrackClipType] type of this track.</summary>
        public TimelineClip CreateDefaultClip()
        {
            var attr = GetType().GetCustomAttribute<TrackClipTypeAttribute>(true);
            if (attr == null) { Debug.LogWarning("No clip type for track " + GetType().Name); return null; }
            return CreateClipOfType(attr.inspectedType);
        }

        TimelineClip CreateClipOfType(Type type)
        {
            var asset = CreateInstance(type);
            asset.name = type.Name;
            double d = ((IPlayableAsset)asset).duration;
            var clip = new TimelineClip
            {
                asset = asset, displayName = type.Name, start = end,
                duration = d > 0 && !double.IsInfinity(d) ? d : DefaultClipDuration, parentTrack = this
            };
            m_Clips.Add(clip);
            return clip;
        }

        internal bool RemoveClip(TimelineClip clip)
        {
            bool removed = m_Clips.Remove(clip);
            if (removed) clip.parentTrack = null;
            return removed;
        }

        internal void AddChild(TrackAsset track) { track.parentAsset = this; m_Children.Add(track); }

        internal bool RemoveChild(TrackAsset track)
        {
            if (!m_Children.Remove(track)) return false;
            track.parentAsset = null;
            return true;
        }

        internal void Collect(List<TrackAsset> into)
        {
            into.Add(this);
            foreach (var t in GetChildTracks()) t.Collect(into);
        }
    }

    /// <summary>A general track for any PlayableAsset clips.</summary>
    [TrackClipType(typeof(PlayableAsset))]
    public class PlayableTrack : TrackAsset { }
}

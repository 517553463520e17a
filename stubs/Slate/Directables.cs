// Stand-in for the Slate cutscene hierarchy (IDirector, IDirectable, CutsceneGroup, CutsceneTrack, ActionClip):
// a cutscene holds groups, a group tracks, a track clips; the Cutscene stand-in drives the clips over time.
using System.Collections.Generic;
using UnityEngine;

namespace Slate
{
    /// <summary>What plays directables: the Cutscene.</summary>
    public interface IDirector
    {
        float currentTime { get; }
        float length { get; }
    }

    /// <summary>A group, track or clip of a cutscene.</summary>
    public interface IDirectable
    {
        IDirector root { get; }
        IDirectable parent { get; }
        GameObject actor { get; }
        float startTime { get; }
        float endTime { get; }
    }

    /// <summary>A clip whose content can start at an offset.</summary>
    public interface ISubClipContainable
    {
        float subClipOffset { get; set; }
    }

    /// <summary>A group of tracks acting on one actor. Tracks are its list, or else its children's tracks.</summary>
    public class CutsceneGroup : MonoBehaviour, IDirectable
    {
        [SerializeField] private GameObject _actor;
        [SerializeField] private List<CutsceneTrack> _tracks = new List<CutsceneTrack>();

        public virtual GameObject actor { get => _actor; set => _actor = value; }
        public IDirector root { get; internal set; }
        IDirectable IDirectable.parent => null;
        public float startTime => 0f;
        public float endTime => root != null ? root.length : 0f;

        public List<CutsceneTrack> tracks
        {
            get
            {
                if (_tracks.Count == 0) _tracks.AddRange(GetComponentsInChildren<CutsceneTrack>(true));
                return _tracks;
            }
        }

        /// <summary>Called when the cutscene stops, before its stop events: undo what the group changed for it.</summary>
        public virtual void OnCutsceneStop() { }
    }

    /// <summary>A track of clips. Clips are its list, or else its children's clips.</summary>
    public class CutsceneTrack : MonoBehaviour, IDirectable
    {
        [SerializeField] private List<ActionClip> _clips = new List<ActionClip>();

        public IDirectable parent { get; internal set; }
        public IDirector root => parent?.root;
        public virtual GameObject actor => parent?.actor;
        public float startTime => 0f;
        public float endTime => root != null ? root.length : 0f;

        public List<ActionClip> clips
        {
            get
            {
                if (_clips.Count == 0) _clips.AddRange(GetComponentsInChildren<ActionClip>(true));
                return _clips;
            }
        }
    }

    /// <summary>A clip on a track, from startTime for length seconds. Subclasses override the On* callbacks.</summary>
    public abstract class ActionClip : MonoBehaviour, IDirectable
    {
        [SerializeField] private float _startTime;

        internal bool initialized, valid = true, entered, exited;

        public float startTime { get => _startTime; set => _startTime = value; }
        public float endTime => startTime + length;
        public virtual float length { get => 0f; set { } }
        public virtual float blendIn { get => 0f; set { } }
        public virtual float blendOut { get => 0f; set { } }
        public virtual bool isValid => true;

        public virtual string info
        {
            get
            {
                var n = (NameAttribute)System.Attribute.GetCustomAttribute(GetType(), typeof(NameAttribute));
                return n != null ? n.name : GetType().Name;
            }
        }

        public IDirectable parent { get; internal set; }
        public IDirector root => parent?.root;
        public GameObject actor => parent?.actor;

        protected virtual bool OnInitialize() => true;
        protected virtual void OnEnter() { }
        protected virtual void OnUpdate(float time) { }
        protected virtual void OnExit() { }
        protected virtual void OnReverse() { }

        internal bool Initialize() => OnInitialize();
        internal void Enter() => OnEnter();
        internal void UpdateClip(float time) => OnUpdate(time);
        internal void Exit() => OnExit();
        internal void Reverse() => OnReverse();
    }
}

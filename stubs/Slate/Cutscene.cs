// Stand-in for the Slate cutscene player (Cutscene): plays its groups' tracks' clips over game time on the
// engine loop (valid clips only: OnInitialize once, OnEnter, OnUpdate, OnExit; OnReverse on Stop) and raises its start/stop events.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Slate
{
    public class Cutscene : MonoBehaviour, IDirector
    {
        [SerializeField] private List<CutsceneGroup> _groups = new List<CutsceneGroup>();

        static readonly List<Cutscene> s_Playing = new List<Cutscene>();
        Action m_Callback;

        /// <summary>Raised by every cutscene when it starts / stops playing.</summary>
        public static event Action<Cutscene> OnCutsceneStarted;
        public static event Action<Cutscene> OnCutsceneStopped;

        public event Action OnStart;
        public event Action OnStop;

        static Cutscene()
        {
            EngineLoop.FrameUpdate += Tick;
            EngineLoop.Resetting += () => { s_Playing.Clear(); OnCutsceneStarted = null; OnCutsceneStopped = null; };
        }

        /// <summary>The groups: the list, or else the groups among the children.</summary>
        public List<CutsceneGroup> groups
        {
            get
            {
                if (_groups.Count == 0) _groups.AddRange(GetComponentsInChildren<CutsceneGroup>(true));
                return _groups;
            }
        }

        public bool isActive { get; private set; }
        public float currentTime { get; private set; }
        /// <summary>The time the last Play started from.</summary>
        public float playTimeStart { get; private set; }

        /// <summary>The end of the last clip.</summary>
        public float length
        {
            get
            {
                float end = 0f;
                foreach (ActionClip clip in Clips()) end = Mathf.Max(end, clip.endTime);
                return end;
            }
        }

        public void Play() => Play(0f, null);

        /// <summary>Plays from startTime; callback runs when the cutscene ends or is stopped. Ignored while playing.</summary>
        public void Play(float startTime, Action callback = null)
        {
            if (isActive) return;
            foreach (ActionClip clip in Clips())
            {
                if (!clip.initialized) { clip.initialized = true; clip.valid = clip.isValid && clip.Initialize(); }
                clip.entered = clip.exited = false;
            }
            isActive = true;
            m_Callback = callback;
            playTimeStart = currentTime = startTime;
            s_Playing.Add(this);
            if (OnStart != null) Call(OnStart);
            if (OnCutsceneStarted != null) Call(() => OnCutsceneStarted(this));
            Sample(currentTime);
        }

        /// <summary>Rewinds: every entered clip gets OnReverse (last first); then the stop callback and events.</summary>
        public void Stop()
        {
            if (!isActive) return;
            List<ActionClip> clips = Clips();
            for (int i = clips.Count - 1; i >= 0; i--)
            {
                if (!clips[i].entered) continue;
                clips[i].entered = clips[i].exited = false;
                Call(clips[i].Reverse);
            }
            currentTime = 0f;
            Finish();
        }

        /// <summary>Links the hierarchy (group root, track and clip parents) and lists the clips by start time.</summary>
        List<ActionClip> Clips()
        {
            var list = new List<ActionClip>();
            foreach (CutsceneGroup group in groups)
            {
                if (group == null) continue;
                group.root = this;
                foreach (CutsceneTrack track in group.tracks)
                {
                    if (track == null) continue;
                    track.parent = group;
                    foreach (ActionClip clip in track.clips)
                        if (clip != null) { clip.parent = track; list.Add(clip); }
                }
            }
            return list.OrderBy(c => c.startTime).ToList();
        }

        /// <summary>Brings every clip up to time t: enter once reached, update while active, exit at its end.</summary>
        void Sample(float t)
        {
            foreach (ActionClip clip in Clips())
            {
                if (!clip.valid || clip.exited || !isActive) continue;
                if (!clip.entered)
                {
                    if (t < clip.startTime) continue;
                    clip.entered = true;
                    Call(clip.Enter);
                }
                float local = Mathf.Min(t, clip.endTime) - clip.startTime;
                Call(() => clip.UpdateClip(local));
                if (t >= clip.endTime) { clip.exited = true; Call(clip.Exit); }
            }
        }

        static void Tick()
        {
            foreach (Cutscene c in s_Playing.ToArray())
            {
                if (c == null) { s_Playing.Remove(c); continue; }
                if (!c.isActive) continue;
                float end = c.length;
                c.currentTime = Mathf.Min(c.currentTime + Time.deltaTime, Mathf.Max(end, c.playTimeStart));
                c.Sample(c.currentTime);
                if (c.isActive && c.currentTime >= end) c.Finish();
            }
        }

        void Finish()
        {
            isActive = false;
            s_Playing.Remove(this);
            foreach (CutsceneGroup group in groups) if (group != null) Call(group.OnCutsceneStop);
            Action callback = m_Callback;
            m_Callback = null;
            if (callback != null) Call(callback);
            if (OnStop != null) Call(OnStop);
            if (OnCutsceneStopped != null) Call(() => OnCutsceneStopped(this));
        }

        static void Call(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}

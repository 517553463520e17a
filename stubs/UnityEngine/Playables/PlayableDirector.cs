// Stand-in for UnityEngine.Playables' PlayableDirector (Unity engine): plays a PlayableAsset or TimelineAsset over game time.
using System;
using System.Collections.Generic;
using UnityEngine.Timeline;

namespace UnityEngine.Playables
{
    public enum DirectorWrapMode { Hold = 0, Loop = 1, None = 2 }
    public enum DirectorUpdateMode { DSPClock = 0, GameTime = 1, UnscaledGameTime = 2, Manual = 3 }

    /// <summary>
    /// Plays its asset on EngineLoop.FrameUpdate. A TimelineAsset gets the graph Unity builds: per output track
    /// the track's mixer with one input per clip (the clip asset's playable); each frame sets clip weights (1 inside
    /// [start, end), ramped by ease/blend durations) and local times, calls OnBehaviourPlay/OnBehaviourPause as clips
    /// start and end, then PrepareFrame and ProcessFrame (clips before their mixer; playerData = the track's binding).
    /// At the end (time ≥ duration) None stops (stopped raised, time back to initialTime), Loop wraps, Hold stays
    /// Playing at the end as in Unity. GatherProperties is editor preview only, so the player does not call it.
    /// </summary>
    public class PlayableDirector : Behaviour, IExposedPropertyTable
    {
        sealed class TrackRun
        {
            public TrackAsset track;
            public PlayableNode mixer;
            public readonly List<TimelineClip> clips = new List<TimelineClip>();
            public readonly List<PlayableNode> nodes = new List<PlayableNode>();
        }

        [SerializeField] PlayableAsset m_PlayableAsset;
        public bool playOnAwake = true;
        public DirectorWrapMode extrapolationMode = DirectorWrapMode.Hold;
        public DirectorUpdateMode timeUpdateMode = DirectorUpdateMode.GameTime;
        public double initialTime;

        public event Action<PlayableDirector> played, paused, stopped;

        /// <summary>A track (or other key) bound to a scene object; serialized as in Unity (JSON: {"key": "@track", "value": "path"}).</summary>
        [Serializable] public struct BindingEntry { public Object key; public Object value; }
        /// <summary>An exposed reference's value (JSON: {"exposedName": "…", "value": "path"}).</summary>
        [Serializable] public struct ReferenceEntry { public string exposedName; public Object value; }

        [SerializeField] List<BindingEntry> m_SceneBindings = new List<BindingEntry>();
        [SerializeField] List<ReferenceEntry> m_ExposedReferences = new List<ReferenceEntry>();
        PlayableGraph graph;
        PlayableNode root;
        List<TrackRun> runs;
        bool graphStarted, evaluateWithoutAdvance;
        PlayState playState = PlayState.Paused;
        double currentTime;
        ulong frameId;

        static readonly List<PlayableDirector> active = new List<PlayableDirector>();

        static PlayableDirector()
        {
            EngineLoop.FrameUpdate += UpdateAll;
            EngineLoop.Resetting += active.Clear;
        }

        public PlayableAsset playableAsset
        {
            get => m_PlayableAsset;
            set { if (value != m_PlayableAsset) { DestroyGraph(); m_PlayableAsset = value; } }
        }
        public PlayState state => playState;
        public PlayableGraph playableGraph => graph;
        public double duration => m_PlayableAsset ? m_PlayableAsset.duration : 0;
        public double time { get => currentTime; set => currentTime = value; }

        void Awake()
        {
            if (playOnAwake && m_PlayableAsset) Play();
        }

        void OnDestroy() => StopInternal(false);

        public void Play(PlayableAsset asset) { playableAsset = asset; Play(); }
        public void Play(PlayableAsset asset, DirectorWrapMode mode) { extrapolationMode = mode; Play(asset); }

        /// <summary>Starts (or resumes) playing from the current time; the first frame plays at that time.</summary>
        public void Play()
        {
            if (!m_PlayableAsset || playState == PlayState.Playing) return;
            bool resume = graph.IsValid();
            if (!resume) BuildGraph();
            StartGraph();
            playState = PlayState.Playing;
            evaluateWithoutAdvance = true;
            if (!active.Contains(this)) active.Add(this);
            PlayPauseActive(true);
            played?.Invoke(this);
        }

        public void Resume()
        {
            if (graph.IsValid() && playState == PlayState.Paused) Play();
        }

        public void Pause()
        {
            if (playState != PlayState.Playing) return;
            playState = PlayState.Paused;
            PlayPauseActive(false);
            paused?.Invoke(this);
        }

        /// <summary>Ends playback: active clips and mixers get OnBehaviourPause, all OnGraphStop, the graph is destroyed.</summary>
        public void Stop() => StopInternal(true);

        /// <summary>Plays the frame at the current time once, whether playing or not.</summary>
        public void Evaluate()
        {
            if (!m_PlayableAsset) return;
            if (!graph.IsValid()) BuildGraph();
            StartGraph();
            EvaluateAt(currentTime, 0f, FrameData.EvaluationType.Evaluate);
        }

        public void RebuildGraph()
        {
            bool wasPlaying = playState == PlayState.Playing;
            DestroyGraph();
            if (wasPlaying) Play();
        }

        /// <summary>
        /// DeferredEvaluate evaluates at once here, the same as Evaluate; Unity only asks for the
        /// graph to be evaluated on the next update.
        /// </summary>
        public void DeferredEvaluate() => Evaluate();

        public Object GetGenericBinding(Object key)
        {
            int i = m_SceneBindings.FindIndex(b => ReferenceEquals(b.key, key));
            return key is object && i >= 0 ? m_SceneBindings[i].value : null;
        }
        public void SetGenericBinding(Object key, Object value)
        {
            if (key is null) return;
            ClearGenericBinding(key);
            if (value is object) m_SceneBindings.Add(new BindingEntry { key = key, value = value });
        }
        public void ClearGenericBinding(Object key) => m_SceneBindings.RemoveAll(b => ReferenceEquals(b.key, key));

        public void SetReferenceValue(PropertyName id, Object value)
        {
            ClearReferenceValue(id);
            m_ExposedReferences.Add(new ReferenceEntry { exposedName = id.ToString(), value = value });
        }
        public Object GetReferenceValue(PropertyName id, out bool idValid)
        {
            int i = m_ExposedReferences.FindIndex(r => r.exposedName == id.ToString());
            idValid = i >= 0;
            return idValid ? m_ExposedReferences[i].value : null;
        }
        public void ClearReferenceValue(PropertyName id) => m_ExposedReferences.RemoveAll(r => r.exposedName == id.ToString());

        // ---- the player ----

        static void UpdateAll()
        {
            foreach (var d in active.ToArray())
            {
                if (d == null) { d.StopInternal(false); continue; }
                if (d.playState != PlayState.Playing || !d.isActiveAndEnabled || d.timeUpdateMode == DirectorUpdateMode.Manual) continue;
                // DSPClock advances by the unscaled frame time here, the same as UnscaledGameTime;
                // Unity takes the time for DSPClock from the audio DSP clock.
                float dt = d.timeUpdateMode == DirectorUpdateMode.GameTime ? Time.deltaTime : Time.unscaledDeltaTime;
                try { d.Tick(dt); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        void Tick(float dt)
        {
            if (evaluateWithoutAdvance) { evaluateWithoutAdvance = false; dt = 0f; }
            else currentTime += dt;
            double end = duration;
            if (currentTime >= end)
            {
                if (extrapolationMode == DirectorWrapMode.None) { StopInternal(true); return; }
                if (extrapolationMode == DirectorWrapMode.Loop) currentTime = end > 0 ? currentTime % end : 0;
                else currentTime = end;
            }
            EvaluateAt(currentTime, dt, FrameData.EvaluationType.Playback);
        }

        void BuildGraph()
        {
            graph = PlayableGraph.Create(name);
            graph.SetResolver(this);
            graphStarted = false;
            GameObject owner = gameObject;
            if (m_PlayableAsset is TimelineAsset timeline)
            {
                runs = new List<TrackRun>();
                foreach (var track in timeline.GetOutputTracks())
                {
                    if (track.muted) continue;
                    var run = new TrackRun { track = track };
                    run.clips.AddRange(track.GetClips());
                    run.clips.Sort((a, b) => a.start.CompareTo(b.start));
                    Playable mixer = track.CreateTrackMixer(graph, owner, run.clips.Count);
                    run.mixer = mixer.node;
                    if (run.mixer != null && run.mixer.inputs.Count < run.clips.Count) mixer.SetInputCount(run.clips.Count);
                    for (int i = 0; i < run.clips.Count; i++)
                    {
                        var clip = run.clips[i];
                        Playable p = clip.asset is IPlayableAsset pa ? pa.CreatePlayable(graph, owner) : Playable.Null;
                        if (p.node != null)
                        {
                            p.node.state = PlayState.Paused;
                            p.node.duration = clip.duration;
                            if (run.mixer != null) graph.Connect(p, 0, mixer, i);
                        }
                        run.nodes.Add(p.node);
                    }
                    runs.Add(run);
                }
            }
            else
            {
                root = m_PlayableAsset.CreatePlayable(graph, owner).node;
            }
        }

        void StartGraph()
        {
            if (graphStarted || !graph.IsValid()) return;
            graphStarted = true;
            foreach (var n in graph.data.nodes.ToArray()) Call(() => n.behaviour?.OnGraphStart(new Playable(n)));
        }

        /// <summary>The mixers (or root) and the clips now active get OnBehaviourPlay or OnBehaviourPause.</summary>
        void PlayPauseActive(bool play)
        {
            var fd = Frame(0f, 1f, FrameData.EvaluationType.Playback);
            fd.effectivePlayState = play ? PlayState.Playing : PlayState.Paused;
            foreach (var n in TopNodes())
            {
                PlayPause(n, play, fd);
                if (runs == null) continue;
                foreach (var run in runs)
                    if (run.mixer == n)
                        foreach (var c in run.nodes) if (c != null && c.state == PlayState.Playing) PlayPause(c, play, fd);
            }
        }

        static void PlayPause(PlayableNode n, bool play, FrameData fd)
        {
            if (n == null || n.behaviour == null) return;
            if (play) Call(() => n.behaviour.OnBehaviourPlay(new Playable(n), fd));
            else Call(() => n.behaviour.OnBehaviourPause(new Playable(n), fd));
        }

        IEnumerable<PlayableNode> TopNodes()
        {
            if (runs != null) { foreach (var r in runs) if (r.mixer != null) yield return r.mixer; }
            else if (root != null) yield return root;
        }

        /// <summary>
        /// effectiveSpeed is fixed at 1 in this stub, and Child leaves it unchanged; in Unity it is
        /// the speed accumulated along the graph during traversal.
        /// </summary>
        FrameData Frame(float dt, float weight, FrameData.EvaluationType type) => new FrameData
        {
            frameId = frameId, deltaTime = dt, weight = weight, effectiveWeight = weight, effectiveSpeed = 1f,
            evaluationType = type, effectivePlayState = playState
        };

        void EvaluateAt(double t, float dt, FrameData.EvaluationType type)
        {
            frameId++;
            var fd = Frame(dt, 1f, type);
            if (runs == null)
            {
                if (root == null) return;
                root.time = t;
                Prepare(root, fd);
                Process(root, fd, null);
                return;
            }
            bool atEnd = t >= duration;
            foreach (var run in runs)
            {
                object playerData = GetGenericBinding(run.track);
                for (int i = 0; i < run.clips.Count; i++)
                {
                    var clip = run.clips[i];
                    var node = run.nodes[i];
                    bool on = t >= clip.start && (t < clip.end || (atEnd && t == clip.end));
                    float w = on ? clip.EvaluateMixIn(t) * clip.EvaluateMixOut(t) : 0f;
                    if (run.mixer != null && i < run.mixer.weights.Count) run.mixer.weights[i] = w;
                    if (node == null) continue;
                    if (on) node.time = clip.ToLocalTime(t);
                    bool was = node.state == PlayState.Playing;
                    if (on == was) continue;
                    node.state = on ? PlayState.Playing : PlayState.Paused;
                    var cfd = fd; cfd.weight = w; cfd.effectiveWeight = w;
                    cfd.effectivePlayState = node.state;
                    PlayPause(node, on, cfd);
                }
                if (run.mixer == null) continue;
                run.mixer.time = t;
                Prepare(run.mixer, fd);
                Process(run.mixer, fd, playerData);
            }
        }

        static void Prepare(PlayableNode n, FrameData fd)
        {
            if (n == null || n.destroyed || n.state != PlayState.Playing) return;
            Call(() => n.behaviour?.PrepareFrame(new Playable(n), fd));
            for (int i = 0; i < n.inputs.Count; i++) Prepare(n.inputs[i], Child(fd, n.weights[i]));
        }

        static void Process(PlayableNode n, FrameData fd, object playerData)
        {
            if (n == null || n.destroyed || n.state != PlayState.Playing) return;
            for (int i = 0; i < n.inputs.Count; i++) Process(n.inputs[i], Child(fd, n.weights[i]), playerData);
            Call(() => n.behaviour?.ProcessFrame(new Playable(n), fd, playerData));
        }

        static FrameData Child(FrameData fd, float w)
        {
            fd.weight = w;
            fd.effectiveWeight *= w;
            return fd;
        }

        static void Call(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        void StopInternal(bool raise)
        {
            active.Remove(this);
            if (!graph.IsValid()) { playState = PlayState.Paused; return; }
            if (playState == PlayState.Playing) PlayPauseActive(false);
            playState = PlayState.Paused;
            DestroyGraph();
            currentTime = initialTime;
            if (raise) stopped?.Invoke(this);
        }

        void DestroyGraph()
        {
            if (!graph.IsValid()) return;
            if (graphStarted)
                foreach (var n in graph.data.nodes.ToArray()) Call(() => n.behaviour?.OnGraphStop(new Playable(n)));
            graph.Destroy();
            graph = default;
            root = null;
            runs = null;
            graphStarted = false;
            playState = PlayState.Paused;
            active.Remove(this);
        }
    }
}

// Stand-in for UnityEngine.Video's VideoPlayer and its enums (Unity engine): plays a clip for its length over game time; no picture or sound.
using System.Collections.Generic;

namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip = 0, Url = 1 }
    public enum VideoRenderMode { CameraFarPlane = 0, CameraNearPlane = 1, RenderTexture = 2, MaterialOverride = 3, APIOnly = 4 }
    public enum VideoAudioOutputMode { None = 0, AudioSource = 1, Direct = 2, APIOnly = 3 }

    /// <summary>
    /// Prepare() completes on the next frame (prepareCompleted). Play() prepares first if needed, raises started when
    /// playback begins, then advances time by Time.deltaTime × playbackSpeed each frame; at the clip's length it
    /// stops (isPlaying false) or, when looping, wraps; either way loopPointReached is raised. A url has length 0; with no clip/url nothing plays.
    /// </summary>
    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        public VideoSource source = VideoSource.VideoClip;
        public VideoClip clip;
        public string url;
        public bool playOnAwake = true;
        public bool isLooping;
        public bool waitForFirstFrame = true;
        public float playbackSpeed = 1f;
        public VideoRenderMode renderMode = VideoRenderMode.CameraFarPlane;
        public Camera targetCamera;
        public RenderTexture targetTexture;
        public VideoAudioOutputMode audioOutputMode = VideoAudioOutputMode.Direct;
        public ushort controlledAudioTrackCount = 1;

        public event EventHandler prepareCompleted, started, loopPointReached;

        readonly Dictionary<ushort, bool> audioTracks = new Dictionary<ushort, bool>();
        readonly Dictionary<ushort, AudioSource> audioSources = new Dictionary<ushort, AudioSource>();
        VideoClip preparedClip;
        bool prepared, preparing, playing, pausedState, begun;
        double currentTime;

        static readonly List<VideoPlayer> busy = new List<VideoPlayer>();

        static VideoPlayer()
        {
            EngineLoop.FrameUpdate += UpdateAll;
            EngineLoop.Resetting += busy.Clear;
        }

        public bool isPrepared => prepared && preparedClip == Current;
        public bool isPlaying => playing;
        public bool isPaused => pausedState;
        /// <summary>
        /// Fixed true in this stub, whereas Unity's VideoPlayer reports through canSetTime whether
        /// the current source allows the time to be changed.
        /// </summary>
        public bool canSetTime => true;
        public double time { get => currentTime; set => currentTime = System.Math.Max(0, value); }
        public double length => source == VideoSource.VideoClip && clip ? clip.length : 0;
        public float frameRate => source == VideoSource.VideoClip && clip ? (float)clip.frameRate : 0f;
        public ulong frameCount => source == VideoSource.VideoClip && clip ? clip.frameCount : 0;
        public long frame { get => (long)(currentTime * frameRate); set => currentTime = frameRate > 0 ? value / (double)frameRate : 0; }

        VideoClip Current => source == VideoSource.VideoClip ? clip : null;
        bool HasSource => source == VideoSource.VideoClip ? (bool)clip : !string.IsNullOrEmpty(url);

        void Awake()
        {
            if (playOnAwake) Play();
        }

        void OnDisable() => Stop();

        public void Prepare()
        {
            if (isPrepared || !HasSource) return;
            prepared = false;
            preparing = true;
            Track();
        }

        public void Play()
        {
            if (playing || !HasSource) return;
            if (!isPrepared) Prepare();
            playing = true;
            pausedState = false;
            Track();
        }

        public void Pause()
        {
            if (!HasSource) return;
            if (!isPrepared) Prepare();
            playing = false;
            pausedState = true;
        }

        /// <summary>Stops, rewinds and releases the prepared clip.</summary>
        public void Stop()
        {
            playing = pausedState = begun = prepared = preparing = false;
            currentTime = 0;
            busy.Remove(this);
        }

        public void EnableAudioTrack(ushort trackIndex, bool enabled) => audioTracks[trackIndex] = enabled;
        public bool IsAudioTrackEnabled(ushort trackIndex) => !audioTracks.TryGetValue(trackIndex, out var on) || on;
        public void SetTargetAudioSource(ushort trackIndex, AudioSource source) => audioSources[trackIndex] = source;
        public AudioSource GetTargetAudioSource(ushort trackIndex) => audioSources.TryGetValue(trackIndex, out var s) ? s : null;

        void Track() { if (!busy.Contains(this)) busy.Add(this); }

        static void UpdateAll()
        {
            foreach (var p in busy.ToArray())
            {
                if (p == null) { busy.Remove(p); continue; }
                if (!p.isActiveAndEnabled) continue;
                try { p.Tick(); }
                catch (System.Exception e) { Debug.LogException(e); }
            }
        }

        void Tick()
        {
            if (preparing)
            {
                preparing = false;
                prepared = true;
                preparedClip = Current;
                prepareCompleted?.Invoke(this);
                return;
            }
            if (!playing) { if (!preparing) busy.Remove(this); return; }
            if (!begun)
            {
                begun = true;
                started?.Invoke(this);
            }
            currentTime += Time.deltaTime * playbackSpeed;
            double len = length;
            if (currentTime < len) return;
            if (isLooping) currentTime = len > 0 ? currentTime % len : 0;
            else
            {
                currentTime = len;
                playing = begun = false;
                busy.Remove(this);
            }
            loopPointReached?.Invoke(this);
        }
    }
}

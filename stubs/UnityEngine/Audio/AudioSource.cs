// Stand-in for UnityEngine's AudioSource (Unity engine): plays a clip for its length in unscaled time; no sound.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// isPlaying is true from Play until the clip's length has passed (divided by pitch), or while a PlayOneShot
    /// sound lasts; loop keeps it playing. Time runs on unscaled time (audio ignores timeScale) and halts while
    /// AudioListener.pause is set. A disabled source doesn't play.
    /// </summary>
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        public float spatialBlend;

        bool playing, pausedState, destroyWhenDone;
        float position, delay;
        readonly List<float> oneShots = new List<float>();

        static readonly List<AudioSource> busy = new List<AudioSource>();

        static AudioSource()
        {
            EngineLoop.FrameUpdate += UpdateAll;
            EngineLoop.Resetting += busy.Clear;
        }

        public bool isPlaying => (playing && !pausedState) || oneShots.Count > 0;
        public float time { get => position; set => position = Math.Max(0, value); }

        void OnEnable()
        {
            if (playOnAwake && clip) Play();
        }

        void OnDisable()
        {
            Stop();
            oneShots.Clear();
        }

        public void Play() => PlayDelayed(0f);

        public void PlayDelayed(float delay)
        {
            if (!clip || !isActiveAndEnabled) return;
            playing = true;
            pausedState = false;
            position = 0f;
            this.delay = Math.Max(0f, delay);
            Track();
        }

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (!clip || !isActiveAndEnabled) return;
            oneShots.Add(clip.length);
            Track();
        }

        public void Stop() { playing = pausedState = false; position = 0f; delay = 0f; }
        public void Pause() { if (playing) pausedState = true; }
        public void UnPause() { pausedState = false; }

        /// <summary>Plays clip from a new object at position, destroyed when the clip ends.</summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f)
        {
            if (!clip) return;
            var go = new GameObject("One shot audio");
            go.transform.position = position;
            var src = go.AddComponent<AudioSource>();
            src.clip = clip;
            src.volume = volume;
            src.destroyWhenDone = true;
            src.Play();
        }

        void Track() { if (!busy.Contains(this)) busy.Add(this); }

        static void UpdateAll()
        {
            if (AudioListener.pause) return;
            foreach (var s in busy.ToArray())
            {
                if (s == null) { busy.Remove(s); continue; }
                s.Tick(Time.unscaledDeltaTime * Math.Abs(s.pitch));
            }
        }

        void Tick(float dt)
        {
            for (int i = oneShots.Count - 1; i >= 0; i--) if ((oneShots[i] -= dt) <= 0f) oneShots.RemoveAt(i);
            if (playing && !pausedState)
            {
                if (delay > 0f) delay -= dt;
                else
                {
                    float len = clip ? clip.length : 0f;
                    position += dt;
                    if (position >= len)
                    {
                        if (loop && clip) position = len > 0 ? position % len : 0f;
                        else Stop();
                    }
                }
            }
            if (playing || oneShots.Count > 0) return;
            busy.Remove(this);
            if (destroyWhenDone) Destroy(gameObject);
        }
    }
}

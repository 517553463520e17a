// Stand-in for UnityEngine's legacy MovieTexture (Unity engine): plays for its duration over game time; no picture.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Placeholder movie: duration (seconds, default 0: ends on the next frame) and audioClip can be set.</summary>
    public sealed class MovieTexture : Texture
    {
        public AudioClip audioClip;
        public float duration;
        public bool loop;

        bool playing;
        float position;
        static readonly List<MovieTexture> playingList = new List<MovieTexture>();

        static MovieTexture()
        {
            EngineLoop.FrameUpdate += UpdateAll;
            EngineLoop.Resetting += playingList.Clear;
        }

        public bool isPlaying => playing;
        public bool isReadyToPlay => true;

        public void Play()
        {
            playing = true;
            if (!playingList.Contains(this)) playingList.Add(this);
        }

        public void Pause() { playing = false; playingList.Remove(this); }
        public void Stop() { Pause(); position = 0; }

        static void UpdateAll()
        {
            foreach (var m in playingList.ToArray())
            {
                if (m == null) { playingList.Remove(m); continue; }
                m.position += Time.deltaTime;
                if (m.position < m.duration) continue;
                if (m.loop) m.position = m.duration > 0 ? m.position % m.duration : 0;
                else m.Stop();
            }
        }
    }
}

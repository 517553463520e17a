// Stand-in for UnityEngine's AudioClip (Unity engine): a placeholder sound with a settable length and a sample buffer.
using System;

namespace UnityEngine
{
    /// <summary>length (seconds, default 0) can be set, e.g. JSON "length"; Create makes a clip of given samples.</summary>
    public sealed class AudioClip : Object
    {
        public float length;
        public int channels = 1;
        public int frequency = 44100;
        float[] data;

        public int samples => (int)(length * frequency);

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            var clip = new AudioClip { name = name, channels = channels, frequency = frequency };
            clip.length = frequency > 0 ? lengthSamples / (float)frequency : 0f;
            clip.data = new float[Math.Max(0, lengthSamples * channels)];
            return clip;
        }

        /// <summary>Copies samples from offsetSamples (interleaved channels) into buffer.</summary>
        public bool GetData(float[] buffer, int offsetSamples)
        {
            if (buffer == null) return false;
            Buffer();
            for (int i = 0; i < buffer.Length; i++)
            {
                int j = offsetSamples * channels + i;
                buffer[i] = j >= 0 && j < data.Length ? data[j] : 0f;
            }
            return true;
        }

        public bool SetData(float[] buffer, int offsetSamples)
        {
            if (buffer == null) return false;
            Buffer();
            for (int i = 0; i < buffer.Length; i++)
            {
                int j = offsetSamples * channels + i;
                if (j >= 0 && j < data.Length) data[j] = buffer[i];
            }
            return true;
        }

        void Buffer()
        {
            int n = Math.Max(0, samples * channels);
            if (data == null || data.Length != n) Array.Resize(ref data, n);
        }
    }
}

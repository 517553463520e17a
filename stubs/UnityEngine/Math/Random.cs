// Stand-in for UnityEngine's Random (Unity engine): a seedable pseudo-random source (xorshift128).
using System;

namespace UnityEngine
{
    public static class Random
    {
        [Serializable]
        public struct State { internal int s0, s1, s2, s3; }

        static uint a, b, c, d;

        static Random() { InitState(Environment.TickCount); EngineLoop.Resetting += () => InitState(Environment.TickCount); }

        public static void InitState(int seed)
        {
            a = (uint)seed; b = a * 1812433253u + 1u; c = b * 1812433253u + 1u; d = c * 1812433253u + 1u;
            if ((a | b | c | d) == 0) d = 1;
        }

        public static State state
        {
            get => new State { s0 = (int)a, s1 = (int)b, s2 = (int)c, s3 = (int)d };
            set { a = (uint)value.s0; b = (uint)value.s1; c = (uint)value.s2; d = (uint)value.s3; }
        }

        static uint Next()
        {
            uint t = a ^ (a << 11);
            a = b; b = c; c = d;
            d = d ^ (d >> 19) ^ t ^ (t >> 8);
            return d;
        }

        /// <summary>A float in [0, 1], both ends included.</summary>
        public static float value => (Next() & 0x7FFFFF) / (float)0x7FFFFF;

        /// <summary>Float in [min, max], both ends included.</summary>
        public static float Range(float min, float max) => min + (max - min) * value;

        /// <summary>Int in [min, max), max excluded (min when max &lt;= min).</summary>
        public static int Range(int min, int max)
        {
            if (max <= min) return min;
            return min + (int)(Next() % (uint)((long)max - min));
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f), t = Range(0f, 2f * Mathf.PI), r = (float)Math.Sqrt(Math.Max(0f, 1f - z * z));
                return new Vector3(r * (float)Math.Cos(t), r * (float)Math.Sin(t), z);
            }
        }

        public static Vector3 insideUnitSphere => onUnitSphere * (float)Math.Pow(value, 1.0 / 3.0);

        public static Vector2 insideUnitCircle
        {
            get
            {
                float t = Range(0f, 2f * Mathf.PI), r = (float)Math.Sqrt(value);
                return new Vector2(r * (float)Math.Cos(t), r * (float)Math.Sin(t));
            }
        }

        public static Quaternion rotation
        {
            get
            {
                float u1 = value, u2 = Range(0f, 2f * Mathf.PI), u3 = Range(0f, 2f * Mathf.PI);
                float s1 = (float)Math.Sqrt(1f - u1), s2 = (float)Math.Sqrt(u1);
                return new Quaternion(s1 * (float)Math.Sin(u2), s1 * (float)Math.Cos(u2), s2 * (float)Math.Sin(u3), s2 * (float)Math.Cos(u3));
            }
        }

        /// <summary>
        /// This stub returns exactly the same draw as rotation, whereas in Unity rotationUniform
        /// and rotation are separate generators.
        /// </summary>
        public static Quaternion rotationUniform => rotation;

        public static Color ColorHSV() => ColorHSV(0f, 1f, 0f, 1f, 0f, 1f);
        public static Color ColorHSV(float hMin, float hMax, float sMin, float sMax, float vMin, float vMax)
            => Color.HSVToRGB(Range(hMin, hMax), Range(sMin, sMax), Range(vMin, vMax));
    }
}

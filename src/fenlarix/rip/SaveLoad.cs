using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

namespace fenlarix.rip {
    /// <summary>
    /// Binary serialization of the game's data, with surrogates so Unity's structs (not
    /// serializable in the engine) can be written as their float components.
    /// </summary>
    public static class SaveLoad {
        /// <summary>
        /// A new BinaryFormatter that handles Vector2/3/4, Quaternion and Color.
        /// </summary>
        public static BinaryFormatter SetupBinaryFormatterWithSurrogates() {
            var selector = new SurrogateSelector();
            Add(selector, (Vector2 v) => new[] { v.x, v.y }, f => new Vector2(f[0], f[1]));
            Add(selector, (Vector3 v) => new[] { v.x, v.y, v.z }, f => new Vector3(f[0], f[1], f[2]));
            Add(selector, (Vector4 v) => new[] { v.x, v.y, v.z, v.w }, f => new Vector4(f[0], f[1], f[2], f[3]));
            Add(selector, (Quaternion q) => new[] { q.x, q.y, q.z, q.w }, f => new Quaternion(f[0], f[1], f[2], f[3]));
            Add(selector, (Color c) => new[] { c.r, c.g, c.b, c.a }, f => new Color(f[0], f[1], f[2], f[3]));
            return new BinaryFormatter { SurrogateSelector = selector };
        }

        private static void Add<T>(SurrogateSelector selector, Func<T, float[]> write, Func<float[], T> read) {
            selector.AddSurrogate(typeof(T), new StreamingContext(StreamingContextStates.All), new FloatsSurrogate<T>(write, read));
        }

        /// <summary>
        /// Writes a struct as one float array and reads it back.
        /// </summary>
        private sealed class FloatsSurrogate<T> : ISerializationSurrogate {
            private readonly Func<T, float[]> write;
            private readonly Func<float[], T> read;

            public FloatsSurrogate(Func<T, float[]> write, Func<float[], T> read) {
                this.write = write;
                this.read = read;
            }

            public void GetObjectData(object obj, SerializationInfo info, StreamingContext context) {
                info.AddValue("f", write((T)obj));
            }

            public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector) {
                return read((float[])info.GetValue("f", typeof(float[])));
            }
        }
    }
}

// Stand-in for UnityEngine.Playables' ScriptPlayable<T> (Unity engine): a playable that owns a behaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Playables
{
    public struct ScriptPlayable<T> : IPlayable, IEquatable<ScriptPlayable<T>> where T : class, IPlayableBehaviour, new()
    {
        internal PlayableNode node;
        internal ScriptPlayable(PlayableNode n) { node = n; }

        public static ScriptPlayable<T> Null => default;

        /// <summary>A playable with a new T and inputCount free input ports.</summary>
        public static ScriptPlayable<T> Create(PlayableGraph graph, int inputCount = 0) => Make(graph, new T(), inputCount);

        /// <summary>A playable whose behaviour is a copy of template's serialized fields, as Unity clones it.</summary>
        public static ScriptPlayable<T> Create(PlayableGraph graph, T template, int inputCount = 0)
            => Make(graph, template == null ? new T() : SerializedCopy.Clone(template), inputCount);

        static ScriptPlayable<T> Make(PlayableGraph graph, T behaviour, int inputCount)
        {
            var p = new ScriptPlayable<T>(new PlayableNode(graph.data, behaviour, inputCount));
            behaviour.OnPlayableCreate(p);
            return p;
        }

        public T GetBehaviour() => node?.behaviour as T;
        public PlayableHandle GetHandle() => new PlayableHandle(node);

        public static implicit operator Playable(ScriptPlayable<T> playable) => new Playable(playable.node);

        public static explicit operator ScriptPlayable<T>(Playable playable)
        {
            if (playable.node != null && !(playable.node.behaviour is T))
                throw new InvalidCastException("Can't cast the Playable to ScriptPlayable<" + typeof(T).Name + ">.");
            return new ScriptPlayable<T>(playable.node);
        }

        public bool Equals(ScriptPlayable<T> other) => node == other.node;
        public override bool Equals(object obj) => obj is ScriptPlayable<T> p && Equals(p);
        public override int GetHashCode() => node == null ? 0 : node.GetHashCode();
    }

    /// <summary>Copies an object the way Unity's serializer would: public and [SerializeField] fields, nested
    /// [Serializable] objects and lists deep, Unity objects by reference; other fields keep their initial value.</summary>
    internal static class SerializedCopy
    {
        internal static T Clone<T>(T source) where T : class, new()
        {
            var copy = (T)Activator.CreateInstance(source.GetType(), true);
            CopyFields(source, copy, source.GetType());
            return copy;
        }

        static void CopyFields(object src, object dst, Type type)
        {
            for (var t = type; t != null && t != typeof(object) && t != typeof(PlayableBehaviour); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true))) continue;
                    if (TryCopy(f.GetValue(src), f.FieldType, out object v)) f.SetValue(dst, v);
                }
            }
        }

        static bool TryCopy(object value, Type type, out object copy)
        {
            copy = value;
            // A null value stays null, and a struct is copied as a value, so a list inside a
            // struct field is shared with the source. Unity's serializer gives a field of a
            // [Serializable] class type a new instance instead of null, and gives the struct's
            // list its own copy.
            if (value == null || type.IsValueType || value is string || value is Object) return true;
            var vt = value.GetType();
            if (vt.IsArray)
            {
                var a = (Array)value;
                var na = Array.CreateInstance(vt.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) if (TryCopy(a.GetValue(i), vt.GetElementType(), out object e)) na.SetValue(e, i);
                copy = na;
                return true;
            }
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                var et = vt.GetGenericArguments()[0];
                var nl = (IList)Activator.CreateInstance(vt);
                foreach (var item in (IList)value) nl.Add(TryCopy(item, et, out object e) ? e : null);
                copy = nl;
                return true;
            }
            if (vt.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(vt))
            {
                copy = Activator.CreateInstance(vt, true);
                CopyFields(value, copy, vt);
                return true;
            }
            return false;
        }
    }
}

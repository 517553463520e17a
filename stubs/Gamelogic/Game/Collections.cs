// Stand-in for Gamelogic Extensions' InspectorList<T> and Optional<T> (Gamelogic.Extensions): a serializable list and an optional value.
// Compiled into the Game assembly (its bases InspectorList and Optional are in src/Gamelogic).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Gamelogic.Extensions
{
    /// <summary>A list shown in the inspector; works as an ordinary IList.</summary>
    [Serializable]
    public class InspectorList<T> : InspectorList, IList<T>
    {
        [SerializeField] List<T> values;

        public InspectorList() { values = new List<T>(); }
        public InspectorList(IEnumerable<T> values) { this.values = new List<T>(values); }

        public T this[int index] { get => values[index]; set => values[index] = value; }
        public int Count => values.Count;
        public bool IsReadOnly => false;
        public void Add(T item) => values.Add(item);
        public void AddRange(IEnumerable<T> items) => values.AddRange(items);
        public void Clear() => values.Clear();
        public bool Contains(T item) => values.Contains(item);
        public void CopyTo(T[] array, int arrayIndex) => values.CopyTo(array, arrayIndex);
        public int IndexOf(T item) => values.IndexOf(item);
        public void Insert(int index, T item) => values.Insert(index, item);
        public bool Remove(T item) => values.Remove(item);
        public void RemoveAt(int index) => values.RemoveAt(index);
        public IEnumerator<T> GetEnumerator() => values.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>A value together with whether to use it.</summary>
    [Serializable]
    public class Optional<T> : Optional
    {
        [SerializeField] bool useValue;
        [SerializeField] T value;

        public bool UseValue { get => useValue; set => useValue = value; }
        public T Value { get => value; set => this.value = value; }
    }
}

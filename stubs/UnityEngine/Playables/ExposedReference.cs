// Stand-in for UnityEngine's PropertyName and the Playables exposed-reference types (Unity engine): named object references a director resolves.
using System;

namespace UnityEngine
{
    /// <summary>A name used as a key; made from a string.</summary>
    public struct PropertyName : IEquatable<PropertyName>
    {
        readonly string name;
        public PropertyName(string name) { this.name = name ?? string.Empty; }
        public static bool IsNullOrEmpty(PropertyName prop) => string.IsNullOrEmpty(prop.name);
        public static implicit operator PropertyName(string name) => new PropertyName(name);
        public bool Equals(PropertyName other) => (name ?? string.Empty) == (other.name ?? string.Empty);
        public override bool Equals(object obj) => obj is PropertyName p && Equals(p);
        public override int GetHashCode() => (name ?? string.Empty).GetHashCode();
        public static bool operator ==(PropertyName a, PropertyName b) => a.Equals(b);
        public static bool operator !=(PropertyName a, PropertyName b) => !a.Equals(b);
        public override string ToString() => name ?? string.Empty;
    }

    public interface IExposedPropertyTable
    {
        void SetReferenceValue(PropertyName id, Object value);
        Object GetReferenceValue(PropertyName id, out bool idValid);
        void ClearReferenceValue(PropertyName id);
    }

    /// <summary>A reference kept in the resolver's table under exposedName, or defaultValue when the table lacks it.</summary>
    [Serializable]
    public struct ExposedReference<T> where T : Object
    {
        public PropertyName exposedName;
        public Object defaultValue;

        public T Resolve(IExposedPropertyTable resolver)
        {
            if (resolver != null)
            {
                Object value = resolver.GetReferenceValue(exposedName, out bool valid);
                if (valid) return value as T;
            }
            return defaultValue as T;
        }
    }
}

namespace UnityEngine.Playables
{
    /// <summary>Collects the properties a track drives (editor preview only; nothing is collected here).</summary>
    public interface IPropertyCollector { }
}

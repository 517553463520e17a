// Stand-in for UnityEngine.Timeline's clip capabilities and track attributes (Unity engine).
using System;

namespace UnityEngine.Timeline
{
    [Flags]
    public enum ClipCaps
    {
        None = 0, Looping = 1, Extrapolation = 2, ClipIn = 4, SpeedMultiplier = 8, Blending = 16,
        AutoScale = 32 | SpeedMultiplier, All = ~None
    }

    public interface ITimelineClipAsset
    {
        ClipCaps clipCaps { get; }
    }

    /// <summary>Tint of the track in the editor.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class TrackColorAttribute : Attribute
    {
        readonly Color m_Color;
        public TrackColorAttribute(float r, float g, float b) { m_Color = new Color(r, g, b); }
        public Color color => m_Color;
    }

    /// <summary>A clip asset type the track accepts.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class TrackClipTypeAttribute : Attribute
    {
        public readonly Type inspectedType;
        public readonly bool allowAutoCreate;
        public TrackClipTypeAttribute(Type clipClass) : this(clipClass, true) { }
        public TrackClipTypeAttribute(Type clipClass, bool allowAutoCreate) { inspectedType = clipClass; this.allowAutoCreate = allowAutoCreate; }
    }

    /// <summary>The type of object the track binds to (its playerData).</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class TrackBindingTypeAttribute : Attribute
    {
        public readonly Type type;
        public TrackBindingTypeAttribute(Type type) { this.type = type; }
    }
}

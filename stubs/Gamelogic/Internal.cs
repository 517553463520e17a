// Stand-in for Gamelogic Extensions' internal pieces (Gamelogic.Extensions.Internal): VersionAttribute and Utils.
using System;
using UnityEngine;

namespace Gamelogic.Extensions.Internal
{
    /// <summary>Marks the library version a type or member was added in.</summary>
    [AttributeUsage(AttributeTargets.All, Inherited = false)]
    public class VersionAttribute : Attribute
    {
        public int MainVersion { get; }
        public int SubVersion { get; }
        public int SubSubVersion { get; }

        public VersionAttribute(int mainVersion, int subVersion = 0, int subSubVersion = 0)
        {
            MainVersion = mainVersion; SubVersion = subVersion; SubSubVersion = subSubVersion;
        }
    }

    public static class Utils
    {
        /// <summary>A fresh set of distinct starting colours on each read.</summary>
        public static Color[] DefaultColors => new[]
        {
            new Color(1f, 0.3f, 0.3f), new Color(0.3f, 1f, 0.3f), new Color(0.3f, 0.5f, 1f), new Color(1f, 0.9f, 0.3f),
            new Color(1f, 0.5f, 0.1f), new Color(0.7f, 0.3f, 1f), new Color(0.3f, 1f, 1f), new Color(1f, 0.4f, 0.8f)
        };
    }
}

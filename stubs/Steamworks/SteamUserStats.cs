// Stand-in for Steamworks.NET's SteamUserStats (Steamworks): stats and achievements kept in memory.
using System.Collections.Generic;

namespace Steamworks
{
    /// <summary>
    /// Stats by name (int or float) and achievements by name. The known achievements are those named
    /// so far (set or cleared), in the order first named; a reset clears the stats and,
    /// if asked, un-achieves them. Everything is cleared by EngineLoop.Reset.
    /// </summary>
    public static class SteamUserStats
    {
        static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        static readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        static readonly List<string> names = new List<string>();
        static readonly HashSet<string> achieved = new HashSet<string>();

        static SteamUserStats()
        {
            UnityEngine.EngineLoop.Resetting += () => { ints.Clear(); floats.Clear(); names.Clear(); achieved.Clear(); };
        }

        public static bool SetStat(string pchName, int nData)
        {
            if (string.IsNullOrEmpty(pchName)) return false;
            ints[pchName] = nData; floats.Remove(pchName); return true;
        }

        public static bool SetStat(string pchName, float fData)
        {
            if (string.IsNullOrEmpty(pchName)) return false;
            floats[pchName] = fData; ints.Remove(pchName); return true;
        }

        public static bool GetStat(string pchName, out int pData)
        {
            pData = 0;
            if (pchName == null) return false;
            if (ints.TryGetValue(pchName, out pData)) return true;
            // Here a stat of the other type is converted, and a float is truncated toward zero;
            // Steam fails the call when the type does not match.
            if (floats.TryGetValue(pchName, out float f)) { pData = (int)f; return true; }
            return false;
        }

        public static bool GetStat(string pchName, out float pData)
        {
            pData = 0;
            if (pchName == null) return false;
            if (floats.TryGetValue(pchName, out pData)) return true;
            if (ints.TryGetValue(pchName, out int i)) { pData = i; return true; }
            return false;
        }

        /// <summary>
        /// Here any non-empty name is accepted and becomes known, whereas Steam returns false for
        /// an achievement the app does not define.
        /// </summary>
        public static bool SetAchievement(string pchName)
        {
            if (!Know(pchName)) return false;
            achieved.Add(pchName); return true;
        }

        public static bool ClearAchievement(string pchName)
        {
            if (!Know(pchName)) return false;
            achieved.Remove(pchName); return true;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = pchName != null && achieved.Contains(pchName);
            return pchName != null && names.Contains(pchName);
        }

        public static uint GetNumAchievements() => (uint)names.Count;

        public static string GetAchievementName(uint iAchievement) => iAchievement < names.Count ? names[(int)iAchievement] : "";

        public static bool ResetAllStats(bool bAchievementsToo)
        {
            ints.Clear(); floats.Clear();
            if (bAchievementsToo) achieved.Clear();
            return true;
        }

        public static bool StoreStats() => true;
        public static bool RequestCurrentStats() => true;

        static bool Know(string name)
        {
            if (string.IsNullOrEmpty(name)) return false;
            if (!names.Contains(name)) names.Add(name);
            return true;
        }
    }
}

/*
 * Static wrapper over Steamworks user stats. Every call does nothing unless SteamManager reports
 * initialized.
 */
using UnityEngine;
using Steamworks;

namespace fenlarix.rip
{
	public sealed class SteamPlatform_Net
	{
        public static void Start()
        {
            if (SteamManager.Initialized)
            {
                Debug.Log("STEAMWORKS: Initialised");
            }
        }

        public static bool Stats_Set(TrackerDataChunk chunk)
        {
            bool result = false;

            if (SteamManager.Initialized)
            {
                // Stat chunks set a stat from tag and value. Any other chunk unlocks the
                // achievement named by tag.
                if (chunk.isStat)
                {
                    result = SteamUserStats.SetStat(chunk.tag, chunk.value);
                }
                else
                {
                    result = SteamUserStats.SetAchievement(chunk.tag);
                }
            }
			
            // False when Steam is not initialized or the Steam call reports failure.
            return result;
        }

        public static void Stats_ResetAll()
        {
            if (SteamManager.Initialized)
            {
                // Passing true resets achievements along with stats.
                SteamUserStats.ResetAllStats(true);
            }
        }
    }
}

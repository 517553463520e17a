/*
 * Builds a coloured rich-text report of Steam state: a header saying whether Steam is initialised
 * and, if it is, the achievement count followed by one padded row per achievement with its index,
 * quoted name and completion flag.
 */
#pragma warning disable 0168
using UnityEngine;
using Steamworks;

namespace fenlarix.rip
{
    public sealed class AchievementsDebugControl : DebugControl
    {
        protected override void UpdateDebugInfo()
        {
            string red = "<color=#ff00ffff>", green = "<color=#00ff00ff>", cyan = "<color=#00ffffff>";
            bool isInitialised = SteamManager.Initialized;

            debugText = $"{(isInitialised ? green : cyan)}// Steam {(isInitialised ? string.Empty : "NOT ")}initialised.</color>\n";

            // Without Steam, only the header is shown.
            if (!isInitialised)
            {
                return;
            }

            var count = SteamUserStats.GetNumAchievements();
            
            if(count == 0)
            {
                debugText += $"\n{cyan}ZERO achievements retrieved from Steam.</color>\n";
            }
            else
            {
                debugText += $"\n{green} {count} achievements retrieved.</color>\n\n";

                // Indices run from 0 to count minus one; each name is fetched by index, and its
                // completion is then looked up by that name.
                for (uint i = 0; i < count; i++)
                {
                    string name = SteamUserStats.GetAchievementName(i);
                    SteamUserStats.GetAchievement(name, out bool isComplete);

                    string colour = isComplete ? green : red;
                    // Fixed pad widths keep the columns aligned.
                    string pad1 = $"{i}".PadRight(24);
                    string pad2 = $"'{name}'".PadRight(34);
                    string pad3 = $"{isComplete}".PadRight(5);
                    debugText += $"{colour} {pad1} {pad2} complete: {pad3}</color>\n";
                }
            }
        }
    }
}

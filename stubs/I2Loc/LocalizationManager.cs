// Stand-in for I2 Localization's LocalizationManager (I2.Loc): the current language, chosen among known languages.
using System;
using UnityEngine;

namespace I2.Loc
{
    /// <summary>Holds the current language. Every term translates to itself, in every known language.</summary>
    public static class LocalizationManager
    {
        static readonly string[] Known = { "English", "French", "German", "Italian", "Spanish", "Portuguese",
            "Russian", "Polish", "Japanese", "Korean", "Chinese" };
        static string current = "English";

        static LocalizationManager() { EngineLoop.Resetting += () => current = "English"; }

        /// <summary>Setting an unknown language keeps the current one, as the library does.</summary>
        public static string CurrentLanguage
        {
            get => current;
            set { string known = Find(value, true); if (known != null) current = known; }
        }

        public static bool HasLanguage(string Language, bool AllowDiscartingRegion = true, bool Initialize = true, bool SkipDisabled = true)
            => Find(Language, AllowDiscartingRegion) != null;

        /// <summary>Name as known ("english" or, with region discarding, "English (Canada)" give "English"), or null.</summary>
        static string Find(string language, bool discardRegion)
        {
            if (string.IsNullOrEmpty(language)) return null;
            string name = language.Trim();
            if (discardRegion)
            {
                int cut = name.IndexOfAny(new[] { '(', '[' });
                if (cut > 0) name = name.Substring(0, cut).Trim();
            }
            foreach (string k in Known)
                if (string.Equals(k, name, StringComparison.OrdinalIgnoreCase)) return k;
            return null;
        }
    }
}

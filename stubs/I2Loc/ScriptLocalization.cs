// Stand-in for I2 Localization's ScriptLocalization (I2.Loc) and its generated term classes: a term translates to itself.
using UnityEngine;

namespace I2.Loc
{
    public static class ScriptLocalization
    {
        /// <summary>Translation of a term: the term itself (null stays null).</summary>
        public static string Get(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true,
            bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null) => Term;

        // Generated term classes: each property is its "Category/TERM" path, translated.
        public static class Dialogue
        {
            public static string YES => Get("Dialogue/YES");
            public static string NO => Get("Dialogue/NO");
            public static string OK => Get("Dialogue/OK");
        }

        public static class FrontEnd_Menu
        {
            public static string CONTINUE => Get("FrontEnd_Menu/CONTINUE");
            public static string NEW_GAME => Get("FrontEnd_Menu/NEW_GAME");
            public static string SETTINGS => Get("FrontEnd_Menu/SETTINGS");
        }

        public static class InGame_PauseMenu
        {
            public static string QUIT_GAME => Get("InGame_PauseMenu/QUIT_GAME");
            public static string RESUME_GAME => Get("InGame_PauseMenu/RESUME_GAME");
        }
    }
}

using System.Collections.Generic;
using UnityEngine;
using fenlarix.rip.savedata;

namespace fenlarix.rip
{
    /// <summary>
    /// Asset used to rebuild a broken save from whichever mapped interaction has save data. Mapping
    /// order decides the priority.
    /// </summary>
    public class GameStateRestoreSO : ScriptableObject
    {
        static GameStateRestoreSO index;

        public List<InteractionToChapterMapping> InteractionToChapterMapping
        {
            get { return interactionToChapterMap; }
        }

        [SerializeField]
        private TimeOfDaySO chemistTimeOfDayDefault;

        [SerializeField]
        private List<InteractionToChapterMapping> interactionToChapterMap = new List<InteractionToChapterMapping>();

        [SerializeField]
        private List<ChapterTimeOfDay> chemistTimeOfDay = new List<ChapterTimeOfDay>();


        /// <summary>
        /// Falls back to an empty instance when no resource exists; restoring then has no mappings
        /// and only applies the Chemist rule.
        /// </summary>
        public static void Load(out GameStateRestoreSO index)
        {
            index = Resources.Load<GameStateRestoreSO>("GameStateRestoreSO");
            if (!index)
                index = ScriptableObject.CreateInstance<GameStateRestoreSO>();
        }

        /// <summary>
        /// Checks the player's progress against their saved chapter data and 
        /// determines whether it is valid or not then rectifies any discrepancies found
        /// </summary>
        public static void AttemptGameStateRestoration(ref GameStateData gameStateData)
        {
            if (!index)
                Load(out index);

            if (index)
                index.Restore(ref gameStateData);
        }

        public void Restore(ref GameStateData gameStateData)
        {
            Debug.Log("Attempting GAME STATE DATA recovery...");

            SaveDataManager saveDataManager = SaveDataManager.Instance;
            if (null == saveDataManager)
                return;

            EntityCatalogue entityCatalogue = EntityCatalogue.Instance;
            if (null == entityCatalogue)
                return;

            // Without a scene the Chemist rule cannot run, so restoring stops before changing
            // anything.
            if (string.IsNullOrEmpty(gameStateData.CurrentScene))
                return;

            // find the first mapped interaction that has save data
            string jsonString;
            // Only the first mapping with both a guid and save data applies; later ones are never
            // looked at.
            foreach (InteractionToChapterMapping interactionToChapterMapping in interactionToChapterMap)
            {
                if (string.IsNullOrEmpty(interactionToChapterMapping.GuidAsString))
                    continue;
                if (!saveDataManager.GetJsonData(interactionToChapterMapping.interactionSO.Guid, out jsonString))
                    continue;

                // once found set progression
                gameStateData.CurrentChapter = interactionToChapterMapping.chapterTimeOfDay.chapter;
                gameStateData.CurrentTimeOfDayStack = interactionToChapterMapping.chapterTimeOfDay.timeOfDayStack;
                break;
            }

            // special rule for Chemist
            // either from the Time of Day Stack or as a default
            if (gameStateData.CurrentScene == "Chemist")
            {
                ChapterDataSO chapter = gameStateData.CurrentChapter;
                ChapterTimeOfDay chapterTimeOfDay = chemistTimeOfDay.Find(m => m.chapter == chapter);

                // A struct from Find without a match has a default chapter, so a match is
                // recognised by comparing chapter; otherwise the default time is used.
                TimeOfDaySO chemistTime = (chapter != null && chapterTimeOfDay.chapter == chapter ? chapterTimeOfDay.timeOfDayStack[0] : this.chemistTimeOfDayDefault);
                // The result is the stack's first entry followed by the Chemist time, or the
                // Chemist time alone when there is no stack to take a first entry from.
                gameStateData.CurrentTimeOfDayStack = (null == gameStateData.CurrentTimeOfDayStack || 0 == gameStateData.CurrentTimeOfDayStack.Length) ? new TimeOfDaySO[1] { chemistTime } : new TimeOfDaySO[2] {
                    gameStateData.CurrentTimeOfDayStack[0],
                    chemistTime
                };
            }
        }

        private bool IsInteractionComplete(string guid)
        {
            return false;
        }

        private bool IsInteractionActive(string guid)
        {
            return false;
        }


    }
}

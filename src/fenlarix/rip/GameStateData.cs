/*
 * Holds one record of game progress and converts it to and from JSON in the save store. Save does
 * not write the Unity asset references (chapter and time-of-day entries) directly. It turns them
 * into strings through EntityCatalogue, puts them in the nested SaveableState, serializes that,
 * and stores the result under the id's Guid. Load reverses those lookups. IsValid defines a usable
 * record: it has a chapter, a non-empty scene, and a non-empty time-of-day stack with no null
 * entries.
 */
using UnityEngine;
using System.Collections.Generic;
using fenlarix.rip.savedata;

namespace fenlarix.rip
{
    [System.Serializable]
    public sealed class GameStateData
    {
        #region Fields

        [SerializeField]
        private string guidAsString;

        [SerializeField]
        private ChapterDataSO currentChapter;

        [SerializeField]
        private string currentScene;

        [SerializeField]
        private TimeOfDaySO timeOfDay;

        [SerializeField]
        private TimeOfDaySO[] timeOfDayStack; 

        [SerializeField]
        private bool gameComplete;

        #endregion // Fields

        #region Properties

        public string GuidAsString
        {
            get { return guidAsString; }
        }

        public ChapterDataSO CurrentChapter
        {
            get { return currentChapter; }
            set { currentChapter = value; }
        }

        public string CurrentScene
        {
            get { return currentScene; }
            set { currentScene = value; }
        }

        public TimeOfDaySO CurrentTimeOfDay
        {
            get { return timeOfDay; }
            set { timeOfDay = value; }
        }

        public TimeOfDaySO[] CurrentTimeOfDayStack
        {
            get { return timeOfDayStack; }
            set { timeOfDayStack = value; }
        }

        public bool GameComplete
        {
            get { return gameComplete; }
            set { gameComplete = value; }
        }

        #endregion // Properties

        #region Public Functions

        public bool IsValid()
        {
            if (null == CurrentChapter)
                return false;
            if (string.IsNullOrEmpty(currentScene))
                return false;
            if (CurrentTimeOfDayStack == null || CurrentTimeOfDayStack.Length == 0)
                return false;
            // Any null entry fails the record; for example, a stack of [A, null] is invalid even
            // though its length is 2.
            foreach (TimeOfDaySO timeOfDaySO in CurrentTimeOfDayStack)
            {
                if (null == timeOfDaySO)
                    return false;
            }
            return true;
        }

        #endregion // Public Functions

        #region Load/Save

        public static GameStateData Load(EntityID id)
        {
            GameStateData gameStateData = new GameStateData();

            string jsonString;
            // When no JSON is stored, the freshly constructed empty record is returned, and it
            // fails IsValid.
            if (SaveDataManager.Instance.GetJsonData(id.Guid, out jsonString))
            {
                EntityCatalogue entityCatalogue = EntityCatalogue.Instance;
                try
                {
                    gameStateData.saveableState = JsonUtility.FromJson<GameStateData.SaveableState>(jsonString);
                    gameStateData.CurrentChapter = entityCatalogue.GetChapterDataSO(gameStateData.saveableState.chapter);
                    gameStateData.currentScene = gameStateData.saveableState.currentScene;
                    gameStateData.gameComplete = gameStateData.saveableState.gameComplete;
                    List<TimeOfDaySO> timeOfDayStack = new List<TimeOfDaySO>(gameStateData.saveableState.timeOfDayStack.Length);
                    foreach (string timeOfDayString in gameStateData.saveableState.timeOfDayStack)
                    {
                        TimeOfDaySO timeOfDaySO = entityCatalogue.GetTimeOfDaySO(timeOfDayString);
                        // Names the catalogue cannot resolve are dropped, so three stored names
                        // with one unknown load as a two-entry stack.
                        if (timeOfDaySO)
                            timeOfDayStack.Add(timeOfDaySO);
                    }
                    gameStateData.timeOfDayStack = timeOfDayStack.ToArray();
                }
                catch (System.Exception e)
                {
                    Debug.LogError("GamStateData.Load() - " + e);
                    try
                    {
                        // If the structured read throws, the JSON is parsed directly as a
                        // GameStateData instead. If that also throws, the partly filled record
                        // from the first attempt is returned.
                        gameStateData = JsonUtility.FromJson<GameStateData>(jsonString);
                    }
                    catch
                    {

                    } 
                }
            }
            else if (gameStateData == null)
            {
                gameStateData = new GameStateData();
            }
            return gameStateData;
        }

        public void Save(EntityID id)
        {
            EntityCatalogue entityCatalogue = EntityCatalogue.Instance;
            // The same catalogue method names work in both directions: here they map an asset to
            // its string, and in Load they map a string back to an asset.
            this.saveableState.chapter = entityCatalogue.GetChapterDataSO(this.currentChapter);
            this.saveableState.currentScene = this.currentScene;
            this.saveableState.gameComplete = this.gameComplete;
            // A null stack is saved as an empty array.
            int timeOfDayStackLen = this.timeOfDayStack != null ? this.timeOfDayStack.Length : 0;
            List<string> timeOfDayStack = new List<string>(timeOfDayStackLen);
            if (this.timeOfDayStack != null)
            {
                foreach (TimeOfDaySO timeOfDaySO in this.timeOfDayStack)
                {
                    timeOfDayStack.Add(entityCatalogue.GetTimeOfDaySO(timeOfDaySO));
                }
            }
            this.saveableState.timeOfDayStack = timeOfDayStack.ToArray();

            this.guidAsString = id.GuidAsString;
            string jsonTxt = JsonUtility.ToJson(this.saveableState);
            SaveDataManager.Instance.AddJsonData(id.Guid, jsonTxt, true); 
        }

        #endregion // Load/Save

        #region Data Structures

        [System.Serializable]
        private struct SaveableState
        {
            public string chapter;
            public string currentScene;
            public string[] timeOfDayStack;
            public bool gameComplete;
        }

        /// <summary>
        /// This one struct is reused; each Save overwrites all four of its fields before
        /// serializing.
        /// </summary>
        private SaveableState saveableState = new SaveableState();

        #endregion // Data Structures
    }
}

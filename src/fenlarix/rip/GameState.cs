/*
 * Keeps the running game's saved progress and its pause state on a single instance. The static
 * progress properties forward to one GameStateData record. Getters return null (or false) when
 * there is no record, and each setter writes its value and then saves the whole record, so every
 * change is stored at once. GameComplete re-reads the save store and reloads the record before
 * answering, so it sees changes written elsewhere. Pausing is refused while any registered blocker
 * object remains. Tagged counters live only in memory, and Load, Save and Clear leave them
 * untouched.
 */
using System.Collections.Generic;
using UnityEngine;
using fenlarix.rip.savedata;

namespace fenlarix.rip
{
    public sealed class GameState : Singleton<GameState>
    {
        #region Properties

        public static ChapterDataSO CurrentChapter
        {
            get
            {
                return null == Instance.gameStateData ? null : Instance.gameStateData.CurrentChapter;
            }
            set
            {
                if (Instance.gameStateData != null)
                {
                    Instance.gameStateData.CurrentChapter = value;
                    // The value is written and saved only when a record exists; with no record the
                    // assignment is silently dropped.
                    GameState.SaveGameStateData(); 
                }
            }
        }

        public static string CurrentScene
        {
            get
            {
                return null == Instance.gameStateData ? null : Instance.gameStateData.CurrentScene;
            }
            set
            {
                if (Instance.gameStateData != null)
                {
                    Instance.gameStateData.CurrentScene = value;
                    GameState.SaveGameStateData();
                }
            }
        }

        public static TimeOfDaySO CurrentTimeOfDay
        {
            get
            {
                return null == Instance.gameStateData ? null : Instance.gameStateData.CurrentTimeOfDay;
            }
            set
            {
                if (Instance.gameStateData != null)
                {
                    Instance.gameStateData.CurrentTimeOfDay = value;
                    GameState.SaveGameStateData();
                }
            } 
        }

        /// <summary>
        /// The array is stored by reference, so changing its elements afterwards alters the record
        /// without triggering a save.
        /// </summary>
        public static TimeOfDaySO[] CurrentTimeOfDayStack
        {
            get
            {
                return null == Instance.gameStateData ? null : Instance.gameStateData.CurrentTimeOfDayStack;
            }
            set
            {
                if (Instance.gameStateData != null)
                {
                    Instance.gameStateData.CurrentTimeOfDayStack = value;
                    GameState.SaveGameStateData();
                }
            }
        }

        public static bool GameComplete
        {
            get
            {
                // Make sure we read any updates that might have dripped in since last time we looked at this
                SaveDataManager.Instance.ReadSaveData(false);
                // Reloading replaces the in-memory record with the stored one, so fields set but
                // not yet saved are lost. If the stored record fails IsValid, the reload also runs
                // the restoration step.
                LoadGameStateData();
                return Instance.gameStateData != null ? Instance.gameStateData.GameComplete : false;
            }
            set
            {
                if (Instance.gameStateData != null)
                {
                    Instance.gameStateData.GameComplete = value;
                    GameState.SaveGameStateData();
                }
            }
        }

        #endregion // Properties

        #region Public Functions

        /// <summary>
        /// Unlike the static members, this reads the record of the instance it is called on.
        /// </summary>
        public bool IsValid()
        {
            return gameStateData.IsValid();
        }

        public static void LoadGameStateData()
        {
            Instance.Load();
        }

        public static void SaveGameStateData()
        {
            Instance.Save();
        }

        public static void ClearGameStateData()
        {
            Instance.Clear();
        }

        #region Tagged Counters

        public static int GetTaggedCounter(string tag)
        {
            int val = 0;
            // TryGetValue leaves val at 0 when the tag is missing, so an unknown tag reads as 0
            // rather than throwing.
            Instance.taggedCounters.TryGetValue(tag, out val);
            return val;
        }
        public static void SetTaggedCounter(string tag, int val)
        {
            // Assigning through the indexer adds a missing tag or overwrites an existing one.
            Instance.taggedCounters[tag] = val;
        }
        #endregion // Tagged Counters

        #endregion // Public Functions

        #region Private Functions

        private void Load()
        {
            // This depends on AttachGameStateData having loaded the id asset, which happens in
            // AwakeSingleton.
            gameStateData = GameStateData.Load(EIDSO_GameStateData.Id);

            if (!gameStateData.IsValid())
            {
                Debug.LogErrorFormat("***** GAME STATE DATA INVALID*****");
                // Attempt to restore
                GameStateRestoreSO.AttemptGameStateRestoration(ref gameStateData);
            }
        }

        private void Save()
        {
            if (gameStateData == null)
                return;

            gameStateData.Save(EIDSO_GameStateData.Id);
        }

        private void Clear()
        {
            // Only the in-memory record is reset; the stored copy stays as it was until the next
            // Save.
            gameStateData = new GameStateData();
        }

        #endregion // Private Functions

        #region Public Functions

        // publically writable
        public static bool Paused
        {
            get { return Instance.isPaused; }
            set { Instance.SetPauseStatus(value); }
        }

        /// <summary>
        /// Reading this first purges destroyed blockers, so the answer can change even when nobody
        /// has unblocked.
        /// </summary>
        public static bool CanPause
        {
            // settable internally only
            get { Instance.VerifyPauseBlockers(); return Instance.canPause; }
        }

        /// <summary>
        /// Use "UnityEngine.Object" to determine what is blocking pausing
        /// </summary>
        public static void BlockPausing(Object blocker, bool blockPausing)
        {
            GameState gameState = GameState.Instance;
            // Unity's bool conversion skips the call when the instance is null or its object has
            // been destroyed.
            if (gameState)
                gameState.UpdateBlockPausing(blocker, blockPausing);
        }

        #endregion // Public Functions

        #region Private Functions

        private void AttachGameStateData()
        {
            EIDSO_GameStateData = Resources.Load<EntityID_SO>("EIDSO_GameStateData");
        }

        private void UpdateBlockPausing(Object blocker, bool blockPausing)
        {
            // A destroyed Unity object also compares equal to null here, so it can be neither
            // added nor removed.
            if (blocker == null)
                return;

            if (blockPausing)
            {
                pauseBlockers.AddUnique<Object>(blocker);
            }
            else if (pauseBlockers.Contains(blocker))
            {
                // Unblocking an object that never blocked does nothing.
                pauseBlockers.Remove(blocker);
            }

            // canPause is recomputed after every change, so it is true only when the list is
            // empty.
            canPause = Instance.pauseBlockers.Count == 0;
        }

        private void VerifyPauseBlockers()
        {
            // Each index is inserted at the front, which leaves the list in descending order.
            // Removing from the highest index down keeps the lower indices valid. For example,
            // nulls at 1 and 3 give [3, 1]: removing 3 first leaves index 1 still pointing at its
            // null.
            List<int> toRemove = new List<int>();
            for (int i = 0; i < pauseBlockers.Count; i++)
            {
                if (pauseBlockers[i] == null)
                    toRemove.Insert(0, i);
            }

            if (toRemove.Count > 0)
            {
                Debug.LogErrorFormat("There's a Pause Blocker out there that didn't unblock pausing before getting destroyed! Go and find it!");
                foreach (int index in toRemove)
                    pauseBlockers.RemoveAt(index);
                canPause = pauseBlockers.Count == 0;
            }
        }

        private void SetPauseStatus(bool pause)
        {
            // Requests are ignored while blocked, so an unpause is refused too and the game stays
            // paused until the blockers are gone.
            if (!canPause)
                return;

            // Asking for the current state returns early, so the sound event is not posted twice.
            if (pause == isPaused)
                return;

            isPaused = pause;

            UpdateTimeScale();
            UpdateWWiseStatus();
            UpdateAnnosoft();
        }

        private void UpdateTimeScale()
        {
            // Unpausing always sets the scale to 1, whatever scale was in use before the pause.
            if (isPaused)
                Time.timeScale = 0f;
            else
                Time.timeScale = 1f;
        }

        private void UpdateWWiseStatus()
        {
            if (isPaused)
                SoundEffects.PlayEvent("Pause_All_Fenlarix_Rip", gameObject);
            else
                SoundEffects.PlayEvent("Resume_All_Fenlarix_Rip", gameObject);
        }

        private void UpdateAnnosoft()
        {
        }

        #endregion // Private Functions

        #region Overrides

        protected override void AwakeSingleton()
        {
            base.AwakeSingleton();

            GameState.Persist = true;

            // This loads the id asset that Load and Save use as the key for the record.
            Instance.AttachGameStateData();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        #endregion // Overrides

        #region Data/Fields

        private EntityID_SO EIDSO_GameStateData;

        private bool isPaused;
        /// <summary>
        /// A default record lets the getters and setters work before the first Load.
        /// </summary>
        private GameStateData gameStateData = new GameStateData();

        private bool canPause = true;
        /// <summary>
        /// These are the objects currently blocking pausing; canPause mirrors whether this list is
        /// empty.
        /// </summary>
        private List<Object> pauseBlockers = new List<Object>();

        private Dictionary<string, int> taggedCounters = new Dictionary<string, int>();

        #endregion // Data/Fields
    }
}

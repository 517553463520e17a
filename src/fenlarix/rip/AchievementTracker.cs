/*
 * Keeps a per-tag record of achievement and stat values and sends each accepted change to
 * SteamPlatform. AchievementTracker's static UpdateStat and UnlockAchievement each build a
 * TrackerDataChunk and hand it to TrackerData. For stats TrackerData adds the chunk to the stored
 * value; for unlocks it replaces the stored entry. In both cases it refuses a tag whose
 * stat/achievement kind differs from what is already stored. TrackerData keeps its live entries in
 * a dictionary and copies them to and from a serializable list around JSON conversion, because
 * JsonUtility writes only the list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace fenlarix.rip
{
    [System.Serializable]
    public sealed class TrackerDataChunk
    {
        [SerializeField]
        public string tag;
        [SerializeField]
        public bool isStat;
        [SerializeField]
        public int value;
    }

    [System.Serializable]
    public sealed class TrackerData
    {
        [SerializeField]
        public List<TrackerDataChunk> trackedDataList = new List<TrackerDataChunk>();

        /// <summary>
        /// Get, Set and Combine work only on this lookup, so trackedDataList is out of date until
        /// ConvertToSaveable copies the entries back into it.
        /// </summary>
        Dictionary<string, TrackerDataChunk> trackedData = new Dictionary<string, TrackerDataChunk>();
        
        public TrackerDataChunk Get(string tag)
        {
            // This new chunk is thrown away because TryGetValue overwrites it, so a missing tag
            // returns null. A null tag makes the dictionary throw; Set and Combine screen that out
            // before they call.
            TrackerDataChunk dataChunk = new TrackerDataChunk();
            if (trackedData.TryGetValue(tag, out dataChunk))
            {
                return dataChunk;
            }
            else return null;
        }

        // Will override any chunks if they already exist
        public bool Set(TrackerDataChunk chunk)
        {
            if (chunk != null && !string.IsNullOrEmpty(chunk.tag))
            {
                TrackerDataChunk existing = Get(chunk.tag);
                // A tag keeps the kind it was first stored with. A mismatch is logged and
                // rejected, and the stored entry is left untouched.
                if (existing != null && existing.isStat != chunk.isStat)
                {
                    Debug.LogErrorFormat(
                        "Saving Achievement Error: attempting to save '{0}' as a {1} but it's already been saved as a{2}. Aborting...",
                        chunk.tag, chunk.isStat ? " stat" : "n achievement", existing.isStat ? " stat" : "n achievement"
                        );
                    return false;
                }
                // Stores the caller's chunk object itself, so later changes to that object show up
                // in the tracked data.
                trackedData[chunk.tag] = chunk;
                return true;
            }

            return false;
        }

        // Will add to chunks if they already exist
        public bool Combine(TrackerDataChunk chunk)
        {
            if (chunk != null && !string.IsNullOrEmpty(chunk.tag))
            {
                TrackerDataChunk existing = Get(chunk.tag);
                if (existing != null)
                {
                    if (existing.isStat != chunk.isStat)
                    {
                        Debug.LogErrorFormat(
                            "Saving Achievement Error: attempting to save '{0}' as a {1} but it's already been saved as a{2}. Aborting...",
                            chunk.tag, chunk.isStat ? " stat" : "n achievement", existing.isStat ? " stat" : "n achievement"
                            );
                        return false;
                    }
                    // Folds the old total into the incoming chunk, which then replaces the entry.
                    // For example, stored 3 and chunk 2 give a stored chunk value of 5. The
                    // caller's chunk object is changed by this.
                    chunk.value += existing.value;
                }
                trackedData[chunk.tag] = chunk;
                return true;
            }
            return false;
        }

        public void ConvertToSaveable()
        {
            trackedDataList = new List<TrackerDataChunk>();
            trackedDataList.AddRange(trackedData.Values);
        }

        public void ConvertFromSaveable()
        {
            trackedData.Clear();
            foreach (TrackerDataChunk chunk in trackedDataList)
            {
                // Add throws if the list holds two chunks with the same tag or a chunk with a null
                // tag.
                trackedData.Add(chunk.tag, chunk);
            }
        }

        public static string Serialize(TrackerData trackerData)
        {
            if (trackerData == null)
            {
                return string.Empty;
            }
            else
            {
                // This must run before ToJson, since the list is what gets written. It also
                // replaces trackedDataList on the object that was passed in.
                trackerData.ConvertToSaveable();
                string jsonData = JsonUtility.ToJson(trackerData);
                return jsonData;
            }
        }

        public static TrackerData DeSerialise(string dataString)
        {
            TrackerData trackerData = JsonUtility.FromJson<TrackerData>(dataString);
            if (trackerData != null)
            {
                // Rebuilds the dictionary so that Get, Set and Combine see the loaded entries.
                trackerData.ConvertFromSaveable();
            }

            return trackerData;
        }
    }

    public class AchievementTracker : Singleton<AchievementTracker>
    {
        TrackerData trackerData = new TrackerData();

        protected override void AwakeSingleton()
        {
            base.AwakeSingleton();
            Persist = true;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        public static void UpdateStat(string tag, int value)
        {
            // Stats accumulate: each call adds value to the stored total through Combine.
            Instance.UpdateData(tag, value, true);
        }

        public static void UnlockAchievement(string tag)
        {
            // Unlocks overwrite through Set with value 1 and isStat false, so repeated unlocks
            // stay at 1.
            Instance.SetData(tag, 1, false);
        }

        private void UpdateData(string inTag, int inValue, bool inIsStat)
        {
            // This runs before the merge. UpdateTrackedData and the Steam push run only when
            // Combine accepted the chunk.
            RetrieveTrackedData();

            TrackerDataChunk chunk = new TrackerDataChunk { tag = inTag, value = inValue, isStat = inIsStat };
            bool saved = trackerData.Combine(chunk);

            if (saved)
            {
                UpdateTrackedData();
                // chunk now carries the combined total, not just inValue, because Combine added
                // the old value into it.
                UpdateFacePunchSteamWorks(chunk);
            }
        }

        private void SetData(string inTag, int inValue, bool inIsStat)
        {
            RetrieveTrackedData();

            TrackerDataChunk chunk = new TrackerDataChunk { tag = inTag, value = inValue, isStat = inIsStat };
            bool saved = trackerData.Set(chunk);

            if (saved)
            {
                UpdateTrackedData();
                UpdateFacePunchSteamWorks(chunk);
            }
        }

        private static string GetPath()
        {
            string path = Application.dataPath;
            path += "/";
            // Gives Application.dataPath followed by /achievementData.txt.
            path = string.Format("{0}achievementData.txt", path);
            return path;
        }

        void UpdateTrackedData()
        {
        }

        void RetrieveTrackedData()
        {
        }

        void UpdateFacePunchSteamWorks(TrackerDataChunk chunk)
        {
            SteamPlatform.Stats_Set(chunk);
        }

        public static void ResetProgress()
        {
            // Resets on the Steam side first, then replaces the local tracker with an empty one,
            // so later stats start from 0.
            SteamPlatform.Stats_ResetAll();
            Instance.trackerData = new TrackerData();
            Instance.UpdateTrackedData();
        }
    }
}

using System.Collections.Generic;
using fenlarix.rip.savedata;
using Ink.Runtime;
using UnityEngine;

namespace fenlarix.rip
{
    // Data class for the storage of Ink variables for characters.
    // Every character should have a GUID assigned to it.
    public sealed class StoryStateData
    {
        public string guidAsString;

        // data members
        // Global variables
        public Dictionary<string, object> globalVariablesState = new Dictionary<string, object>();

        // Active dialog systems.
        public HashSet<Story> activeStories = new HashSet<Story>();

        // Load data from the save data manager.
        public static StoryStateData Load(EntityID id)
        {
            SaveableStoryStateData ident = null;
            StoryStateData result = null;

            string jsonString = null;
            if (Singleton<SaveDataManager>.Instance.GetJsonData(id.Guid, out jsonString))
            {
                ident = JsonUtility.FromJson<SaveableStoryStateData>(jsonString);
                // The state's GUID is the one stored in the save, not taken from the id passed in.
                result = SaveableStoryStateData.SaveableToStoryState(ident);
            }
            else
            {
                result = new StoryStateData();
            }

            return result;
        }

        // Save this data into the save data manager.
        public void Save(EntityID id)
        {
            // The GUID is set from the id before converting so the saved record matches its key.
            guidAsString = id.GuidAsString;
            SaveableStoryStateData convertData = SaveableStoryStateData.StoryStateToSaveable(this);

            string jsonString = JsonUtility.ToJson(convertData);
            Singleton<SaveDataManager>.Instance.AddJsonData(id.Guid, jsonString, false);
        }
    }
}

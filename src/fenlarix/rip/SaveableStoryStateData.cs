/*
 * Converts story state between its runtime form and a serializable form used for JSON saving,
 * turning the global-variable dictionary into text with SimpleJson and back. A null input gives an
 * empty saveable object in one direction but null in the other.
 */
using UnityEngine;
using Ink.Runtime;

namespace fenlarix.rip
{
    [System.Serializable]
    public sealed class SaveableStoryStateData
    {
        [SerializeField]
        public string guidAsString;

        [SerializeField]
        public string variablesString = string.Empty;

        // functions
        public static SaveableStoryStateData StoryStateToSaveable(StoryStateData inData)
        {
            SaveableStoryStateData result = new SaveableStoryStateData();
            if (inData != null)
            {
                result.guidAsString = inData.guidAsString;
                result.variablesString = SimpleJson.DictionaryToText(inData.globalVariablesState);
            }
            return result;
        }

        public static StoryStateData SaveableToStoryState(SaveableStoryStateData inData)
        {
            StoryStateData result = null;
            if (inData != null)
            {
                result = new StoryStateData();
                result.guidAsString = inData.guidAsString;
                result.globalVariablesState = SimpleJson.TextToDictionary(inData.variablesString);
            }
            return result;
        }
    }
}

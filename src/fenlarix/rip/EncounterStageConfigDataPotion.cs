/*
 * Configures a potion stage and holds its runtime state. Compile turns the authored lists into new
 * Ingredient objects, with the raw ingredients in random order, parses each one-shot Ink file into
 * a Story keyed by its tag, and resets the round to 1 with no concoction. The stage then reads
 * those lists, tracks progress through Stage and Concoction, and asks GetResult for the outcome of
 * a presentation. This state lives on the asset object, so every user of the same asset shares it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
namespace fenlarix.rip
{
    /// <summary>
    /// One row of the outcome table that GetResult searches: a round number plus whether the mix
    /// was ruined.
    /// </summary>
    [Serializable]
    public class PresentationResult
    {
        public int stageNumber;
        public bool mixRuined;
        public eEncounterStageResult result;
    }

    [Serializable]
    public class DialogueOneShot
    {
        /// <summary>
        /// Key under which the parsed story is stored. A repeated tag replaces the earlier story.
        /// </summary>
        public string tag;
        public TextAsset inkFile;
    }

    [Serializable]
    public class EncounterStageConfigDataPotion : EncounterStageConfigData
    {
        public enum SubmitButtonType
        {
            Done = 0,
            Throw
        }

        public float timePerRound;
        public bool resetPotionOnNewStart;
        public bool resetTimerOnRoundSuccess = true;
        public SubmitButtonType submitButtonType = SubmitButtonType.Done;
        public int potencyPointsWiggleRoom = 1;
        public int maxNumOneShotVariations = 5;
        public bool showHintsFromStart;
        public bool showHintsOnReset = false;
        public InteractionSO conversationSO = null;
        public InteractionSO uninterruptableConversationSO = null;
        public DialogueOneShot[] oneShotList = null;
        public PotionIngredientDataSO[] rawIngredients = null;
        public PotionIngredientDataSO[] gameRoundTargetCompounds = null;
        public PresentationResult[] presentationResults = null;
    }

    [CreateAssetMenu(fileName = "EncounterStageConfig_Potions", menuName = "Scriptable Objects/Encounter/EncounterStageConfigDataPotion", order = 1)]
    public sealed class EncounterStageConfigDataPotionSO : EncounterStageConfigDataSO
    {
        #region Inspector
        [SerializeField]
        public EncounterStageConfigDataPotion data;
        #endregion

        /// <summary>
        /// Not serialized; Compile resets it to 1.
        /// </summary>
        int currentStage = 1;
        Ingredient concoction = null;
        Dictionary<string, Ink.Runtime.Story> oneShotStories = new Dictionary<string, Ink.Runtime.Story>();
        List<Ingredient> rawIngredients = new List<Ingredient>();
        List<Ingredient> targetCompounds = new List<Ingredient>();

        public override void Compile()
        {
            LoadOneShots();
            LoadRawIngredients();
            LoadTargetCompounds();
            currentStage = 1;
            concoction = null;
        }

        public int NumOneShots { get { return oneShotStories.Count; } }
        public int Stage { get { return currentStage; } set { currentStage = value; } }

        public Ingredient Concoction { get { return concoction; } set { concoction = value; } }
        public List<Ingredient> RawIngredients { get { return rawIngredients; } }
        public List<Ingredient> TargetCompounds { get { return targetCompounds; } }

        public bool HaveOneShot(string key)
        {
            return oneShotStories.ContainsKey(key);
        }

        public bool GetOneShot(string key, out Ink.Runtime.Story story)
        {
            return oneShotStories.TryGetValue(key, out story);
        }

        /// <summary>
        /// Returns the result of the first row that matches both stage and mixRuined, otherwise
        /// RoundLose. Example: with rows {2, false, RoundWin} and {2, true, RoundDraw},
        /// GetResult(2, true) gives RoundDraw and GetResult(3, false) gives RoundLose.
        /// </summary>
        public eEncounterStageResult GetResult(int stage, bool mixRuined)
        {
            if (data.presentationResults != null)
            {
                for (int i = 0; i < data.presentationResults.Count(); ++i)
                {
                    PresentationResult potRes = data.presentationResults[i];
                    if (potRes.stageNumber == stage && potRes.mixRuined == mixRuined)
                    {
                        return potRes.result;
                    }
                }
            }
            return eEncounterStageResult.RoundLose;
        }

        void LoadOneShots()
        {
            // Cleared first so stories from a previous Compile do not linger. Entries with no
            // inkFile are skipped.
            oneShotStories.Clear();
            if (data.oneShotList != null)
            {
                for (int oneShotID = 0; oneShotID < data.oneShotList.Length; ++oneShotID)
                {
                    TextAsset inkFile = data.oneShotList[oneShotID].inkFile;
                    if (inkFile != null)
                    {
                        Ink.Runtime.Story story = new Ink.Runtime.Story(inkFile.text);
                        oneShotStories[data.oneShotList[oneShotID].tag] = story;
                    }

                }
            }
        }

        void LoadRawIngredients()
        {
            List<Ingredient> unsortedIngredients = new List<Ingredient>();
            foreach (var ingredient in data.rawIngredients)
            {
                Ingredient newInstance = new Ingredient(ingredient);
                unsortedIngredients.Add(newInstance);
            }
            // Shuffles by giving each ingredient a random key from 0 to 999. Equal keys keep list
            // order, since OrderBy is stable.
            Ingredient[] sortedItems =
                unsortedIngredients.OrderBy(x => UnityEngine.Random.Range(0, 1000)).ToArray();

            // A new list replaces the old one, so references obtained earlier through
            // RawIngredients keep the previous set.
            rawIngredients = new List<Ingredient>();
            rawIngredients.AddRange(sortedItems);
        }

        void LoadTargetCompounds()
        {
            // Kept in authored order, unlike the raw ingredients.
            targetCompounds = new List<Ingredient>();
            foreach(var ingredient in data.gameRoundTargetCompounds)
            {
                Ingredient newInstance = new Ingredient(ingredient);
                targetCompounds.Add(newInstance);
            }
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;

using fenlarix.rip;
using TMPro;
using Ink.Runtime;


namespace fenlarix.rip
{
    /// <summary>
    /// Asset menu entry that creates the potion-brewing stage config; the stage runtime state lives
    /// on this asset and is reset by Compile.
    /// </summary>
    [CreateAssetMenu(fileName = "EncounterStageConfig_Potions_V2", menuName = "Scriptable Objects/Encounter/EncounterStageConfigDataPotionV2", order=1)]
    public class EncounterStageConfigDataPotionV2SO : EncounterStageConfigDataSO
    {
        // In-Editor Data content
        [SerializeField]
        public EncounterStageConfigDataPotion data;

        // Narrative-based Game state
        private int currentStage = 1;
        /// <summary>
        /// Null until the player has put something in the cauldron; Compile sets it back to null.
        /// </summary>
        private Ingredient concoction = null;         // The compound collection as dragged into the cauldron

        // One Shot conversations are requested on a case-by-case basis, when the player examines a Potion
        Dictionary<string, Story> oneShotStories = new Dictionary<string, Story>();

        // Raw Ingredients and target compounds are loaded into lists from the editor.
        List<Ingredient> rawIngredients = new List<Ingredient>();
        List<Ingredient> targetCompounds = new List<Ingredient>();

        public EncounterStageConfigDataPotionV2SO()
        {

        }

        /// <summary>
        /// Rebuilds every runtime list from the serialized data and resets stage state, so calling
        /// it again discards the previous shuffle and concoction.
        /// </summary>
        public override void Compile()
        {
            LoadOneShots();
            LoadRawIngredients();
            LoadTargetCompounds();

            // Stages count from 1, not 0.
            currentStage = 1;
            concoction = null;
        }

        public int NumOneShots => oneShotStories.Count;

        public int Stage
        {
            get => currentStage;

            set => currentStage = value;
        }

        public Ingredient Concoction
        {
            get => concoction;

            set => concoction = value;
        }

        public List<Ingredient> RawIngredients => rawIngredients;

        public List<Ingredient> TargetCompounds => targetCompounds;


        /// <summary>
        /// Each tag maps to one parsed story; if two entries share a tag, the later one replaces
        /// the earlier. Entries with no ink file are skipped.
        /// </summary>
        private void LoadOneShots()
        {
            oneShotStories.Clear();

            // A null one-shot array leaves the dictionary empty rather than throwing.
            if (data.oneShotList != null)
            {
                for (int i = 0; i < data.oneShotList.Length; i++)
                {
                    TextAsset _inkFile = data.oneShotList[i].inkFile;
                    if (_inkFile != null)
                    {
                        var _story = new Story(_inkFile.text);
                        oneShotStories[data.oneShotList[i].tag] = _story;
                    }
                }
            }
        }

        /// <summary>
        /// Each serialized ingredient is wrapped in a new Ingredient, so edits at runtime do not
        /// write back to the asset.
        /// </summary>
        private void LoadRawIngredients()
        {
            var ingredients = new List<Ingredient>();

            // Unlike the one-shot list, a null rawIngredients array throws here.
            foreach(var ingredient in data.rawIngredients)
            {
                var compound = new Ingredient(ingredient);
                ingredients.Add(compound);
            }

            // Shuffles by a random key per item in 0..999; equal keys keep their source order, so
            // the shuffle is not perfectly uniform.
            var orderedIngredients = ingredients.OrderBy(x => UnityEngine.Random.Range(0, 1000)).ToArray();
            rawIngredients = new List<Ingredient>();
            rawIngredients.AddRange(orderedIngredients);

        }

        /// <summary>
        /// Keeps the editor order, unlike the raw ingredients, which are shuffled.
        /// </summary>
        private void LoadTargetCompounds()
        {
            targetCompounds = new List<Ingredient>();

            foreach(var compound in data.gameRoundTargetCompounds)
            {
                var ingredient = new Ingredient(compound);
                targetCompounds.Add(ingredient);
            }
        }

        // Called when the player starts interacting with a Potion to request the conversation element for it
        // Return false if we don't have such an object.
        public bool GetOneShot(string key, out Story story)
        {
            return oneShotStories.TryGetValue(key, out story);
        }
    }

}

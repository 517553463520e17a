/*
 * RecipeStep pairs a target and a return ingredient with a point tolerance and an achieved flag,
 * which starts false. Recipe keeps an ordered list of mixing pairs against an ingredient store and
 * tracks the highest classification of any mixer added. Its compound is the store's mix result for
 * the last pair.
 */
using System.Collections.Generic;
using UnityEngine;

namespace fenlarix.rip
{
    public class RecipeStep
    {
        public RecipeStep(Ingredient target, Ingredient returnIng, int tolerance)
        {
            targetState = target;
            returnState = returnIng;
            pointTolerance = tolerance;
            achieved = false;
        }

        public Ingredient targetState;
        public Ingredient returnState;
        public int pointTolerance; // dictates accuracy in meeting goals.
        public bool achieved;
    }

    public class Recipe
    {
        /// <summary>
        /// Starts at the enum's default value and can only rise as steps are added.
        /// </summary>
        private IngredientClass classification;
        private IngredientStore store;
        private List<CompoundPair> steps = new List<CompoundPair>();

        public Recipe(IngredientStore inStore)
        {
            store = inStore;
        }

        public List<CompoundPair> Steps
        { get { return steps; } }

        public IngredientClass Classification
        { get { return classification; } }

        /// <summary>
        /// Both mixer ids must resolve in the store, because each is looked up for its
        /// classification. Classifications are compared as ints.
        /// </summary>
        public void AddStep(CompoundPair pair)
        {
            steps.Add(pair);

            // we need to update ClassType.
            if((int)classification < (int)store.GetIngredient(pair.mixerA_id).Classification)
            {
                classification = store.GetIngredient(pair.mixerA_id).Classification;
            }

            if ((int)classification < (int)store.GetIngredient(pair.mixerB_id).Classification)
            {
                classification = store.GetIngredient(pair.mixerB_id).Classification;
            }
        }

        public Ingredient GetCompound()
        {
            // GetCompound effectively returns whatever the last step is. Can be null if 0 steps exist.

            if (steps.Count > 0)
            {
                CompoundPair lastCompound = steps[steps.Count - 1]; 

                if (lastCompound != null)
                {
                    // Earlier steps do not affect the result, since only the last pair is mixed.
                    return store.GetMixResult(lastCompound.mixerA_id, lastCompound.mixerB_id);
                }
            }

            return null;
        }
    }
}

/*
 * Wraps ingredient data and reads its classification and value from the first two potency effect
 * entries, so the data must hold at least two of them.
 */
using UnityEngine;
using UnityEngine.UI;

namespace fenlarix.rip
{
    public class IngredientV2
    {
        protected PotionIngredientDataSO data;
        private IngredientClassification classification;
        private int value;

        public IngredientV2(PotionIngredientDataSO inData)
        {
            data = inData;
            // The first entry is cast straight to the enum, and the second is used as the value
            // unchanged.
            classification = (IngredientClassification)data.PotencyEffects[0];
            value = data.PotencyEffects[1];
        }

        public PotionIngredientDataSO Data
        { get { return data; } }

        public IngredientClassification Classification { get { return classification; } }

        public int Value { get { return value; } } // the more powerful something is, the more it is worth.
    }
}

/*
 * A read-only UI view of a PotionIngredientDataSO: the name, icon and potency effect values are
 * read from the wrapped asset on each access.
 */
using System;
using UnityEngine;

namespace fenlarix.rip.ui
{
    [Serializable]
    public sealed class UIPotionIngredientData
    {
        /* Private */

        private PotionIngredientDataSO _ingredientDataSO;
        /* Public */

        public string Name { get { return _ingredientDataSO.IngredientName; } }
        public Sprite Icon { get { return _ingredientDataSO.Icon; } }
        public int[] PotencyEffect { get { return _ingredientDataSO.PotencyEffects; } }

        /* Constructor(s) */

        public UIPotionIngredientData(PotionIngredientDataSO ingredientDataSO) { _ingredientDataSO = ingredientDataSO; }
    }
}

/*
 * Popup that announces a discovered formula. Show fills it from an ingredient, adds a rarity label
 * and the class colours, then activates the object. Hide only deactivates it, and its contents
 * stay as they were.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace fenlarix.rip
{
    public class FormulaDiscoveredUI : IngredientInteractionContainerUI
    {
        public FormulaDiscoveredUI()
        {

        }

        public Text formulaClassLabel;
        public Button[] buttons;

        /// <summary>
        /// Listeners added from code are replaced, so each button runs only the latest callback. A
        /// missing button or a too-large index is ignored.
        /// </summary>
        public void AssignButtonCallback(int buttonIndex, UnityAction callback)
        {
            if (buttons != null && buttonIndex < buttons.Length && buttons[buttonIndex] != null)
            {
                buttons[buttonIndex].onClick.RemoveAllListeners();
                buttons[buttonIndex].onClick.AddListener(callback);
            }
        }

        public void Show(Ingredient ing)
        {
            SetIngredient(ing);
            SetFormulaClassLabel(ing);
            SetDisplayColoursFromIngredientClass(ing);
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        private void SetFormulaClassLabel(Ingredient ing)
        {
            // A null or non-complex ingredient leaves the label untouched. The classification
            // indexes the six labels by its int value, so 3 gives "Rare Formula!".
            ComplexIngredient ci = ing as ComplexIngredient;
            if(ci == null) { return; }
            string[] stringArr = { "Junk Formula", "Common Formula", "Uncommon Formula", "Rare Formula!", "Legendary Formula!!","Exotic Formula!!!" };


            if(formulaClassLabel)
            {
                formulaClassLabel.text = stringArr[(int)ci.Classification];
            }
        }
    }
}

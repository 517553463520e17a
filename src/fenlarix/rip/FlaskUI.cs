/*
 * Flask slot display whose buttons appear only while it holds an ingredient, and whose empty label
 * appears only while it holds none. An empty flask is titled "Flask" in place of the base "empty".
 * Clear resets the ingredient, title, colours and icon together.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace fenlarix.rip
{
    public class FlaskUI : IngredientInteractionContainerUI
    {
        public FlaskUI()
        {

        }

        public Button[] buttons;
        public Text emptyLabel;

        /// <summary>
        /// Listeners added from code are removed before adding, so a button keeps only its latest
        /// callback. A missing button or a too-large index is ignored.
        /// </summary>
        public void AssignButtonCallback(int buttonIndex, UnityAction callback)
        {
            if (buttons != null && buttonIndex < buttons.Length && buttons[buttonIndex] != null)
            {
                buttons[buttonIndex].onClick.RemoveAllListeners();
                buttons[buttonIndex].onClick.AddListener(callback);
            }
        }

        public override void SetIngredient(Ingredient inIngredient)
        {
            base.SetIngredient(inIngredient);

            foreach (Button button in buttons)
            {
                if (button != null)
                {
                    button.gameObject.SetActive(ingredient != null);
                }
            }

            if (emptyLabel != null)
            {
                emptyLabel.gameObject.SetActive(ingredient == null);
            }

            // This runs after the base call, so "Flask" overwrites the "empty" title the base sets
            // for null.
            if (inIngredient == null)
            {
                SetTitle("Flask");
            }

            SetDisplayColoursFromIngredientClass(inIngredient);
        }

        public void Clear()
        {
            SetIngredient(null);
            // SetIngredient never touches the icon, so Clear resets it separately.
            SetIcon(null);
        }
    }
}

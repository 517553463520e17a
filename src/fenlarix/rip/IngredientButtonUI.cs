/*
 * Ingredient button whose potency fields sit at y -10. Its single child button keeps only the
 * latest callback assigned from code, because earlier listeners are removed first.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace fenlarix.rip
{
    public class IngredientButtonUI : IngredientInteractionContainerUI
    {
        private IngredientButtonUI()
        {
            potencyFieldYPos = -10.0f;
        }

        public void AssignButtonCallback(UnityAction callback)
        {
            Button buttonToChange = GetComponentInChildren<Button>();

            if (buttonToChange)
            {
                buttonToChange.onClick.RemoveAllListeners();
                buttonToChange.onClick.AddListener(callback);
            }
        }
    }
}

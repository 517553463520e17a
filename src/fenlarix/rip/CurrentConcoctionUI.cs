/*
 * Display for the concoction being made, with one button whose click callbacks and sell price
 * label are set from outside.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace fenlarix.rip
{
    public class CurrentConcoctionUI : IngredientInteractionContainerUI
    {
        public CurrentConcoctionUI()
        {
        }

        // Use this for initialization
        void Start ()
        {
            // Until Start runs, potencyFieldYPos keeps its default of 0. Potency fields laid out
            // by an earlier SetIngredient call sit at that height.
            potencyFieldYPos = -30.0f;
        }
	
        // Update is called once per frame
        void Update ()
        {
		
        }

        /// <summary>
        /// Each call adds a listener and leaves earlier ones in place, so every callback assigned
        /// so far runs on a click.
        /// </summary>
        public void AssignButtonCallback(UnityEngine.Events.UnityAction callback)
        {
            Button buttonToChange = GetComponentInChildren<Button>();

            if (buttonToChange)
            {
                buttonToChange.onClick.AddListener(callback);
            }
        }


        public void UpdateSellPrice(string sellText)
        {
            Button sellButton = GetComponentInChildren<Button>();
            if (sellButton)
            {
                Text buttonLabel = sellButton.GetComponentInChildren<Text>();
                if (buttonLabel)
                {
                    // The price goes on its own line, so "25" shows as "Sell for" above "25".
                    buttonLabel.text = "Sell for\n" + sellText;
                }
            }
        }
    }
}

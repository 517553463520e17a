using UnityEngine;
using UnityEngine.UI;

namespace fenlarix.rip
{
    /// <summary>
    /// Panel for the target potion, adding a sell price field.
    /// </summary>
    public class TargetConcoctionUI : IngredientInteractionContainerUI
    {
        public Text sellPrice;
        // Use this for initialization
        void Start()
        {
            // Set in Start, after Awake, so it overrides any earlier value.
            potencyFieldYPos = -30;
        }

        // Update is called once per frame
        void Update()
        {

        }

        public void SetSellPrice(string price)
        {
            if (sellPrice)
            {
                sellPrice.text = price;
            }
        }

    }
}

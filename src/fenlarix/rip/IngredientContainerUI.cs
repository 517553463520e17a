/*
 * Base component for ingredient displays. It can reparent itself under a canvas, swap its icon
 * texture, and recolour a background image and a group of texts from an ingredient's
 * classification. The two colour tables are indexed by the classification of a ComplexIngredient.
 * Any other ingredient, or null, uses the first entry of each table.
 */
using UnityEngine;
using UnityEngine.UI;

namespace fenlarix.rip
{
    public class IngredientContainerUI :  MonoBehaviour
    {
        public Image backgroundToRecolour;
        public RawImage icon;
        public RectTransform textsToRecolour;
        /// <summary>
        /// Every background colour uses this alpha, while text colours are always fully opaque.
        /// </summary>
        public float backgroundAlpha = 0.7f;

        public void AttachToCanvas(Canvas canvas)
        {
            if (canvas)
            {
                transform.SetParent(canvas.transform);
            }
        }

        public void SetIcon(Texture newIcon)
        {
            if (icon != null)
            {
                icon.texture = newIcon;
            }
        }

        /// <summary>
        /// Classification, cast to int, is expected to fall in 0 to 5, matching the six entries of
        /// each table. Text is black for entries 0 and 1 and white for 2 to 5. For example,
        /// classification 3 gives white text on the fourth background colour at backgroundAlpha.
        /// </summary>
        public void SetDisplayColoursFromIngredientClass(Ingredient ingredient)
        {
            // use these from the picker on the Unity Colour class.
            Color[] backgroundColours = { new Color(204F/255F, 204F/255F, 204F/255F, backgroundAlpha),
                                             new Color(255F/255F, 255F/255F, 255F/255F, backgroundAlpha),
                                             new Color(037F/255F, 182F/255F, 074F/255F, backgroundAlpha),
                                             new Color(070F/255F, 124F/255F, 231F/255F, backgroundAlpha),
                                             new Color(202F/255F, 070F/255F, 231F/255F, backgroundAlpha),
                                             new Color(231F/255F, 193F/255F, 070F/255F, backgroundAlpha)
            };

            Color[] textColours = { new Color(0F / 255F, 0F / 255F, 0F / 255F, 1F),
                                    new Color(0F / 255F, 0F / 255F, 0F / 255F, 1F),
                                    new Color(255F/255F, 255F/255F, 255F/255F, 1F),
                                    new Color(255F/255F, 255F/255F, 255F/255F, 1F),
                                    new Color(255F/255F, 255F/255F, 255F/255F, 1F),
                                    new Color(255F/255F, 255F/255F, 255F/255F, 1F)
            };

            Color backgroundColour = backgroundColours[0];
            Color textColour = textColours[0];

            ComplexIngredient ci = ingredient as ComplexIngredient;
            if (ci != null)
            {
                backgroundColour = backgroundColours[(int)ci.Classification];
                textColour = textColours[(int)ci.Classification];
            }
            
            SetBackgroundColour(backgroundColour);
            SetTextColour(textColour);
        }

        private void SetBackgroundColour(Color colour)
        {
            if (backgroundToRecolour)
            {
                backgroundToRecolour.color = colour;
            }
        }

        private void SetTextColour(Color colour)
        {
            if(textsToRecolour == null) { return;}

            // The texts are looked up on every call, so texts added under the group later get
            // recoloured on the next call. Inactive texts are skipped by the default
            // GetComponentsInChildren.
            Text[] textsToColour = textsToRecolour.GetComponentsInChildren<Text>();

            foreach(Text t in textsToColour)
            {
                t.color = colour;
            }
        }
    }
}

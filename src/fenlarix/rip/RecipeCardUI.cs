/*
 * Fills a recipe card's title and step text; Set needs both Text fields assigned and leaves the
 * icon unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

namespace fenlarix.rip
{
    public class RecipeCardUI : MonoBehaviour
    {
        public Text title;
        public Image icon;
        public Text steps;

        public void Set(string inTitle, string inSteps)
        {
            title.text = inTitle;
            steps.text = inSteps;
        }

    }
}

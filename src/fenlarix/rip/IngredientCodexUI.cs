/*
 * Shows one codex entry for an ingredient known to the store. The entry lists its name, the
 * ingredients it is used for, the pairs that make it, its type and potency descriptions, and
 * counts of known and viable ingredients. A store must be supplied through Store first, because
 * every refresh reads from it. Prev and Next ask the store for the neighbouring UID in its known
 * list, remember that UID and redraw through RestoreDisplayedInfo.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace fenlarix.rip
{
    public class IngredientCodexUI : IngredientInteractionContainerUI
    {
        public RectTransform infoBoard;
        public Text formulaeTally;
        public Text formulaeTotal;

        public RectTransform usedForUI;
        public RectTransform madeByUI;

        public Text usedForList;
        public Text madeByList;

        public Text descriptionText;


        private IngredientStore store;
        /// <summary>
        /// This stays -1 until a Prev or Next call succeeds, so a restore before then asks the
        /// store for UID -1.
        /// </summary>
        private int currentIngredientUID = -1;

        public IngredientCodexUI()
        {

        }

        public IngredientStore Store
        { set { store = value; } }

        public void RefreshInfo(ComplexIngredient ingredient)
        {
            // Without a store nothing is updated, not even the counters.
            if(store == null)
            {
                return;
            }

            // current title
            if (ingredient == null)
            {
                title.text = "- - -";
                usedForList.text = string.Empty;
                madeByList.text = string.Empty;
                descriptionText.text = string.Empty;
                SetDisplayColoursFromIngredientClass(null);
            }
            else
            {
                title.text = ingredient.Name;

                // Fill 'used for' List.
                string usedForContent = string.Empty;
                // This local list hides the Text field of the same name, which is why the result
                // is written through this.usedForList.
                List<int> usedForList = store.GetIngredientInfo(ingredient.UID);

                foreach(int id in usedForList)
                {
                    Ingredient tempIngredient = store.GetIngredient(id);
                    if (tempIngredient != null)
                    {
                        // A newline goes only between names, so two results give "A\nB" with no
                        // trailing break. Ids the store cannot resolve are skipped.
                        if (!string.IsNullOrEmpty(usedForContent))
                        {
                            usedForContent += "\n";
                        }
                        usedForContent += tempIngredient.Name;
                    }
                }

                this.usedForList.text = usedForContent;


                // Fill 'made with' list.
                string madeWithContent = string.Empty;
                List<CompoundPair> mixerList = store.GetCompoundMixersList(ingredient.UID);

                foreach (CompoundPair pair in mixerList)
                {
                    Ingredient tempA = store.GetIngredient(pair.mixerA_id);
                    Ingredient tempB = store.GetIngredient(pair.mixerB_id);

                    // A pair is listed only when both mixers resolve, written as "A + B" on its
                    // own line.
                    if (tempA != null && tempB != null)
                    {
                        if (!string.IsNullOrEmpty(madeWithContent))
                        {
                            madeWithContent += "\n";
                        }
                        madeWithContent += tempA.Name + " + " + tempB.Name;
                    }
                }

                madeByList.text = madeWithContent;


                string compDesc = string.Empty;
                compDesc += store.GetCompoundTypeDescription(ingredient);
                // The type text comes first, then a blank line, then the potency text.
                compDesc += "\n\n" + store.GetCompoundPotencyDescription(ingredient);

                descriptionText.text = compDesc;

                SetDisplayColoursFromIngredientClass(ingredient);
            }


            // Both counters are refreshed in both branches, including the empty one.
            if (formulaeTally)
            {
                formulaeTally.text = store.NumKnownIngredients.ToString();
            }

            if (formulaeTotal)
            {
                formulaeTotal.text = store.NumViableIngredients.ToString();
            }
        }

        public void RestoreDisplayedInfo()
        {
            RefreshInfo(store.GetIngredient(currentIngredientUID));
            // This also clears the icon, which RefreshInfo never sets.
            SetIcon(null);
        }

        public void PrevIngredient()
        {
            IterateOnCurrentIngredientUID(true);
        }

        public void NextIngredient()
        {
            IterateOnCurrentIngredientUID(false);
        }

        private void IterateOnCurrentIngredientUID(bool backwards)
        {
            if (store != null)
            {
                // Instruct the store that we want to go to the next Ingredient in the known list.
                int newUID = store.GetNextUIDInKnownList(currentIngredientUID, backwards);

                // the store will return -1 if it currently only knows about one Ingredient
                if (newUID > 0)
                {
                    // Only a positive UID moves the view. Any other value leaves the current entry
                    // as it is, and nothing is redrawn.
                    currentIngredientUID = newUID;
                    RestoreDisplayedInfo();
                }
            }
        }
    }
}

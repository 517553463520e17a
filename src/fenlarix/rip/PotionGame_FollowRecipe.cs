/*
 * Runs a follow-the-recipe potion game. Start builds an ingredient store, marks the common
 * ingredients as known, and places ingredient buttons, flasks, a crucible, a codex panel and a
 * recipe card on the canvas. CreateRecipe picks a random target compound, and PullMixers expands
 * it recursively into an ordered list of mixing steps for the recipe card. Buttons and flasks feed
 * the crucible through AddIngredientToConcoction, which asks the store for each mix result; when a
 * compound is discovered, the card is redrawn so censored step names can appear. The crucible can
 * pour into an empty flask or be sold, which clears it and draws a new target.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;



namespace fenlarix.rip
{
/// <summary>
/// Every widget is parented to the canvas field, and every hover enter or leave is routed through
/// IdentifyIngredient to the codex panel.
/// </summary>
public class PotionGame_FollowRecipe : MonoBehaviour
    {

        public Canvas canvas;
        public IngredientButtonUI ingredientButtonTemplate;

        public IngredientCodexUI ingredientCodexUITemplate;
        public RecipeCardUI RecipeCardUITemplate;
        public FlaskUI FlaskUITemplate;
        /// <summary>
        /// The crucible is built from a FlaskUI prefab, so it shares the flask calls for
        /// ingredients, icons, tooltips and numbered button callbacks.
        /// </summary>
        public FlaskUI CruicbleUITemplate;
        public PotionTooltipUI tooltipTemplate;
        public FormulaDiscoveredUI discoveryTempate;

        private IngredientCodexUI codexUI;
        private FlaskUI crucible;
        private RecipeCardUI RecipeCardUI;
        private PotionTooltipUI tooltipUI;
        private FormulaDiscoveredUI discoveryUI;

        private List<IngredientButtonUI> ingredientButtons = new List<IngredientButtonUI>();
        private List<FlaskUI> flasks = new List<FlaskUI>();
        /// <summary>
        /// Static, so it is shared by every instance; Start creates this many flasks and passes the
        /// same count to CalculatePosition as the number of slots.
        /// </summary>
        private static int numFlasks = 3;

        public List<Texture> icons = new List<Texture>();

        private Dictionary<int, Texture> iconDict = new Dictionary<int, Texture>(); // UID_Texture Dictionary

        private IngredientStore store;
        private List<Recipe> recipes = new List<Recipe>();
        private ComplexIngredient targetCompound = null;
        /// <summary>
        /// Ordered mixing steps for targetCompound, filled by PullMixers so that each step's inputs
        /// are base ingredients or results of earlier steps.
        /// </summary>
        private List<CompoundPair> targetCompoundSteps = new List<CompoundPair>();



        // Use this for initialization
        void Start()
        {
            // Create a temp tooltip with which to determine a buttons size
            if (tooltipTemplate)
            {
                // Created before the flasks, crucible and buttons because each of them is handed
                // this same tooltip instance; with no template assigned they all receive null.
                tooltipUI = Instantiate(tooltipTemplate);
            }

            if (discoveryTempate)
            {
                discoveryUI = Instantiate(discoveryTempate);
            }

            store = new IngredientStore();
            store.MakeIngredients();

            // Reads UIDs from the store, so it must follow MakeIngredients, and it must run before
            // BuildButtons, which looks up icons in the dictionary.
            BuildIconDictionary();

            // Common ingredients from potency 0 up to the configured maximum start out known,
            // which keeps their names uncensored in FillInBlanks recipe steps; BuildButtons
            // fetches the same set.
            ComplexIngredient[] ingredients = store.GetCompoundsOfClass(IngredientClass.Common, 0, Singleton<TEST_PotionGameSettingsSingleton>.Instance.maxPotencyClass);

            for (int i = 0; i < ingredients.Length; i++)
            {
                store.AddIngredientToKnownList(ingredients[i].UID);
            }

            // Ingredient Codex
            if (ingredientCodexUITemplate != null)
            {
                codexUI = Instantiate(ingredientCodexUITemplate);
                codexUI.Store = this.store;

                codexUI.transform.parent = this.canvas.transform;

                RectTransform rt = codexUI.GetComponent<RectTransform>();
                if (rt != null)
                {
                    rt.anchoredPosition = new Vector2(-600.0f, -80.0f);
                }
            }

            // Recipe Card
            if (RecipeCardUITemplate != null)
            {
                this.RecipeCardUI = Instantiate(RecipeCardUITemplate);

                RecipeCardUI.transform.parent = this.canvas.transform;

                RectTransform rt = RecipeCardUI.GetComponent<RectTransform>();
                if (rt != null)
                {
                    rt.anchoredPosition = new Vector2(600.0f, 95.0f);
                }
            }

            // Build the buttons
            this.BuildButtons();

            // Make several flasks
            for (int i = 0; i < PotionGame_FollowRecipe.numFlasks; i++)
            {
                FlaskUI thisFlask = Instantiate(FlaskUITemplate);
                thisFlask.transform.parent = this.canvas.transform;

                thisFlask.SetTooltipUI(tooltipUI);

                // thisFlask is declared inside the loop, so each closure reads its own flask's
                // current compound at click time rather than the last flask created.
                thisFlask.AssignButtonCallback(0, () => { this.AddIngredientToConcoction(thisFlask.ComplexIngredient); });
                thisFlask.AssignFloatOverCallback(() => { IdentifyIngredient(thisFlask.ComplexIngredient); });
                thisFlask.AssignFloatOverLeaveCallback(() => { IdentifyIngredient(null); });
                thisFlask.CalculatePosition(PotionGame_FollowRecipe.numFlasks, i, new Vector2(-300.0f, -50.0f), Alignment.Left);

                flasks.Add(thisFlask);
            }

            // Instantiate the crucible
            crucible = Instantiate(CruicbleUITemplate);
            // The crucible is built after BuildButtons, so during Start the crucible check in
            // AddIngredientButton sees null and skips EmitOn; it is switched on here instead.
            crucible.transform.parent = this.canvas.transform;
            crucible.SetTooltipUI(tooltipUI);
            crucible.EmitOn();
            crucible.AssignFloatOverCallback(() => {
                IdentifyIngredient(crucible.ComplexIngredient);
            });
            crucible.AssignFloatOverLeaveCallback(() => {
                IdentifyIngredient(null);
            });
            // Button 0 moves the crucible's compound into an empty flask; button 2 sells it and
            // starts a new recipe.
            crucible.AssignButtonCallback(0, () => { this.AddIngredientToFlask(crucible.ComplexIngredient); });
            crucible.AssignButtonCallback(2, () => { this.SellCurrentConcoction(crucible.Ingredient); });
            crucible.CalculatePosition(1, 0, new Vector2(0.0f, -250.0f), Alignment.Centre);

            // Runs last because UpdateRecipeCard writes to RecipeCardUI and reads the store's
            // known list, both of which are set up above.
            this.CreateRecipe();
        }

        // Update is called once per frame
        void Update()
        {
        }

        void CreateRecipe()
        {
            ComplexIngredient randomCompound = null;
            int trial = 0;
            // Redraws until the pick differs by reference from the current target, giving up after
            // 100 tries so a pool of one compound cannot loop forever; on the first call the
            // target is null, so any non-null draw is accepted.
            do
            {
                randomCompound = this.GetRandomCompound();
                trial++;
            }
            while (randomCompound == this.targetCompound && trial < 100);

            this.targetCompound = randomCompound;

            int sanityCounter = 0;
            this.targetCompoundSteps = new List<CompoundPair>();
            List<ComplexIngredient> stepHistory = new List<ComplexIngredient>();
            // The path starts with the target itself, so no step anywhere below can require the
            // target as an ingredient.
            stepHistory.Add(this.targetCompound);

            // sanityCounter is shared by reference across the whole recursion, so the logged value
            // is the total number of PullMixers calls.
            if (!this.PullMixers(this.targetCompound, stepHistory, ref this.targetCompoundSteps, ref sanityCounter))
            {
                Debug.LogError("Failed to find the steps required to make '" + this.targetCompound.Index.ToString() + "'!!!!! (NOTE: sanityCounter = " + sanityCounter + ")");
            }

            UpdateRecipeCard();
        }

        void UpdateRecipeCard()
        {
            string desc = string.Empty;

            if (Singleton<TEST_PotionGameSettingsSingleton>.Instance.recipeDesc == TargetRecipeDescriptionSettings.On)
            {
                desc += this.BuildCompoundAnalysis(this.targetCompound);
            }

            if (Singleton<TEST_PotionGameSettingsSingleton>.Instance.recipeSteps != TargetRecipeStepsSettings.Off)
            {
                desc += "Steps:\n\n";

                // FillInBlanks hides the names of compounds the player has not made yet; any other
                // non-Off setting shows every name.
                bool censorUnknownCompounds = Singleton<TEST_PotionGameSettingsSingleton>.Instance.recipeSteps == TargetRecipeStepsSettings.FillInBlanks;
                desc += this.BuildRecipeStepsString(this.targetCompoundSteps, censorUnknownCompounds);
            }

            // The description is empty when both settings are off, leaving a card with only the
            // target's name.
            this.RecipeCardUI.Set(this.targetCompound.Name, desc);
        }

        string BuildRecipeStepsString(List<CompoundPair> steps, bool censorUnknownCompounds)
        {
            string recipeString = string.Empty;

            // Steps are numbered from 0; for example, steps [(a,b),(X,Y)] render as "0. a + b",
            // "1. X + Y", followed by a trailing blank line.
            for (int i = 0; i < steps.Count; i++)
            {
                recipeString = recipeString + i.ToString() + ". ";

                // Each side is censored on its own, so a half-known step renders as "Known +
                // ?????".
                if (censorUnknownCompounds && !store.IsKnownCompound(steps[i].mixerA_id))
                {
                    recipeString = recipeString + "?????";
                }
                else
                {
                    recipeString = recipeString + store.GetIngredient(steps[i].mixerA_id).Name;
                }

                recipeString = recipeString + " + ";

                if (censorUnknownCompounds && !store.IsKnownCompound(steps[i].mixerB_id))
                {
                    recipeString = recipeString + "?????";
                }
                else
                {
                    recipeString = recipeString + store.GetIngredient(steps[i].mixerB_id).Name;
                }

                recipeString = recipeString + "\n";
            }

            recipeString = recipeString + "\n";

            return recipeString;
        }

        string BuildCompoundAnalysis(ComplexIngredient compound)
        {
            string recipeString = string.Empty;

            // Four store descriptions joined by blank lines, ending with a blank line so the Steps
            // section follows with a gap.
            recipeString += this.store.GetCompoundTypeDescription(compound);
            recipeString = recipeString + "\n\n" + this.store.GetCompoundClassificationDescription(compound);
            recipeString = recipeString + "\n\n" + this.store.GetCompoundPotencyDescription(compound);
            recipeString = recipeString + "\n\n" + this.store.GetCompoundTraceIngredientDescription(compound);

            recipeString += "\n\n";
            return recipeString;
        }

        ComplexIngredient GetRandomCompound()
        {
            int sanityCounter = 100;

            int numAvailableCompounds = 0;
            List<ComplexIngredient> normalSizedCompounds = null;

            do
            {
                sanityCounter--;
                // Random.Range with int arguments excludes the upper bound, so the class is drawn
                // from enum values 2 through 5.
                IngredientClass randClass = (IngredientClass)UnityEngine.Random.Range(2, 6);
                normalSizedCompounds = this.store.GetCompoundsOfClass(randClass, 1, Singleton<TEST_PotionGameSettingsSingleton>.Instance.maxPotencyClass).ToList();
                numAvailableCompounds = normalSizedCompounds.Count;
            }
            while (sanityCounter > 0 && numAvailableCompounds == 0);

            ComplexIngredient pickedCompound = normalSizedCompounds[UnityEngine.Random.Range(0, numAvailableCompounds)];
            return pickedCompound;
        }

        /// <summary>
        /// Recursive function that pulls mixers 
        /// </summary>
        bool PullMixers(ComplexIngredient target, List<ComplexIngredient> stepChart, ref List<CompoundPair> stepChain, ref int sanityCounter)
        {
            // Because the counter is passed by reference, this caps the total number of calls in
            // one search at 10000, not the depth; once it passes the cap, every later call fails
            // at once, so the whole search ends in failure.
            sanityCounter++;
            if (sanityCounter > 10000)
            {
                return false;
            }

            ComplexIngredient mixerInA = null;
            ComplexIngredient mixerInB = null;

            List<CompoundPair> stepsToCompoundA = null;
            List<CompoundPair> stepsToCompoundB = null;

            // Both flags start true so an ingredient with no mixer pairs counts as a base
            // ingredient: it succeeds and adds no steps.
            bool childrenCreationSuccess_a = true;
            bool childrenCreationSuccess_b = true;

            // Pick from recipes
            // If there are possible mixers, pick the root mixer, and build its step chain
            List<CompoundPair> targetMixers = target.MixerPairs;
            if (targetMixers != null && targetMixers.Count > 0)
            {
                // Once mixer pairs exist, success needs one viable pair whose two inputs both
                // resolve; if every pair is rejected or fails, this target fails.
                childrenCreationSuccess_a = false;
                childrenCreationSuccess_b = false;

                // Pairs are tried in list order and the first pair whose two sides both succeed
                // wins; a failed pair's partial step lists are dropped because fresh lists are
                // made for the next viable pair.
                for (int i = 0; i < targetMixers.Count; i++)
                {
                    if (this.IsViableMixerPair(targetMixers[i], stepChart))
                    {
                        mixerInA = store.GetIngredient(targetMixers[i].mixerA_id);
                        mixerInB = store.GetIngredient(targetMixers[i].mixerB_id);


                        stepsToCompoundA = new List<CompoundPair>();
                        stepsToCompoundB = new List<CompoundPair>();

                        if (mixerInA != null && mixerInB != null)
                        {
                            // Each child gets its own copy of the path plus itself, so sibling
                            // branches don't see each other's nodes and only ancestors are
                            // excluded, which blocks cycles such as X needing Y needing X.
                            List<ComplexIngredient> newStepChart_a = new List<ComplexIngredient>();
                            newStepChart_a.AddRange(stepChart);
                            newStepChart_a.Add(mixerInA);
                            childrenCreationSuccess_a = this.PullMixers(mixerInA, newStepChart_a, ref stepsToCompoundA, ref sanityCounter);

                            List<ComplexIngredient> newStepChart_b = new List<ComplexIngredient>();
                            newStepChart_b.AddRange(stepChart);
                            newStepChart_b.Add(mixerInB);
                            childrenCreationSuccess_b = this.PullMixers(mixerInB, newStepChart_b, ref stepsToCompoundB, ref sanityCounter);

                            if (childrenCreationSuccess_a && childrenCreationSuccess_b)
                            {
                                break;
                            }
                        }
                    }
                }
            }

            bool allMixersExist = (childrenCreationSuccess_a && childrenCreationSuccess_b);

            if (allMixersExist)
            {
                // Appends A's sub-steps, then B's, then the step combining them, so each step's
                // inputs are made before it; for T = X + Y with X = a + b and Y a base ingredient,
                // the chain is [a+b, X+Y].
                if (stepsToCompoundA != null)
                {
                    stepChain.AddRange(stepsToCompoundA);
                }

                if (stepsToCompoundB != null)
                {
                    stepChain.AddRange(stepsToCompoundB);
                }

                if (mixerInA != null && mixerInB != null)
                {
                    CompoundPair step = new CompoundPair(mixerInA.UID, mixerInB.UID, 0);
                    stepChain.Add(step);
                }
            }

            return allMixersExist;
        }

        bool IsViableMixerPair(CompoundPair pair, List<ComplexIngredient> usedList)
        {
            ComplexIngredient mixerA = store.GetIngredient(pair.mixerA_id);
            ComplexIngredient mixerB = store.GetIngredient(pair.mixerB_id);

            // A pair is rejected if either mixer is already on the current path, checked with
            // List.Contains against the instances the store returns.
            if (usedList.Contains(mixerA) || usedList.Contains(mixerB))
            {
                return false;
            }

            return true;
        }

        void BuildIconDictionary()
        {
            // Each enum value doubles as an index into the icons list; values with a negative UID
            // from the store or an index past the end of the list get no entry.
            IngredientIndex[] indices = (IngredientIndex[])System.Enum.GetValues(typeof(IngredientIndex));
            for (int i = 0; i < indices.Length; ++i)
            {
                int texIndex = (int)indices[i];
                int iUID = store.GetIngredientUIDfromIndex(indices[i]);

                if (iUID >= 0 && texIndex < icons.Count)
                {
                    iconDict[iUID] = icons[texIndex];
                }
            }
        }

        void BuildButtons()
        {
            // This is the same query as the known-list setup in Start, so every button holds an
            // ingredient that is already known.
            ComplexIngredient[] ingredients = store.GetCompoundsOfClass(IngredientClass.Common, 0, Singleton<TEST_PotionGameSettingsSingleton>.Instance.maxPotencyClass);

            for (int i = 0; i < ingredients.Length; i++)
            {
                AddIngredientButton(ingredients[i], ingredients.Length, i);
            }
        }

        void AddIngredientButton(ComplexIngredient ing, int numButtons, int buttonIndex)
        {
            IngredientButtonUI ingredientButton;

            ingredientButton = Instantiate(ingredientButtonTemplate);
            ingredientButton.AttachToCanvas(canvas);
            ingredientButton.CalculatePosition(numButtons, buttonIndex, new Vector2(0.0f, 75.0f), Alignment.Centre);
            ingredientButton.SetIngredient(ing);
            if (crucible != null)
            {
                crucible.EmitOn();
            }

            // The lambda captures the parameter ing, so each button adds its own ingredient.
            ingredientButton.AssignButtonCallback(() => { AddIngredientToConcoction(ing); }); // for some reason i need to do this
            ingredientButton.AssignFloatOverCallback(() => { IdentifyIngredient(ing); });
            ingredientButton.AssignFloatOverLeaveCallback(() => { IdentifyIngredient(null); });
            ingredientButton.SetTooltipUI(tooltipUI);

            // Buttons without an icon entry keep whatever icon the template has.
            if (iconDict.ContainsKey(ing.UID))
            {
                ingredientButton.SetIcon(iconDict[ing.UID]);
            }

            ingredientButtons.Add(ingredientButton);
        }

        /// <summary>
        /// Button pressed method to add an ingredient to the concoction.  This will
        /// 1) Update that ingredient(s) codex
        /// 2) Update the current concoction with the new ingredient
        /// </summary>
        public void AddIngredientToConcoction(ComplexIngredient ingredient)
        {
            if (ingredient == null)
            {
                return;
            }

            // Get the correct compound from the concoction store.
            ComplexIngredient currentCompound = crucible.ComplexIngredient;

            // An empty crucible takes the ingredient as it is, with no store lookup, codex update
            // or discovery check.
            if (currentCompound == null)
            {
                currentCompound = ingredient;
            }
            else
            {
                // Looks up, by their UIDs, what the current crucible content mixed with the new
                // ingredient produces.
                ComplexIngredient mixResult = store.GetMixResult(currentCompound.UID, ingredient.UID);

                // Only a non-null, viable result updates the codex entries of both inputs and of
                // the result, and only then can it count as a discovery.
                if (mixResult != null && mixResult.IsViableIngredient)
                {
                    store.UpdateIngredientCodex(currentCompound, mixResult);
                    store.UpdateIngredientCodex(ingredient, mixResult);

                    // Update the result of the mix
                    store.UpdateCompoundCodex(mixResult, currentCompound, ingredient);

                    // Add it to the known list of the player, and check if its a new formula discovery
                    if (store.AddIngredientToKnownList(mixResult.UID))
                    {
                        // AddIngredientToKnownList returns true for a first-time entry; redrawing
                        // the card then uncovers this compound wherever FillInBlanks had censored
                        // it.
                        this.discoveryUI.SetIcon(GetIcon(mixResult));
                        discoveryUI.Show(mixResult);

                        this.UpdateRecipeCard();
                    }
                }

                // The crucible takes the mix result even when it is not viable, and when the store
                // returns no result the crucible is set to null.
                currentCompound = mixResult;
            }

            crucible.SetIngredient(currentCompound);
            crucible.SetIcon(GetIcon(currentCompound));
        }

        public void AddIngredientToFlask(ComplexIngredient ingredient)
        {
            if (ingredient == null)
            {
                return;
            }

            // Choose a flask from the store
            FlaskUI flaskChoice = null;
            foreach (FlaskUI flask in this.flasks)
            {
                // The loop does not stop at the first match, so the last empty flask in list order
                // is chosen.
                if (flask != null && flask.Ingredient == null)
                {
                    flaskChoice = flask;
                }
            }

            // Return if we could not find an empty flask
            if (flaskChoice == null)
            {
                // With every flask full, nothing changes and the crucible keeps its contents.
                return;
            }
            
            // Else, add the ingredient to the flask and clear the crucible
            flaskChoice.SetIngredient(ingredient);
            flaskChoice.SetIcon(GetIcon(ingredient));

            // The crucible is cleared only after a successful transfer, so the compound is never
            // lost.
            crucible.Clear();
        }

        public void IdentifyIngredient(ComplexIngredient ing)
        {
            if (this.codexUI)
            {
                // Hovering shows the ingredient's info and icon; leaving passes null, which
                // restores the previously displayed info.
                if (ing != null)
                {
                    codexUI.RefreshInfo(ing);
                    codexUI.SetIcon(GetIcon(ing));
                }
                else
                {
                    codexUI.RestoreDisplayedInfo();
                }
            }
        }

        Texture GetIcon(ComplexIngredient ing)
        {
            // Returns null for a null ingredient or a UID with no icon, so callers can pass any
            // compound straight to SetIcon.
            if (ing != null && iconDict.ContainsKey(ing.UID))
            {
                return iconDict[ing.UID];
            }
            else
            {
                return null;
            }
        }

        public void SellCurrentConcoction(Ingredient concoction)
        {
            // Selling and skipping both empty the crucible and draw a new target compound.
            crucible.Clear();
            CreateRecipe();
        }

        public void SkipCurrentRecipe()
        {
            crucible.Clear();
            CreateRecipe();
        }

        public void ReturnToGameSelect()
        {
            // Loads the scene by name, so a scene with that name must be included in the build for
            // the load to succeed.
            SceneManager.LoadScene("PotionGameSelect");
        }
    }
}

using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace fenlarix.rip
{
    /// <summary>
    /// A customer template. A random reputation level is matched against the inclusive
    /// reputationMin..reputationMax range. Wealth is rolled between wealthMin and wealthMax, and
    /// influence multiplies the reputation change on a sale.
    /// </summary>
    public struct PotionGameCustomerData
    {
        public string name;
        public float reputationMin;
        public float reputationMax;
        public float influence;
        public float wealthMin;
        public float wealthMax;

        /// <param name="n">Name of the customer</param>
        /// <param name="rMn">Minimum reputation of the customer</param>
        /// <param name="rMx">Maximum reputation of the customer</param>
        /// <param name="i">Factor by which ones reputation is affected when adjusting</param>
        /// <param name="wMn">Minimum wealth of the customer</param>
        /// <param name="wMx">Maximum wealth of the customer</param>
        public PotionGameCustomerData(string n, float rMn, float rMx, float i, float wMn, float wMx)
        {
            name = n;
            reputationMin = rMn;
            reputationMax = rMx;
            influence = i;
            wealthMin = wMn;
            wealthMax = wMx;
        }
    }

    /// <summary>
    /// Match-the-target mode. Each round creates fresh ingredients, a target concoction and a
    /// customer. Selling scores by accuracy and then starts the next round.
    /// </summary>
    public class PotionGame_UIVersion : MonoBehaviour
    {
        public Canvas canvas;
        public IngredientButtonUI ingredientButtonTemplate;
        public TargetConcoctionUI targetConcoctionDisplayTemplate;
        public CurrentConcoctionUI currentConcoctionDisplayTemplate;
        public PotionGameDataUI dataTemplate;

        public GameObject gameOverScreen;

        static float StartTimer = 3.0f;
        static float customerMaxTime = 5.0f;

        float currentLevel = 1.0f;
        float customerInfluence = 1.0f;

        /// <summary>
        /// timer is the game clock that ends play at 0 or below. customerTimer is the time left
        /// with the current customer.
        /// </summary>
        float timer = StartTimer;
        float customerTimer = customerMaxTime;

        TargetConcoctionUI targetConcoctionDisplay;
        CurrentConcoctionUI currentSolutionDisplay;
        PotionGameDataUI dataDisplay;

        List<Ingredient> availableIngredients = new List<Ingredient>();
        List<IngredientButtonUI> ingredientButtons = new List<IngredientButtonUI>();

        Ingredient targetConcoction;
        int numStepsTakenToMakeTargetConcoction;
        Ingredient currentSolution;

        int currentScore = 0;
        int lastLevel = 0;

        int minPotionVal = 1;

        int DEBUG_numRecipesToGenerate = 1;

        float maxPotionValue;

        float currentReputation = 0.0f;
        float customerWealth = 0;

        bool playing = false;

        // Use this for initialization
        void Start()
        {
            Initialise();
        }

        void Initialise()
        {
            timer = StartTimer;
            customerTimer = customerMaxTime;
            currentLevel = 1.0f;
            currentScore = 0;
            // Starts at 0.1, the same value FindCustomer uses as the floor for a customer's
            // reputation.
            currentReputation = 0.1f;
            customerWealth = 0.0f;
            customerInfluence = 1.0f;

            gameOverScreen.SetActive(false);
            playing = true;

            CreateRound();
        }

        // Update is called once per frame
        void Update()
        {
            if (playing)
            {
                dataDisplay.SetTime(((int)timer).ToString());
                // Values are shown scaled by 100 and truncated, so a reputation of 0.257 displays
                // as 25.
                dataDisplay.SetReputation(((int)(currentReputation*100.0f)).ToString());
                dataDisplay.SetInfluence(((int)(customerInfluence*100.0f)).ToString());

                // customerTimer counts down first, and it is clamped at 0. Once it is spent, time
                // comes off timer instead. Whatever remains is banked into timer when the next
                // round starts.
                customerTimer -= Time.deltaTime;
                timer += Mathf.Min(0.0f, customerTimer);
                customerTimer = Mathf.Max(0.0f, customerTimer);
                if (timer <= 0.0f)
                {
                    GameOver();
                }
            }
        }

        void CreateRound()
        {
            EstablishGameParameters();

            CreateIngredientsToUse();

            InstantiateDisplay();

            CreateTargetConcoction();
            CreateBaseSolution();

            FindCustomer();

            targetConcoctionDisplay.SetSellPrice(ScoreToString((int)GetMaxPotionValue()));

            // For example, a timer of 3 with 2.5 left on the customer timer becomes 5.5, and the
            // customer timer then resets to 5.
            this.timer += customerTimer; // Give remaining customer time to the new customer.
            this.customerTimer = customerMaxTime;

            playing = true;
        }

        void EstablishGameParameters()
        {
        }

        /// <summary>
        /// Uses the current reputation to pick a random reputation level just below it, then
        /// picks a random customer whose reputation range covers that level.
        /// </summary>
        private void FindCustomer()
        {
            // The reputation ranges overlap, so a given level usually fits several customers, and
            // one of them is picked at random.
            PotionGameCustomerData[] possibleCustomers = new PotionGameCustomerData[28] {
                new PotionGameCustomerData("Little Maisie Smith",0,5,0.5f,0.25f,0.5f),
                new PotionGameCustomerData("Old Lady Guthrie",0,7,1.0f,1.0f,2.5f),

                new PotionGameCustomerData("Max Turner",0,10,0.1f,1.5f,1.5f),
                new PotionGameCustomerData("'Leaky' Brown",2,12,0.75f,0.25f,1.5f),
                new PotionGameCustomerData("Geoffrey Belcher",5,15,0.5f,0.75f,3.5f),

                new PotionGameCustomerData("Isla Candice",10,30,0.75f,2.0f,2.5f),
                new PotionGameCustomerData("Brenda Johnson",10,35,1.0f,3.0f,3.5f),
                new PotionGameCustomerData("Sam Shephard",13,35,0.9f,0.75f,1.5f),
                new PotionGameCustomerData("Eammon O'Reilly",15,40,1.5f,1.0f,1.75f),
                new PotionGameCustomerData("Tasha O'Reilly",20,50,1.0f,1.0f,1.5f),
                new PotionGameCustomerData("John Hobb",25,60,0.75f,2.0f,3.5f),

                new PotionGameCustomerData("Eustace MacGregor",30,60,1.0f,0.5f,1.5f),
                new PotionGameCustomerData("Evelyn Bushnell",35,75,1.25f,4.0f,6.5f),
                new PotionGameCustomerData("Christopher Cartwright",40,75,0.5f,1.0f,5.5f),
                new PotionGameCustomerData("Alice Eisner",45,80,0.75f,3.0f,6.5f),
                new PotionGameCustomerData("Poppy Tanner",50,80,0.25f,2.0f,3.5f),
                new PotionGameCustomerData("Peter Ian Staker",55,80,1.0f,3.0f,3.5f),
                new PotionGameCustomerData("Sgt Alexander Perkins",60,90,1.25f,4.0f,4.5f),
                new PotionGameCustomerData("Mark Skinner",65,90,1.2f,2.0f,7.5f),
                new PotionGameCustomerData("Robert Beckett",70,90,1.25f,4.0f,7.5f),
                new PotionGameCustomerData("General Cecil DeWitt",70,95,1.75f,6.0f,9.5f),
                new PotionGameCustomerData("Lady deWinter",75,95,1.5f,8.0f,9.5f),
                new PotionGameCustomerData("Mister Oliver Graves",75,100,1.25f,6.0f,7.5f),
                new PotionGameCustomerData("Sir Lionel Pendergast",80,100,1.5f,6.0f,8.5f),
                new PotionGameCustomerData("Lord Justice Montague",85,100,1.5f,10.0f,12.0f),
                new PotionGameCustomerData("Arthur, Duke of Connaught",90,100,2.5f,8.5f,10.0f),
                new PotionGameCustomerData("Prince Albert",95,100,3.25f,9.0f,12.5f),
                new PotionGameCustomerData("Queen Victoria",99,100,4.0f,10.0f,15.0f),
            };
            
            // Target score / rep (my reputation - clampUp(sqrt(reputation)))
            float minReputationOfCustomer = Mathf.Max(0.1f, currentReputation - (float)Mathf.Sqrt(currentReputation));

            // general player score / rep
            float reputationOfCustomer = UnityEngine.Random.Range(minReputationOfCustomer, currentReputation);
            // Capped at 100, the highest reputationMax in the table.
            reputationOfCustomer = Mathf.Min(100, reputationOfCustomer);

            List<PotionGameCustomerData> potentialCustomers = new List<PotionGameCustomerData>();

            foreach (PotionGameCustomerData customer in possibleCustomers)
            {
                if (reputationOfCustomer >= customer.reputationMin && reputationOfCustomer <= customer.reputationMax)
                {
                    potentialCustomers.Add(customer);
                }
            }

            // If no customer's range covers the level, the previous customer's influence and
            // wealth stay in effect.
            if (potentialCustomers.Count > 0)
            {
                int customerID = UnityEngine.Random.Range(0, potentialCustomers.Count);
                this.customerInfluence = potentialCustomers[customerID].influence;
                this.customerWealth = UnityEngine.Random.Range(potentialCustomers[customerID].wealthMin, potentialCustomers[customerID].wealthMax);
                dataDisplay.SetCustomer(potentialCustomers[customerID].name);
                dataDisplay.SetWealth(((int)customerWealth).ToString());
                dataDisplay.SetInfluence(this.customerInfluence.ToString());
            }
        }

        void CreateIngredientsToUse()
        {
            availableIngredients = new List<Ingredient>();

            // start off with 2 potent 8 and 2 potent -3, then introduce an 8 every 4 levels, a -3 every 2 after that.
            // as we level up, it gets just that bit more incremental

            int levelsToBumpNums = 4;
            int minNumPotent8 = 2;
            // Integer division gives one extra every 4 levels, capped at 3: level 1 gives 0, level
            // 4 gives 1, level 12 and above give 3.
            int extraPotent8 = ((int)currentLevel / levelsToBumpNums);
            extraPotent8 = Mathf.Min(3, extraPotent8);
            int numPotent8 = minNumPotent8 + extraPotent8;

            int minNumPotentNeg3 = 2;
            // Level / 2, minus two for each extra from above, capped at 3. For example, level 6
            // gives 3 - 2 = 1.
            int extraPotentNeg3 = ((int)currentLevel / (levelsToBumpNums / 2) - (extraPotent8 * 2));
            extraPotentNeg3 = Mathf.Min(3, extraPotentNeg3);
            int numPotentNeg3 = minNumPotentNeg3 + extraPotentNeg3;


            int minPotentVal = -2;
            int maxPotentVal = 4;

            // Added this as a soft-lock measure because we might not be able to find a distinct ingredient to use
            int sanityLock = 0; 

            // A new random ingredient is only accepted if it matches none already chosen.
            while (numPotent8 > 0)
            {
                sanityLock++;
                // After 20 duplicates in a row the method gives up, so the round may have fewer
                // ingredients than intended.
                if (sanityLock > 20)
                {
                    return;
                }

                Ingredient randIngredient = CreateIngredient(numPotentNeg3, minPotentVal, maxPotentVal);

                bool matchesExisting = false;

                foreach (Ingredient ing in availableIngredients)
                {
                    if (ing.IsAMatch(randIngredient))
                    {
                        matchesExisting = true;
                        break;
                    }
                }

                if (!matchesExisting)
                {
                    availableIngredients.Add(randIngredient);
                    numPotent8--;
                    // The limit counts consecutive failures only.
                    sanityLock = 0; // we've successfully found an ing.
                }
            }
        }

        Ingredient CreateIngredient(int numPotents, int minPotentVal, int maxPotentVal)
        {
            Ingredient newIngredient = Ingredient.GenerateRandomIngredient(numPotents, minPotentVal, maxPotentVal);

            return newIngredient;
        }

        void InstantiateDisplay()
        {

            // Buttons persist across rounds and are reassigned in order to the new ingredients.
            this.CreateIngredientsButtons();

            if (targetConcoctionDisplay == null)
            {
                targetConcoctionDisplay = Instantiate(targetConcoctionDisplayTemplate);
                targetConcoctionDisplay.AttachToCanvas(canvas);
                targetConcoctionDisplay.SetPosition(new Vector2(-100, -100));
            }

            if (currentSolutionDisplay == null)
            {
                currentSolutionDisplay = Instantiate(currentConcoctionDisplayTemplate);
                currentSolutionDisplay.AttachToCanvas(canvas);
                currentSolutionDisplay.SetPosition(new Vector2(100, -100));
                currentSolutionDisplay.AssignButtonCallback(() => { SellConcoction(); });
                currentSolutionDisplay.LabelButton("Sell Potion");
            }

            if (dataDisplay == null)
            {
                dataDisplay = Instantiate(dataTemplate);
                dataDisplay.transform.parent = this.canvas.transform;

                RectTransform rt = dataDisplay.GetComponent<RectTransform>();
                if (rt)
                {
                    rt.anchoredPosition = new Vector2(0.0f, 0.0f);
                }
            }

            if (gameOverScreen != null)
            {
                // Using the first button we find!
                Button restartButton = gameOverScreen.GetComponentInChildren<Button>();
                if (restartButton)
                {
                    restartButton.onClick.AddListener(() => { Initialise(); });
                }
            }

            targetConcoctionDisplay.gameObject.SetActive(true);
            currentSolutionDisplay.gameObject.SetActive(true);
    }

    void CreateIngredientsButtons()
        {
            // Create the correct number of buttons, OR set more

            string[] ingNames = new string[] {
                "Essence of Primrose", "Oil of Almond", "Oil of Apricot Kernel", "Lady's Mantle",
                "Lemon Verbina", "Oil of Marigold", "Essence of Lavender", "Rose Hip Extract",
                "Licorice Root", "Crushed Bayleaf", "Anise", "Valarian Root"
            };

            List<int> alreadyNamedStrings = new List<int>();

            for (int i = 0; i < availableIngredients.Count; i++)
            {
                IngredientButtonUI ingredientButton = null;

                if (i >= ingredientButtons.Count)
                {
                    ingredientButton = Instantiate(ingredientButtonTemplate);
                    ingredientButton.AttachToCanvas(canvas);

                    ingredientButtons.Add(ingredientButton);
                }
                else
                {
                    ingredientButton = ingredientButtons[i];
                }

                // A fresh local for each iteration, so each button's callback adds its own
                // ingredient.
                Ingredient ing = availableIngredients[i];

                ingredientButton.SetIngredient(ing);

                ingredientButton.CalculatePosition(availableIngredients.Count, i, new Vector2(0.0f, 75.0f), Alignment.Centre);
                ingredientButton.AssignButtonCallback(() =>
                {
                    AddIngredientToConcoction(ing);
                });

                int ingNameID = 0;
                bool alreadyExists = true;

                // Keep getting a random ingredient name until we get a unique one
                while (alreadyExists)
                {
                    ingNameID = UnityEngine.Random.Range(0, ingNames.Length);
                    alreadyExists = alreadyNamedStrings.Contains(ingNameID);
                }

                ContainerExtensionMethods.AddUnique(alreadyNamedStrings, ingNameID);

                ingredientButton.SetTitle(ingNames[ingNameID]);
                ingredientButton.gameObject.SetActive(true);
            }
        }

        void CreateTargetConcoction()
        {
            targetConcoction = new Ingredient();
            targetConcoction.ResetPotency();

            // Example: level 1 gives 0.33, so both bounds are 3 and Range(3, 3) returns 3. Level
            // 10 gives 3.33, so the bounds are 3 and 5, and the integer Range picks 3 or 4.
            float targetPotency = this.currentLevel / 3.0f;

            // lower bound
            int minSteps = Mathf.Max(3, (int)(targetPotency * 1.2f));

            // upper bound
            int maxSteps = Mathf.Max(3, (int)(targetPotency * 1.6f));

            numStepsTakenToMakeTargetConcoction = UnityEngine.Random.Range(minSteps, maxSteps);

            // Ingredients are drawn with replacement, so the same one can be added more than once.
            for (int i = 0; i < numStepsTakenToMakeTargetConcoction; i++)
            {
                int rand = UnityEngine.Random.Range(0, availableIngredients.Count);
                targetConcoction.Add(availableIngredients[rand]);
            }

            targetConcoctionDisplay.SetIngredient(targetConcoction);
        }

        void CreateBaseSolution()
        {
            currentSolution = new Ingredient();
            currentSolution.ResetPotency();
            currentSolutionDisplay.SetIngredient(currentSolution);
        }

        public void AddIngredientToConcoction(Ingredient ingredient)
        {
            currentSolution.Add(ingredient);
        }

        void SellConcoction()
        {
            // The price uses this round's target and customer. The new round is only created at
            // the end of this method.
            currentScore += GetSellPrice();
            dataDisplay.SetScore(ScoreToString(currentScore));

            float potionAccuracy = GetPotionAccuracy();

            float minAccuracyForTimeUp = 0.5f;
            float minAccuracyForReputation = 0.5f;

            // Mathf.Max over a single element returns it unchanged, so this is not clamped.
            // Accuracy 0.75 maps to 0.5 and adds 2.5 seconds, while accuracy below 0.5 takes time
            // away.
            float polarisedTimeValue = Mathf.Max(new float[] { potionAccuracy - minAccuracyForTimeUp }) / (1.0f - minAccuracyForTimeUp);
            timer += (customerMaxTime * polarisedTimeValue);

            float polarisedReservationValue = (potionAccuracy - minAccuracyForReputation) / (1.0f - minAccuracyForReputation);
            // The same 0.5-centred mapping, scaled by customer influence. Accuracy 1.0 with
            // influence 1.5 adds 1.5.
            this.currentReputation += (1.0f * this.customerInfluence) * (polarisedReservationValue);

            // Five sales raise the level by one whole step.
            currentLevel += 0.2f;

            CreateRound();
        }

        void GameOver()
        {
            if (playing)
            {
                playing = false;
                gameOverScreen.SetActive(true);

                // Hide all buttons
                foreach (IngredientButtonUI button  in ingredientButtons)
                {
                    button.gameObject.SetActive(false);
                }

                targetConcoctionDisplay.gameObject.SetActive(false);
                currentSolutionDisplay.gameObject.SetActive(false);
            }
        }

        public void NewGame()
        {
            Initialise();
        }

        int GetSellPrice()
        {
            //set to 0 if solution is empty (there is no current solution)
            if (currentSolution.GetSumTotalPotency() == 0)
            {
                // An empty solution earns nothing, not even the minimum price below.
                return 0;
            }

            // Get the accuracy from 0 to 1.0f on how close the concoction is to the finished potion, then
            // scale the maximum value by it

            // Get the target concoction accuracy
            float potionAccuracy = GetPotionAccuracy();

            // Calculate the value of the potion based on its accuracy and the maximum price it can sell for
            int sellPrice = (int)(GetMaxPotionValue() * potionAccuracy);

            // All potions must at least be $1 to become sellable
            sellPrice = Mathf.Max(minPotionVal, sellPrice);

            return sellPrice;
        }

        float GetPotionAccuracy()
        {
            // Get the target concoction accuracy
            int target = targetConcoction.GetSumTotalPotency();
            int numIngredientsContributingOffMatch = 0;
            int numPointsOffMatch = currentSolution.NumPointsOffMatch(targetConcoction, ref numIngredientsContributingOffMatch);
            // Example: a target total of 20 with 5 points off gives (20 - 5) / 20 = 0.75.
            float potionAccuracy = ((float)target - (float)numPointsOffMatch) / (float)target;

            return potionAccuracy;
        }

        float GetMaxPotionValue()
        {
            // The maximum the player can earn is based on 
            // currentLevel * numStepsTakenToMakeTargetConcoction * customerWealth

            maxPotionValue = this.currentLevel * numStepsTakenToMakeTargetConcoction * customerWealth;

            return maxPotionValue;
         }

        /// <summary>
        /// The score is in farthings, and 960 make a pound. Examples: 1000 gives "£ 1 - 0 - 10",
        /// and 100 gives "2' 1" (two shillings and one penny).
        /// </summary>
        private string ScoreToString(int score)
        {
            // 20 shillings in 1 pound
            // 12 pence in a shilling
            // 4 farthings in a pence
            int farthingsInAPound = 20 * 12 * 4;
            int farthingsInAShilling = 12 * 4;
            int farthingsInAPence = 4;

            // See how many pounds we can get out of the score
            int quotientPounds = score / farthingsInAPound;
            // Each step removes the whole units just counted, so the next step only sees the
            // remainder.
            score -= quotientPounds * farthingsInAPound;

            // See how many shillings we can get out of the score
            int quotientShillings = score / farthingsInAShilling;
            score -= quotientShillings * farthingsInAShilling;

            // See how many pence we can get out of the score
            int quotientPence = score / farthingsInAPence;
            score -= quotientPence * farthingsInAPence;

            int quotientFarthings = score;

            string displayString = string.Empty;

            // Work out if we can display some state of pounds
            if (quotientPounds > 0)
            {
                displayString = "£ " + quotientPounds + " - " + quotientShillings + " - " + quotientPence;

                if (quotientFarthings > 0)
                {
                    displayString = displayString + " " + GetFarthingsString(quotientFarthings);
                }
            }
            // Work out if we can display some state of shillings
            else if (quotientShillings > 0)
            {
                displayString = quotientShillings + "' " + quotientPence;

                if (quotientFarthings > 0)
                {
                    displayString = displayString + " " + GetFarthingsString(quotientFarthings);
                }
            }
            // Work out if we can display some state of pence
            else if (quotientPence > 0)
            {
                displayString = quotientPence + "d";

                if (quotientFarthings > 0)
                {
                    displayString = displayString + " " + GetFarthingsString(quotientFarthings);
                }
            }
            // Work out if we can display some state of farthings
            else if (quotientFarthings > 0)
            {
                // The string starts empty here, so a farthings-only score has a leading space.
                displayString = displayString + " " + GetFarthingsString(quotientFarthings);
            }
            else
            {
                // If our score is 0, display 0
                displayString += "-";
            }

            return displayString;
        }

        // Return a specific visual representation of the numbers 3/4 + 1/4
        private string GetFarthingsString(int farthings)
        {
            string visualAsString = string.Empty;

            if (farthings > 0)
            {
                // Remove any excess of pence from the farthings, if it's for some reason larger than 4
                farthings = farthings % 4;

                // Encode the value and cast it as a byte
                System.Text.Encoding encoding = System.Text.Encoding.GetEncoding("iso-8859-1");
                // Latin-1 maps each byte to the code point of the same value, so a single byte
                // decodes to a single character chosen by the farthing count.
                byte byteEncodedValue = System.Convert.ToByte(187 + farthings);

                // fill our string with the encoded value
                visualAsString = encoding.GetString(new byte[] { byteEncodedValue });
            }

            return visualAsString;
        }
    }
}

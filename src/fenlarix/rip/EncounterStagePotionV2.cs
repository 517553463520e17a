/*
 * Runs one potion-mixing stage of an encounter, played through the HUD's PotionsUI and the buttons
 * routed by PotionEventManager. BeginSequence loads the config, caches its raw ingredients and
 * target compounds, sets up the buttons, resets the concoction and starts a round. Each ingredient
 * press changes the balance or potency first. TEST_MixConcoction then raises the fill level,
 * starts the UI animations and grades the mix into currentResult. Update runs three independent UI
 * lerps and the round timer. Outcomes from Throw or timeout wait in resultPending until LateUpdate
 * ends the round and fires the sequence callback. Voice lines play as one-shot conversations with
 * a shared cooldown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using fenlarix.rip.ui;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Ink.Runtime;


namespace fenlarix.rip
{
    /// <summary>
    /// Receives button callbacks only between BeginRound's RegisterListener and EndRound's
    /// UnregisterListener.
    /// </summary>
    public class EncounterStagePotionV2 : EncounterStage, IPotionEventListener
    {
        #region STATICS
        static int minPotionLevel = 5;
        static int numIngredientAddsAllowed = 25;
        /// <summary>
        /// Static initialisers run in text order, so this reads the two fields above and evaluates
        /// to 5 + 25 = 30, the full-flask level.
        /// </summary>
        static int maxPotionLevel = minPotionLevel + numIngredientAddsAllowed;
        /// <summary>
        /// Acid and alkaline additions clamp the balance to ±17. An activator that pushes the
        /// balance past ±17 cracks the crucible instead.
        /// </summary>
        static int potionBalanceLimit = 17;

        /// <summary>
        /// CalculatePotionColour blends weakAcid toward strongAcid for a balance at or below zero,
        /// and weakAlkaline toward strongAlkaline above zero, by |balance| / 17.
        /// </summary>
        static Color strongAcid = new Color(1.0f, 0.0f, 0.0f);
        static Color weakAcid = new Color(1.0f, 220.0f / 255f, 220.0f / 255f);
        static Color weakAlkaline = new Color(220.0f / 255f, 220.0f / 255f, 1.0f);
        static Color strongAlkaline = new Color(0.0f, 0.0f, 1.0f);
        static Color weakGood = new Color(1.0f, 84.0f / 255f, 243.0f / 255f);
        /// <summary>
        /// Blend target used when potency matches the target and the balance sits inside the wiggle
        /// room. The closer the balance is to zero, the more of this colour shows.
        /// </summary>
        static Color strongGood = new Color(164.0f / 255f, 0.0f, 1.0f);
        /// <summary>
        /// Returned only for an exact balance of 0 at the target potency, the same case
        /// CheckConcoction grades as EncounterEnd_Best.
        /// </summary>
        static Color best = new Color(173.0f / 255f, 0.53f, 0.0f);

        /// <summary>
        /// Number of ingredient buttons. They show a sliding window of rawIngredientsCache that
        /// starts at ingredientStartIndex.
        /// </summary>
        private const int useableButtonsCache = 4;

        #endregion
        /// <summary>
        /// Keys for ShowSliderMessage. Each key is recorded in messagesFired, so a hint shows at
        /// most once until the list is replaced on reset.
        /// </summary>
        enum SliderMessageIndex
        {
            #region TEACHING_MESSAGES
            //good teaching
            Acid = 0,
            Alkaline,
            Activator,
            ActivatorCracksFlask,
            Suppressor,
            SuppressorFlattenedPotion,
            Invertor,
            InvertorIneffective,
            SolutionGood,
            SolutionGreat,
            SolutionOverPotent
            #endregion
        }

        private EncounterStageConfigDataPotionV2SO dataSO = null;

        private List<Ingredient> rawIngredientsCache = null;      //We only need to cache the unpacked raw data into fenlarix.rip.ui format once. These are readonly to everyone
        private List<Ingredient> targetCompoundsCache = null;

        private List<SliderMessageIndex> messagesFired = new List<SliderMessageIndex>();
        /// <summary>
        /// Fill level in flask units. It runs from minPotionLevel (5) up to maxPotionLevel (30) and
        /// is set to 0 when the crucible cracks.
        /// </summary>
        private int potionLevel = minPotionLevel;
        private bool hintsOn = false;
        private bool gameOn = false;
        /// <summary>
        /// Grade of the last mix, which ThrowConcoction submits. It is RoundLose until a mix
        /// scores, and after a crack.
        /// </summary>
        private eEncounterStageResult currentResult = eEncounterStageResult.RoundLose;
        /// <summary>
        /// INVALID means no outcome is waiting. Any other value is consumed by
        /// ProcessRoundResolution in the next LateUpdate.
        /// </summary>
        private eEncounterStageResult resultPending = eEncounterStageResult.INVALID;
        private bool roundIsTimed = true;

        private float startTime = 0.0f;
        private float timeRemaining = 0.0f;
        private float lastTimeRemaining = 0.0f;

        private Color colourLerpStart = Color.white;
        private Color colourLerpCurrent = Color.white;
        private Color colourLerpTarget = Color.black;
        /// <summary>
        /// Seconds left in the colour fade. Update divides it by colourLerpTime to get the blend
        /// weight.
        /// </summary>
        private double colourLerpCountDown = 0.0f;
        private double colourLerpTime = 1.0f;
        private bool colourLerping = false;

        private float balanceLerpStart = 0.0f;
        private float balanceLerpCurrent = 0.0f;
        private float balanceLerpTarget = 0.0f;
        private double balanceLerpCountDown = 0.0f;
        /// <summary>
        /// Balance and level animate at a fixed rate in points per second, so their duration scales
        /// with distance. The colour lerp instead takes a fixed colourLerpTime.
        /// </summary>
        private double balanceLerpTimePointsPerSecond = 5f;
        private bool balanceLerping = false;

        private float levelLerpStart = 0.0f;
        private float levelLerpCurrent = 0.0f;
        private float levelLerpTarget = 0.0f;
        private double levelLerpCountDown = 0.0f;
        private double levelLerpTimePointsPerSecond = 8f;
        private bool levelLerping = false;

        private int potionBalanceValue = 0;
        private int potionPotencyLevel = 0;
        /// <summary>
        /// Suppression countdown. The first suppressor sets it to 2, and each mix decrements it.
        /// </summary>
        private int potionSuppressed = 0;

        private bool crucibleCracked = false;

        /// <summary>
        /// Filled by CacheIngredients from the first target compound and the config. These are the
        /// potency the mix must reach, the starting balance, and the tolerated distance from zero
        /// balance.
        /// </summary>
        private int TEST_targetPotencyLevel = 0;
        private int TEST_startpotionBalanceValue = 0;
        private int TEST_potionWiggleRoom = 4;

        /// <summary>
        /// Index in rawIngredientsCache of the ingredient shown on the first button.
        /// </summary>
        private int ingredientStartIndex = 0;

        private int currentInstructionIndex = -1;       //a negative value here indicates the instruction system is off. Instructions are only on when there is more than one ingredient required.

        /// <summary>
        /// Makes Initialise reset the concoction only on the first StartNewStage.
        /// </summary>
        private bool initialised = false;
        /// <summary>
        /// Loop level that PlayDynamicMusic started, so StopDynamicMusic can post the matching stop
        /// event. It is 0 when no loop is recorded.
        /// </summary>
        private int dynamicMusicLevel = 0;

        private Ingredient ingredientUnderExamination = null;
        private double examinationAdviceDelayTimer = 0.5f;
        private double minExaminationAdviceDelay = 1.0f;
        private double examinationAdviceAvailableDelayTimer = 3.0f;
        private double sinceLastExaminationAdviceDelay = 3.0f;
        private int lastAdviceIndex = -1;

        private double generalAdviceDelayTimer = 5.0f;
        private double maxGeneralAdviceDelay = 6f;
        private double minGeneralAdviceDelay = 4f;
        private double roundStartGeneralAdviceDelay = 8f;


        /// <summary>
        /// One-shot cooldown. A non-forced PlayOneShot is skipped while this is above zero. It is
        /// set to oneShotDelay after a line is found and is counted down in Update while the game
        /// is on.
        /// </summary>
        private double oneShotDelayTimer = -1;
        private double oneShotDelay = 2f;

        private bool helpWithPotions = false;


        public EncounterStagePotionV2()
        {

        }


        /// <summary>
        /// Identifies this stage as the PotionV2 stage type.
        /// </summary>
        public override EncounterStageType Type 
        { 
            get 
            {
                return EncounterStageType.PotionV2;
            }
        }

        public override void BuildStage()
        {
            //nothing to do
        }
        protected override void BeginSequence()
        {
            Debug.LogFormat("EncounterStagePotion '{0}' has begun", name);
            // A config of another type leaves dataSO null. Every following step reads dataSO, so
            // the sequence requires a PotionV2 config.
            dataSO = sequenceSO?.data?.configDataSO as EncounterStageConfigDataPotionV2SO;
            // Caching must come first: ConfigureIngredientButtons reads rawIngredientsCache, and
            // the reset inside StartNewStage reads targetCompoundsCache.
            CacheIngredients();
            ConfigureIngredientButtons();
            StartNewStage();
            BeginRound();
            // Assigned after StartNewStage and BeginRound because ResetConcoction sets hintsOn to
            // showHintsOnReset. This line makes the start-of-sequence setting win.
            hintsOn = dataSO.data.showHintsFromStart;
            messagesFired = new List<SliderMessageIndex>();
        }

        public override void Terminate()
        {
            EndRound();
        }

        #region BUTTONCONTROLLERS

        public void OnButtonPressed(PotionButtonId buttonId)
        {
            // Each press plays its button sound before acting. Ingredient buttons map slot n to
            // rawIngredientsCache[n + ingredientStartIndex], the same mapping UpdatePotionButtons
            // uses to fill the slots.
            switch (buttonId)
            {
                case PotionButtonId.IngredientOne:
                    AkSoundEngine.PostEvent(AkEventId.PLAY_POTIONS_ICON_SELECT, gameObject);
                    AddIngredientToConcoction(rawIngredientsCache[ingredientStartIndex]);
                    break;
                case PotionButtonId.IngredientTwo:
                    AkSoundEngine.PostEvent(AkEventId.PLAY_POTIONS_ICON_SELECT, gameObject);
                    AddIngredientToConcoction(rawIngredientsCache[1+ingredientStartIndex]);
                    break;
                case PotionButtonId.IngredientThree:
                    AkSoundEngine.PostEvent(AkEventId.PLAY_POTIONS_ICON_SELECT, gameObject);
                    AddIngredientToConcoction(rawIngredientsCache[2+ingredientStartIndex]);
                    break;
                case PotionButtonId.IngredientFour:
                    AkSoundEngine.PostEvent(AkEventId.PLAY_POTIONS_ICON_SELECT, gameObject);
                    AddIngredientToConcoction(rawIngredientsCache[3+ingredientStartIndex]);
                    break;
                case PotionButtonId.Reset:
                    AkSoundEngine.PostEvent(AkEventId.PLAY_POTIONS_ICON_RESET, gameObject);
                    ResetConcoction();
                    break;
                case PotionButtonId.Mix:
                    AkSoundEngine.PostEvent(AkEventId.PLAY_POTIONS_ICON_MIX, gameObject);
                    MixConcoction();
                    break;
                case PotionButtonId.Prev:
                    AkSoundEngine.PostEvent(AkEventId.PLAY_POTIONS_ICON_FINISHED, gameObject);
                    ShufflePrev();
                    break;
                case PotionButtonId.Next:
                    AkSoundEngine.PostEvent(AkEventId.PLAY_POTIONS_ICON_RESET, gameObject);
                    ShuffleNext();
                    break;
                case PotionButtonId.Throw:
                    AkSoundEngine.PostEvent(AkEventId.PLAY_POTIONS_ICON_FINISHED, gameObject);
                    ThrowConcoction();
                    break;
            }
        }

        public void OnButtonMouseOver(PotionButtonId buttonId)
        {
            switch (buttonId)
            {
                case PotionButtonId.IngredientOne:
                    // Hovering over an ingredient slot plays a randomised examine line for its
                    // type and records it as the ingredient under examination.
                    ExamineIngredient(rawIngredientsCache[ingredientStartIndex], true);
                    break;
                case PotionButtonId.IngredientTwo:
                    ExamineIngredient(rawIngredientsCache[1+ingredientStartIndex], true);
                    break;
                case PotionButtonId.IngredientThree:
                    ExamineIngredient(rawIngredientsCache[2+ingredientStartIndex], true);
                    break;
                case PotionButtonId.IngredientFour:
                    ExamineIngredient(rawIngredientsCache[3+ingredientStartIndex], true);
                    break;
            }
            // The rollover sound plays for every button, not only the ingredient slots.
            AkSoundEngine.PostEvent(AkEventId.PLAY_POTIONS_ICON_ROLLON, gameObject);
        }

        public void OnButtonMouseOut(PotionButtonId buttonId)
        {
            switch (buttonId)
            {
                case PotionButtonId.IngredientOne:
                    break;
                case PotionButtonId.IngredientTwo:
                    break;
                case PotionButtonId.IngredientThree:
                    break;
                case PotionButtonId.IngredientFour:
                    break;
            }
        }
        #endregion

        #region MONOBEHAVIOUR

        private void Update()
        {
            // The three lerps run independently each frame, whether or not a round is on. The UI
            // therefore finishes animating after EndRound.
            if(colourLerping)
            {
                colourLerpCountDown -= Time.deltaTime;
                if(colourLerpCountDown < 0)
                {
                    colourLerpCountDown = 0;
                    colourLerping = false;
                    colourLerpCurrent = colourLerpTarget;
                }
                else
                {
                    // t falls from 1 to 0, so Lerp(target, start, t) moves from start to target.
                    // For example, with 0.25 s of the 1 s fade left, the colour is 75% of the way
                    // to the target.
                    float t = (float)(colourLerpCountDown/ colourLerpTime);
                    colourLerpCurrent = Color.Lerp(colourLerpTarget, colourLerpStart, t);
                }
                UpdatePotionUIColour(colourLerpCurrent);
            }

            if(balanceLerping)
            {
                balanceLerpCountDown -= Time.deltaTime;
                if(balanceLerpCountDown < 0)
                {
                    balanceLerpCountDown = 0;
                    balanceLerping = false;
                    balanceLerpCurrent = balanceLerpTarget;
                }
                else
                {
                    // Steps at a fixed rate toward the target. When the countdown passes zero, the
                    // branch above snaps to the exact target.
                    float direction = (balanceLerpTarget > balanceLerpStart ? 1f : -1f);
                    balanceLerpCurrent += (float)(Time.deltaTime * balanceLerpTimePointsPerSecond) * direction;
                }
                UpdatePotionBubbleBalance(balanceLerpCurrent);
            }

            if(levelLerping)
            {
                levelLerpCountDown -= Time.deltaTime;
                if(levelLerpCountDown < 0)
                {
                    levelLerpCountDown = 0;
                    levelLerping = false;
                    levelLerpCurrent = levelLerpTarget;
                }
                else
                {
                    float direction = (levelLerpTarget > levelLerpStart ? 1f : -1f);
                    levelLerpCurrent += (float)(Time.deltaTime * levelLerpTimePointsPerSecond) * direction;
                }
                UpdatePotionUIFillLevel(levelLerpCurrent);
            }

            // The timer and the one-shot cooldown advance only while a round is on.
            if(gameOn)
            {
                if(oneShotDelayTimer > 0)
                {
                    oneShotDelayTimer -= Time.deltaTime;
                }

                lastTimeRemaining = timeRemaining;
                timeRemaining -= Time.deltaTime;
                // Once time runs out, TimeOver runs on every frame until the round ends.
                // ResolveRound only records the outcome, so repeated calls store the same result.
                // An untimed round starts at float.MaxValue and stays far above zero.
                if(timeRemaining < 0.0f)
                {
                    timeRemaining = 0.0f;
                    TimeOver();
                }
            }
        }

        private void LateUpdate()
        {
            // Runs after every Update and button callback in the frame, so an outcome set anywhere
            // during the frame is handled once, here.
            ProcessRoundResolution();
        }

        #endregion
        private void TimeOver()
        {
            if(roundIsTimed)
            {
                // Running out of time is a loss on route B. An untimed round never reaches this
                // call.
                ResolveRound(eEncounterStageResult.RoundLose_RouteB);
            }
        }

        private void CacheIngredients()
        {
            rawIngredientsCache = dataSO.RawIngredients;
            targetCompoundsCache = dataSO.TargetCompounds;

            // The first target compound defines the goal. PotencyEffects[0] is the potency the mix
            // must reach, and PotencyEffects[1] is the balance the concoction starts from on every
            // reset.
            TEST_targetPotencyLevel = targetCompoundsCache[0].Data.PotencyEffects[0];
            TEST_startpotionBalanceValue = targetCompoundsCache[0].Data.PotencyEffects[1];
            TEST_potionWiggleRoom = dataSO.data.potencyPointsWiggleRoom;
        }

        private void ConfigureIngredientButtons()
        {
            UpdatePotionButtons();
            // Action slots as PotionsUI.Initialise fills them: 0 carries Reset, 2 carries Throw.
            PotionEventManager.HideActionButton(0);       //Reset always clears the concoction 
            // Only the icon on action slot 2 depends on the configured submit type.
            if(dataSO.data.submitButtonType == EncounterStageConfigDataPotion.SubmitButtonType.Done)
            {
                PotionEventManager.SetDoneIcon(2);
            }
            else
            {
                PotionEventManager.SetThrowIcon(2);
            }     
        }

        private void UpdatePotionButtons()
        {
            #region IMPLEMENTATION_NOTE
            //We are not actually removing ingredients here, just moving the pointers up and down our cached array. The amount of ingredients remains the same throughout the encounter.
            //If this needs to change in future we'll need to clone our raw ingredients on encounter stage start and constrict our addition mechanisms to only iterate over the 
            //cloned Ingredients. The cached Ingredients should remain readonly. This is because we don't want to mutate anything if it's cached, and cloning these objects is not cheap.
            //The way things are, we arent cloning any data from the cached objects and we're not removing data from the cached objects so who cares? 
            //If it becomes an issue, thats what you should do instead.
            #endregion
            for (int i = 0; i < useableButtonsCache; i++)
            {
                // Slots past the end of the list receive null data, so with fewer than four
                // ingredients the spare buttons get no ingredient.
                int cacheIndex = i + ingredientStartIndex;
                UIPotionIngredientData data = null;
                if(cacheIndex < rawIngredientsCache.Count)
                {
                    data = new UIPotionIngredientData(rawIngredientsCache[cacheIndex].Data);
                }
                PotionEventManager.SetIngredientData(i, data);
            }
        }

        public void StartNewStage()
        {
            // Only the first call resets the concoction. Clearing resultPending stops an outcome
            // left from an earlier round from ending the new one.
            Initialise();
            resultPending = eEncounterStageResult.INVALID;
        }

        private void Initialise()
        {
            if(!initialised)
            {
                ResetConcoction();
                initialised = true;
            }
        }

        public void BeginRound()
        {
            PotionEventManager.RegisterListener(this);
            // A timePerRound of zero or less makes the round untimed. TimeOver then ignores the
            // clock, and float.MaxValue keeps timeRemaining from reaching zero.
            roundIsTimed = (dataSO.data.timePerRound > 0);
            if(roundIsTimed)
            {
                startTime = dataSO.data.timePerRound;
            } 
            else
            {
                startTime = float.MaxValue;
            }
            timeRemaining = startTime;
            lastTimeRemaining = startTime;
            // The concoction is reset here only when the config asks for it. Otherwise the mix
            // carries over from the previous round.
            if(dataSO.data.resetPotionOnNewStart)
            {
                ResetConcoction();
            }
            gameOn = true;

            // The panel is shown before its values are animated, since the delayed
            // SetUIValuesToCurrent drives the visible PotionsUI.
            Singleton<HUD>.Instance.PotionsUI.gameObject.SetActive(true);
            colourLerpStart = Color.white;
            AkSoundEngine.PostEvent(AkEventId.PLAY_POTIONS_APPEAR, gameObject);
            // Invoke looks the method up by name, so renaming SetUIValuesToCurrent without
            // updating this string makes the call silently do nothing.
            Invoke("SetUIValuesToCurrent", 0.016f);
        }
        #region HELPER_FUNCTIONS
        // Having issues with the Shader not being able to figure out what it's going to draw on it's first frame. This causes an exception to be thrown. 
        // Only solution I have is to delay the animation of the UI for at least 16 ms and the huge exception disappears. Also only occurs the first time the new scene is loaded, not for every stage.
        private void SetUIValuesToCurrent()
        {
            // Restarts every UI lerp from what is currently shown toward the current model values:
            // balance, fill level, colour, then surface.
            StartBalanceLerp(potionBalanceValue);
            StartLevelLerp(potionLevel);
            StartColourLerp(CalculatePotionColour());
            UpdatePotionSurface();
        }
        #endregion
        private void ResolveRound(eEncounterStageResult result)
        {
            // Only records the outcome. The last call within a frame wins, and
            // ProcessRoundResolution acts on it in LateUpdate.
            resultPending = result;
        }

        private bool ProcessRoundResolution()
        {
            // The round is torn down before the sequence callback fires. resultPending is then
            // cleared so the same outcome is never reported twice.
            if(resultPending != eEncounterStageResult.INVALID)
            {
                EndRound();
                Debug.LogFormat("Stage {0} ended with result {1}", name, resultPending.ToString());
                FireSequenceResultCallback(resultPending);
                resultPending = eEncounterStageResult.INVALID;
                return true;
            }
            return false;
        }
        private void ResetAdviceTimers()
        {
            // Picks the next general-advice wait uniformly between 4 and 6 seconds, and restores
            // the examination-advice wait to its full value.
            generalAdviceDelayTimer = UnityEngine.Random.Range((float)minGeneralAdviceDelay, (float)maxGeneralAdviceDelay);
            examinationAdviceAvailableDelayTimer = sinceLastExaminationAdviceDelay;
        }

        public void EndRound()
        {
            // Stops the timer in Update. The music stops using the recorded loop level, and both
            // configured conversations end; EndConversation ignores a missing one.
            gameOn = false;
            StopDynamicMusic();
            Singleton<HUD>.Instance.PotionsUI.gameObject.SetActive(false);
            AkSoundEngine.PostEvent(AkEventId.PLAY_POTIONS_CLOSE, gameObject);
            EndConversation(dataSO?.data?.conversationSO?.Interaction?.Get());
            EndConversation(dataSO?.data?.uninterruptableConversationSO?.Interaction?.Get());
            // Unregistering last stops further button callbacks from reaching a stage that has
            // ended.
            PotionEventManager.UnregisterListener(this);
        }

        public void TEST_AddAcid(int value)
        {
            ShowSliderMessage(SliderMessageIndex.Acid, "Acids", "Adding Acids will draw potion balance to the left.");
            // The balance moves toward acid and is clamped at -17. For example, -15 with value 5
            // gives -20, which is stored as -17.
            potionBalanceValue -= value;
            if(potionBalanceValue < -potionBalanceLimit)
            {
                potionBalanceValue = -potionBalanceLimit;
            }
        }

        public void TEST_AddAlkaline(int value)
        {
            ShowSliderMessage(SliderMessageIndex.Alkaline, "Alkalines", "Adding Alkalines will drawing potion balance to the right.");
            // Mirror of acid: the balance moves toward alkaline and is clamped at +17.
            potionBalanceValue += value;
            if(potionBalanceValue > potionBalanceLimit)
            {
                potionBalanceValue = potionBalanceLimit;
            }
        }

        public void TEST_AddPotency(int value)
        {
            ShowSliderMessage(SliderMessageIndex.Activator, "Activator", "Activators will enhance potency but destabilise balance.");
            // The activator pushes the balance further in the direction it already leans. A
            // balance of exactly 0 counts as acid, so it moves negative.
            int direction = -1;
            if(potionBalanceValue > 0)
            {
                direction = 1;
            }

            // Potency rises by value before the push is computed, and passing the target triggers
            // the over-potent line and hint.
            potionPotencyLevel += value;
            if(potionPotencyLevel > TEST_targetPotencyLevel)
            {
                PlayOneShot("OverPotent", false, true);
                ShowSliderMessage(SliderMessageIndex.SolutionOverPotent, "Activator", "While some solutions require a kick, overactivating a simple remedy can be dangerous.");
            }

            float distanceFromMidPoint = Mathf.Abs(potionBalanceValue);
            int bubblePowerValue = (int)(Mathf.Pow(2f, distanceFromMidPoint));
            int triangularPotencyValue = (int)(Mathf.Pow(2f, (float)potionPotencyLevel + value + 1));        //Pow + 1 here cause we start the calc at 0 obviously
            // The push grows as 2^|balance| times 2^(potency + value + 1). With balance 0, potency
            // 0 and value 1: potency becomes 1, so 1 × 2^3 = 8, and the balance becomes -8. With
            // balance 1 the push is 2 × 8 = 16, reaching the limit of 17 without cracking. With
            // balance 2 the push is 4 × 8 = 32, giving 34, which cracks.
            int scaledValue = bubblePowerValue * triangularPotencyValue * direction;

            potionBalanceValue += scaledValue;
            // Beyond ±17 the flask cracks and drains to level 0. TEST_MixConcoction then returns
            // early with RoundLose until the concoction is reset.
            if(Mathf.Abs(potionBalanceValue) > potionBalanceLimit)
            {
                crucibleCracked = true;
                ShowSliderMessage(SliderMessageIndex.ActivatorCracksFlask, "Activator", "Adding an activator to an unstable potion may have unforseen consequences. Balance your potion before adding.");                
                Singleton<HUD>.Instance.PotionsUI.BreakCauldron(crucibleCracked);
                potionLevel = 0;
                StartLevelLerp(potionLevel);
            }
        }

        public void TEST_AddSuppressor(int value)
        {
            ShowSliderMessage(SliderMessageIndex.Suppressor, "Suppressor", "A suppressor will temporarily reduce a solution's potency.");
            // A second suppressor while one is still active clears the countdown and zeroes
            // potency instead of suppressing again.
            if(potionSuppressed > 0)
            {
                potionSuppressed = 0;
                potionPotencyLevel = 0;         //If you suppress more than once, you should lose potency as it just isn't the right suppressor
                ShowSliderMessage(SliderMessageIndex.SuppressorFlattenedPotion, "Suppressor", "Excessive use of suppressors will flatten a solution");
            }
            else
            {
                // A countdown of 2 means the mix that follows this same addition lowers potency by
                // one. The mix after the next ingredient then restores it.
                potionSuppressed += 2;
            }
        }

        public void TEST_AddInvertor(int value)
        {
            ShowSliderMessage(SliderMessageIndex.Invertor, "Invertor", "An invertor will flip the balance of a solution.\n Acid <--> Alkaline.");
            // The invertor flips the sign of the balance only when |balance| is at most its value.
            // For example, with value 5, -4 becomes 4, while -6 is unchanged and shows the
            // ineffective hint. A balance of 0 stays 0.
            if(Mathf.Abs(potionBalanceValue) <= value)             //Only effective in a certain range
            {
                potionBalanceValue = -potionBalanceValue;
            }
            else
            {
                ShowSliderMessage(SliderMessageIndex.InvertorIneffective, "Invertor", "The solution balance must first be within the Invertor's threshold for it to have an effect.");
            }
        }

        public void TEST_MixConcoction()
        {
            // A cracked crucible stops all mixing. The level stays at 0 and nothing is re-graded
            // until ResetConcoction clears the crack.
            if(crucibleCracked)
            {
                currentResult = eEncounterStageResult.RoundLose;
                return;
            }

            // Suppression trace: after the suppressor's own mix the countdown goes 2 → 1 and
            // potency drops by one. After the next ingredient's mix it goes 1 → 0 and potency is
            // restored.
            if(potionSuppressed > 0)
            {
                potionSuppressed--;
                if(potionSuppressed == 0)    
                {
                    potionPotencyLevel++;       //First suppressed ingredient lost its potency, so reset it back
                }
                else
                {
                    potionPotencyLevel--;       //Still suppressed by one, so reduce the potency for as long as there is a suppression effect
                }
            }

            // Every successful addition raises the level by one. From 5, the 25th addition reaches
            // 30, and later additions keep it at 30.
            potionLevel++;
            if(potionLevel >= maxPotionLevel)    //Don't want to overfill the flask
            {
                potionLevel = maxPotionLevel;
            }
            StartLevelLerp(potionLevel);        //UI should lerp it's fill level
            StartColourLerp(CalculatePotionColour());
            UpdatePotionSurface();
            StartBalanceLerp(potionBalanceValue);

            // Grading updates currentResult. The good and best lines play as uninterruptable
            // one-shots and ignore the cooldown.
            eEncounterStageResult result = CheckConcoction();
            if(result == eEncounterStageResult.EncounterEnd_Intermediate)
            {
                ShowSliderMessage(SliderMessageIndex.SolutionGood, "A Good Solution", "Purple solutions will perform the required task admirably.");
                PlayOneShot("GoodPotionMade", true, true);
            }
            else if(result == eEncounterStageResult.EncounterEnd_Best)
            {
                ShowSliderMessage(SliderMessageIndex.SolutionGreat, "A Great Solution", "The Gold-Standard in medicine-making.");
                PlayOneShot("BestPotionMade", true, true);
            }
        }



        private void UpdatePotionUIColour(Color potionColour)
        {
            Singleton<HUD>.Instance.PotionsUI.SetPotionColour(potionColour);
        }

        private void UpdatePotionUIFillLevel(float level)
        {
            // Converts flask units to the 0–1 range the UI expects. For example, the start level 5
            // gives about 0.17, and 30 gives 1.
            float normalisedLevelValue = level / maxPotionLevel;
            Singleton<HUD>.Instance.PotionsUI.SetPotionFillLevel(normalisedLevelValue);
        }

        private void UpdatePotionBubbleBalance(float balance)
        {
            // A balance within ±17 maps to -1…1 for the bubble emitter.
            balance /= potionBalanceLimit;            
            Singleton<HUD>.Instance.PotionsUI.UpdateBubbleEmitter(balance, 1);
        }

        private void UpdatePotionSurface()
        {
            // Potency levels 1 and 2 have their own surface settings. Every other level, including
            // 0 and negative values while suppressed, uses the default settings in the last
            // branch.
            if(potionPotencyLevel == 1)
            {
                Singleton<HUD>.Instance.PotionsUI.SetPotionSurfaceValues(9, 36.8f, 5.0f);
            }
            else if(potionPotencyLevel == 2)
            {
                Singleton<HUD>.Instance.PotionsUI.SetPotionSurfaceValues(12, 16, 9);
            }
            else
            {
                Singleton<HUD>.Instance.PotionsUI.SetPotionSurfaceValues(0, 40, 0.3f);
            }
        }

        private Color CalculatePotionColour()
        {
            int disfrom_0 = Mathf.Abs(potionBalanceValue);
            // Perfection is checked first, so the blend toward strongGood below only ever sees a
            // nonzero balance.
            if(potionBalanceValue == 0 && potionPotencyLevel == TEST_targetPotencyLevel)
            {
                return best;
            }

            Color colour = weakAcid;
            // Color.Lerp clamps its weight to 0–1. A balance of 0 at the wrong potency therefore
            // shows weakAcid, and ±17 shows the strong colour.
            float normalisedValue = (float)potionBalanceValue / (float)potionBalanceLimit;
            if(normalisedValue <= 0)
            {
                colour = Color.Lerp(weakAcid, strongAcid, -normalisedValue);
            }
            else
            {
                colour = Color.Lerp(weakAlkaline, strongAlkaline, normalisedValue);
            }

            // The result is tinted toward strongGood only at the target potency and within the
            // wiggle room. Otherwise the plain acid or alkaline colour is returned.
            if(potionPotencyLevel != TEST_targetPotencyLevel || disfrom_0 > TEST_potionWiggleRoom)
            {
                return colour;
            }
  
            // For example, with wiggle room 4 and balance -2, the weight is 0.5, giving half
            // strongGood and half the acid-side colour for -2/17.
            float normalisedPower = (float)disfrom_0 / (float)TEST_potionWiggleRoom;
            Color goodColour = Color.Lerp(strongGood, colour, normalisedPower);
            return goodColour;
        }

        private void StartColourLerp(Color target)
        {
            colourLerping = true;
            // The fade starts from the colour currently displayed, so a new target set mid-fade
            // continues from there without a jump.
            colourLerpStart = colourLerpCurrent;
            colourLerpCountDown = colourLerpTime;
            colourLerpTarget = target;
        }

        private void StartBalanceLerp(float target)
        {
            balanceLerping = true;
            balanceLerpStart = balanceLerpCurrent;
            balanceLerpTarget = target;
            // Duration is distance divided by speed. For example, 0 to -10 at 5 points per second
            // takes 2 s. Zero distance gives a countdown of 0, which snaps to the target on the
            // next Update.
            balanceLerpCountDown = Mathf.Abs(balanceLerpTarget - balanceLerpStart) / balanceLerpTimePointsPerSecond;
        }

        private void StartLevelLerp(float target)
        {
            levelLerping = true;
            levelLerpStart = levelLerpCurrent;
            levelLerpTarget = target;
            // The same scheme at 8 points per second, so one added level takes 0.125 s.
            levelLerpCountDown = Mathf.Abs(levelLerpTarget - levelLerpStart) / levelLerpTimePointsPerSecond;
        }

        public void AddIngredientToConcoction(Ingredient ing)
        {
            //Check which dial we adjust by based on the ingredient

            int value = ing.Potency.Effects[1];
            // Effects[0] selects the kind of ingredient and Effects[1] is its strength. Code 0 and
            // any unlisted code fall through to acid.
            switch(ing.Potency.Effects[0])
            {
                case 1:         // Alkaline
                    TEST_AddAlkaline(value);
                    break;
                case 2:         // Activator
                    TEST_AddPotency(value);
                    break;
                case 3:         // Suppressor
                    TEST_AddSuppressor(value);
                    break;
                case 4:         // Invertor
                    TEST_AddInvertor(value);
                    break;
                default:        // Acid
                    TEST_AddAcid(value);
                    break;
            }
            // Every ingredient is mixed immediately after its effect, so the level, animations and
            // grade update per click. The instruction check then sees which ingredient was
            // clicked.
            TEST_MixConcoction();
            CheckInstruction(ing);
        }

        public void MixConcoction()
        {
        }

        public bool CompareAgainstTarget(int compoundIndex)
        {
            return true;
        }

        private eEncounterStageResult CheckConcoction()
        {
            // Each mix recomputes the grade from scratch. Example with target potency 1 and wiggle
            // room 4: balance 0 gives Best, balance 3 gives Intermediate, and balance 5 or a
            // potency other than 1 gives RoundLose.
            currentResult = eEncounterStageResult.RoundLose;
            bool matchesPotencyRequirement = (potionPotencyLevel == TEST_targetPotencyLevel);
            if(matchesPotencyRequirement)
            {
                if(potionBalanceValue == 0)     //Only need to check for perfection
                {
                    currentResult = eEncounterStageResult.EncounterEnd_Best;
                }
                else if(Mathf.Abs(potionBalanceValue) <= dataSO.data.potencyPointsWiggleRoom)
                {
                    // A balance that is nonzero but within the configured wiggle room is a
                    // passable, intermediate result.
                    currentResult = eEncounterStageResult.EncounterEnd_Intermediate;
                }
            }
            return currentResult;
        }

        public void ResetConcoction()
        {
            // A reset re-arms hints: hintsOn follows the reset setting, and a fresh messagesFired
            // lets every hint show again.
            hintsOn = dataSO.data.showHintsOnReset;
            messagesFired = new List<SliderMessageIndex>();
            // Stage 1 also selects the first music loop at the end of this method and the target
            // compound index used by the advice builders.
            dataSO.Stage = 1;
            currentResult = eEncounterStageResult.RoundLose;
            crucibleCracked = false;
            Singleton<HUD>.Instance.PotionsUI.BreakCauldron(crucibleCracked);

            //Reset to initial
            potionBalanceValue = targetCompoundsCache[0].Data.PotencyEffects[1];
            // The current value is set equal to the target before starting the lerp. The countdown
            // is then 0 and the bar jumps to the start balance instead of sliding there.
            balanceLerpCurrent = potionBalanceValue;
            StartBalanceLerp(potionBalanceValue);

            potionLevel = minPotionLevel;
            // Same instant jump for the fill level back to minPotionLevel.
            levelLerpCurrent = potionLevel;
            StartLevelLerp(potionLevel);

            colourLerpStart = Color.white;
            StartColourLerp(CalculatePotionColour());
            potionPotencyLevel = 0;
            UpdatePotionSurface();

            currentInstructionIndex = -1;               //Start the instruction system if there is more that one ingredient required
            // The instruction sequence runs only when there are at least two target compounds.
            // CheckInstruction with target 0 always matches itself, so it plays Instruction_0 and
            // advances the index to 1.
            if(targetCompoundsCache.Count > 1)
            {
                currentInstructionIndex = 0;
                CheckInstruction(targetCompoundsCache[currentInstructionIndex]);
            }

            // Starts the stage-1 loop and records it, so StopDynamicMusic in EndRound knows which
            // loop to stop.
            PlayDynamicMusic(dataSO.Stage);
        }

        private void SetConcoctionSolution()
        {
        }

        public void ThrowConcoction()
        {
            // Throw submits the last result from CheckConcoction, or RoundLose once the flask has
            // cracked. Before any mix this is RoundLose.
            ResolveRound(currentResult);
        }


        private void ExamineIngredient(Ingredient ing, bool examine)
        {
            int value = ing.Potency.Effects[1];
            // Each known ingredient type plays its examine line, and the voiced variant plays
            // about 20% of the time. Forced play ignores the one-shot cooldown.
            switch(ing.Potency.Effects[0])
            {
                case 0:         // Acid                    
                    PlayOneShot_Randomized("Examine_Acid", "Examine_Acid_WithVoice", 0.2f, false, true);
                    break;
                case 1:         // Alkaline                    
                    PlayOneShot_Randomized("Examine_Alkaline", "Examine_Alkaline_WithVoice", 0.2f, false, true);
                    break;
                case 2:         // Activator                    
                    PlayOneShot_Randomized("Examine_Activator", "Examine_Activator_WithVoice", 0.2f, false, true);
                    break;
                case 3:         // Suppressor                    
                    PlayOneShot_Randomized("Examine_Suppressor", "Examine_Suppressor_WithVoice", 0.2f, false, true);
                    break;
                case 4:         // Invertor                    
                    PlayOneShot_Randomized("Examine_Invertor", "Examine_Invertor_WithVoice", 0.2f, false, true);
                    break;
                default:
                     break;
            }
            // Passing false clears the examined ingredient and keeps the examination-advice delay
            // at least minExaminationAdviceDelay.
            if(examine)
            {
               ingredientUnderExamination = ing;
            }
            else
            {
                ingredientUnderExamination = null;
                if(examinationAdviceDelayTimer < minExaminationAdviceDelay)
                {
                    examinationAdviceDelayTimer = minExaminationAdviceDelay;
                }                
            }
        }

        private void EndConversation(IInteraction convoInteractionInterface)
        {
            // A null interaction is skipped. Otherwise it is treated as a Conversation and
            // terminated.
            if(convoInteractionInterface == null)
            {
                return;
            }

            if(convoInteractionInterface != null)
            {
                (convoInteractionInterface as Conversation).TerminateConversation();
            }
        }

        private void PlayOneShot_Randomized(string tag1, string tag2, float chanceOfPlayingTag2, bool uninterruptable, bool forcePlay = false)
        {
            float rand = UnityEngine.Random.Range(0f, 1f);
            // Random.Range with float bounds includes both ends, so a chance of 0.2 picks tag2
            // when the roll is at most 0.2.
            bool playSecondSound = rand <= chanceOfPlayingTag2;
            string tagToPlay = (playSecondSound ? tag2 : tag1);
            PlayOneShot(tagToPlay, uninterruptable, forcePlay);
        }

        private void PlayOneShot(string tag, bool uninterruptable, bool forcePlay = false)
        {
            // The cooldown blocks only non-forced lines. A tag the config has no story for plays
            // nothing and leaves the cooldown as it was.
            if(!forcePlay && oneShotDelayTimer > 0)
            {
                return;
            }
            
            Ink.Runtime.Story story = null;
            if(dataSO.GetOneShot(tag, out story))
            {
                IInteraction convoInteractionInterface = dataSO?.data?.conversationSO?.Interaction?.Get();
                // Uninterruptable lines use the uninterruptable conversation when one is
                // configured. Otherwise they fall back to the normal conversation.
                if(uninterruptable)
                {
                    if(dataSO?.data?.uninterruptableConversationSO != null)
                    {
                        convoInteractionInterface = dataSO?.data?.uninterruptableConversationSO?.Interaction?.Get();
                    }
                }
                if(convoInteractionInterface != null)
                {
                    (convoInteractionInterface as Conversation).SetStory(story);
                    (convoInteractionInterface as Conversation).StartConversation(false);
                    convoInteractionInterface.OnCustomStart();
                }
                // The cooldown restarts whenever a story was found for the tag, even if neither
                // conversation is configured.
                oneShotDelayTimer = oneShotDelay;
            }
        }

        private void BuildExaminationAdviceOneShot()
        {
            // Stage numbers past the last target compound are clamped to the last one. For
            // example, stage 3 with two targets uses index 1.
            int stageIndex = dataSO.Stage;
            if(stageIndex >= targetCompoundsCache.Count)
            {
                stageIndex = targetCompoundsCache.Count-1;
            }
            Ingredient target = targetCompoundsCache[stageIndex];

            Potency diff = target.GetPotencyDifferential(dataSO.Concoction);

            int currentPotencySums = 0;
            // Counts mismatches with the target before the examined ingredient is added, plus the
            // potency sum written through the ref parameter.
            int numUnsuppressedDifferentials = dataSO.Concoction.NumPointsOffMatch(target, ref currentPotencySums);        // Not taking suppression into account here

            // The advice tests the examined ingredient against a new Ingredient built from the
            // concoction, so the concoction itself is not given the ingredient.
            Ingredient examinedConcoction = new Ingredient(dataSO.Concoction);
            examinedConcoction.Add(ingredientUnderExamination);

            int newPotencySums = 0;
            int newUnsuppressedDifferentials = examinedConcoction.NumPointsOffMatch(target, ref newPotencySums);

            string tagPrefix = string.Empty;
            // A positive potency sum after the addition counts as a wrong choice and takes
            // precedence. Otherwise a choice is correct only if it lowers the mismatch count. With
            // neither, no prefix is set and no tag is built.
            if(newPotencySums > 0)
            {
                tagPrefix = "SelectionIncorrect";
            }
            else if(newUnsuppressedDifferentials < numUnsuppressedDifferentials)
            {
                tagPrefix = "SelectionCorrect";
            }
            string oneShotTag = string.Empty;
            if(!string.IsNullOrEmpty(tagPrefix))
            {
                oneShotTag = RandomiseOneshotTagIndex(tagPrefix);
            }

            // Forced play, so examination advice ignores the one-shot cooldown. The advice timers
            // are reset afterwards.
            PlayOneShot(oneShotTag, false, true);
            ResetAdviceTimers();
        }

        private void BuildAdviceOneShot()
        {
            int stageIndex = dataSO.Stage;
            if(stageIndex >= targetCompoundsCache.Count)
            {
                stageIndex = targetCompoundsCache.Count-1;
            }
            Ingredient target = targetCompoundsCache[stageIndex];
            Potency diff = target.GetPotencyDifferential(dataSO.Concoction);

            List<ePotencyEffects> mostUnusedCandidates = new List<ePotencyEffects>();
            // Every effect index with a positive differential becomes a candidate. One is then
            // picked at random to suggest.
            for (int i = 0; i < diff.Effects.Length; i++)
            {
                if(diff.Effects[i] > 0)
                {
                    mostUnusedCandidates.Add((ePotencyEffects)i);
                } 
            }

            if(mostUnusedCandidates.Count > 0)
            {
                // Sorting by random keys shuffles the list, so element 0 is a random candidate.
                mostUnusedCandidates = mostUnusedCandidates.OrderBy(x => UnityEngine.Random.Range(0, 1000)).ToList();          // Shuffle the list

                string tagPrefix = string.Empty;
                // Only Mind, Body, Soul and Power have prefixes. Any other effect leaves the
                // prefix empty, and RandomiseOneshotTagIndex returns an empty tag for it.
                switch(mostUnusedCandidates[0])
                {
                    case ePotencyEffects.Mind:
                        tagPrefix = "AddMind";
                        break;
                    case ePotencyEffects.Body:
                        tagPrefix = "AddBody";
                        break;
                    case ePotencyEffects.Soul:
                        tagPrefix = "AddSoul";
                        break;
                    case ePotencyEffects.Power:
                        tagPrefix = "AddPower";
                        break;
                }

                string tag = RandomiseOneshotTagIndex(tagPrefix);
                PlayOneShot(tag, false, false);
                ResetAdviceTimers();
            }
            
        }

        private string RandomiseOneshotTagIndex(string tagPrefix)
        {
            // Fallback variant index, used only if the loop ends with an empty tag.
            int defaultIndex = 1;

            int numTries = 100;
            string tagOut = string.Empty;
            if(string.IsNullOrEmpty(tagPrefix))
            {
                return tagOut;
            }
            
            do
            {
                numTries--;
                // Random.Range with int bounds excludes the maximum. A maxNumOneShotVariations of
                // 4 yields variants 1 to 3, for example "AddMind2".
                int randIndex = UnityEngine.Random.Range(1, dataSO.data.maxNumOneShotVariations);
                tagOut = tagPrefix + randIndex.ToString();
                lastAdviceIndex = randIndex;
            }
            while(numTries > 0 && string.IsNullOrEmpty(tagOut));

            // With a non-empty prefix, the concatenated tag is never empty, so the loop ends after
            // one pass and this fallback is not reached.
            if(string.IsNullOrEmpty(tagOut))
            {
                tagOut = tagPrefix + defaultIndex.ToString();
            }

            return tagOut;
        }

        private void PlayDynamicMusic(int level)
        {
            // Only levels 1 to 3 start a loop and update dynamicMusicLevel. Any other level leaves
            // both the music and the recorded level unchanged.
            switch(level)
            {
                case 1:
                    dynamicMusicLevel = level;
                    AkSoundEngine.PostEvent(AkEventId.PLAY_POTIONS_STAGE_LOOP_STAGE_1, gameObject);
                    break;
                case 2:
                    dynamicMusicLevel = level;
                    AkSoundEngine.PostEvent(AkEventId.PLAY_POTIONS_STAGE_LOOP_STAGE_2, gameObject);
                    break;
                case 3:
                    dynamicMusicLevel = level;
                    AkSoundEngine.PostEvent(AkEventId.PLAY_POTIONS_STAGE_LOOP_STAGE_3, gameObject);
                    break;
            }
        }

        private void StopDynamicMusic()
        {
             // Stops the recorded loop, then records 0, so a repeat call posts no stop event.
             switch(dynamicMusicLevel)
            {
                case 1:
                    AkSoundEngine.PostEvent(AkEventId.STOP_POTIONS_STAGE_LOOP_STAGE_1, gameObject);
                    break;
                case 2:
                    AkSoundEngine.PostEvent(AkEventId.STOP_POTIONS_STAGE_LOOP_STAGE_2, gameObject);
                    break;
                case 3:
                    AkSoundEngine.PostEvent(AkEventId.STOP_POTIONS_STAGE_LOOP_STAGE_3, gameObject);
                    break;
            }
            dynamicMusicLevel = 0;
        }


        private void ShufflePrev()
        {
            int before = ingredientStartIndex;

            // Scrolls the window back by one, down to index 0. The buttons are refreshed only if
            // the window actually moved.
            ingredientStartIndex -= 1;
            if(ingredientStartIndex < 0)
            {
                ingredientStartIndex = 0;
            }

            if(ingredientStartIndex != before)
            {
                UpdatePotionButtons();
            }
        }
        private void ShuffleNext()
        {
            int before = ingredientStartIndex;

            ingredientStartIndex += 1;
            // The last valid start is Count - 4, which keeps four real ingredients on screen. For
            // example, 7 ingredients allow starts 0 to 3.
            if(ingredientStartIndex >= (rawIngredientsCache.Count - useableButtonsCache))
            {
                ingredientStartIndex = (rawIngredientsCache.Count - useableButtonsCache);
            }
            // With fewer than four ingredients, Count - 4 is negative, so the start is pinned at
            // 0.
            if(ingredientStartIndex < 0)
            {
                ingredientStartIndex = 0;
            }

            if(ingredientStartIndex != before)
            {
                UpdatePotionButtons();
            }
        }

        private void CheckInstruction(Ingredient lastCompoundClicked)
        {
            // A negative index means instructions are off.
            if(targetCompoundsCache.Count > 0 && currentInstructionIndex >= 0)
            {
                // A click matching the next target compound, by its Data, plays that step's line
                // and advances the index. Example with three targets: the reset plays step 0, then
                // matching clicks play steps 1 and 2.
                if(currentInstructionIndex < targetCompoundsCache.Count && lastCompoundClicked.Data == targetCompoundsCache[currentInstructionIndex].Data)
                {
                    string tag = string.Format("Instruction_{0}", currentInstructionIndex);
                    PlayOneShot(tag, true,true);
                    currentInstructionIndex++;
                }
                else
                {
                    // A wrong click, or any click after the last step, turns instructions off
                    // until the next ResetConcoction.
                    currentInstructionIndex = -1;
                }
            }
        }

        private void ShowSliderMessage(SliderMessageIndex index, string title, string body)
        {
            // With hints off, messages are dropped without being recorded, so they can still show
            // once hints are turned on.
            if(!hintsOn)
            {
                return;
            }
            // Each hint shows once per messagesFired list, which BeginSequence and ResetConcoction
            // replace.
            if(!messagesFired.Contains(index))
            {
                messagesFired.Add(index);
                Singleton<HUD>.Instance.MessageNotificationController.DisplayNewNotification(title, body);
            }
        }
    }
}

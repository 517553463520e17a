/*
 * Runs a timed potion-brewing encounter stage in which the player adds ingredients to a brew and
 * each addition re-mixes it. The mix is compared against an ordered list of target compounds from
 * the stage config. Matching the current target advances the stage counter and the music loop, and
 * records the result that Throw will report. Update counts the round timer down, plays countdown
 * and advice dialogue one-shots, and calls TimeOver at zero. Round results are not handled at
 * once: ResolveRound only stores them, and LateUpdate later ends the round and fires the sequence
 * callback. BeginSequence must run first, because every later step reads dataSO and the cached
 * ingredient lists.
 */
namespace fenlarix.rip
{
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    public class EncounterStagePotion : EncounterStage, IPotionEventListener
    {
        /// <summary>
        /// Match tolerance in potency points, shared by every instance. At 0, a brew matches only
        /// when NumPointsOffMatch reports no mismatch at all.
        /// </summary>
        private static int PotencyPointsWiggleRoom = 0;

        /// <summary>
        /// Dialogue cooldown. PlayOneShot sets it to oneShotDelay (2 s) whenever it finds a story,
        /// and Update counts it down. While it is positive, one-shots that are not forced are
        /// skipped. The starting value of -1 means no cooldown is active.
        /// </summary>
        private double oneShotDelayTimer = -1;
        private double oneShotDelay = 2;
        /// <summary>
        /// Result that ThrowConcoction reports. MixConcoction sets it on every mix, and
        /// ResetConcoction sets it back to RoundLose.
        /// </summary>
        private eEncounterStageResult currentResult = eEncounterStageResult.RoundLose;
        
        private EncounterStageConfigDataPotionSO dataSO;
        private List<Ingredient> rawIngredientsCache;
        private List<Ingredient> targetCompoundsCache;
        private float startTime;
        /// <summary>
        /// timeRemaining counts down each frame. lastTimeRemaining holds the value from the
        /// previous frame, so CheckForOneShot can detect when the timer crosses a whole second.
        /// </summary>
        private float timeRemaining;
        private float lastTimeRemaining;
        private bool gameOn;
        /// <summary>
        /// Set at round start from the blackboard value "FightWon" being 1. It switches the
        /// countdown tags to their WithAdvice form and turns on the advice timers.
        /// </summary>
        private bool helpWithPotions;

        private Ingredient ingredientUnderExamination;
        /// <summary>
        /// Counted down only while an ingredient is hovered and examination advice is available. On
        /// mouse-out it is raised back to at least minExaminationAdviceDelay.
        /// </summary>
        private double examinationAdviceDelayTimer = 0.5;
        private double minExaminationAdviceDelay = 1;
        /// <summary>
        /// Examination advice waits until this reaches zero. ResetAdviceTimers sets it back to
        /// sinceLastExaminationAdviceDelay (3 s).
        /// </summary>
        private double examinationAdviceAvailableDelayTimer = 3;
        private double sinceLastExaminationAdviceDelay = 3;

        /// <summary>
        /// Last variant index chosen by RandomiseOneshotTagIndex. It is shared across all tag
        /// prefixes, so choosing AddMind2 also blocks MixRuined2 on the next pick.
        /// </summary>
        private int lastAdviceIndex = -1;
        /// <summary>
        /// General advice plays when this reaches zero. ResetAdviceTimers sets it to a random value
        /// between the min (4 s) and max (6 s) bounds.
        /// </summary>
        private double generalAdviceDelayTimer = 5;
        private double maxGeneralAdviceDelay = 6;
        private double minGeneralAdviceDelay = 4;
        /// <summary>
        /// Longer first delay, applied by BeginRound after the usual reset.
        /// </summary>
        private double roundStartGeneralAdviceDelay = 8;

        /// <summary>
        /// INVALID means no result is pending. Any other value is handled and cleared in the next
        /// LateUpdate.
        /// </summary>
        private eEncounterStageResult resultPending = eEncounterStageResult.INVALID;

        /// <summary>
        /// False when timePerRound is 0 or less. TimeOver then never resolves the round.
        /// </summary>
        private bool roundIsTimed = true;

        /// <summary>
        /// Loop level currently playing, from 1 to 3, or 0 for none. StopDynamicMusic uses it to
        /// post the matching stop event.
        /// </summary>
        private int dynamicMusicLevel = 0;

        public EncounterStagePotion()
            : base()
        {

        }

        public override EncounterStageType Type
        {
            get
            {
                return EncounterStageType.Potion;
            }
        }

        public override void BuildStage()
        {

        }

        protected override void BeginSequence()
        {
            Debug.LogFormat("EncounterStagePotion '{0}' has begun", name);

            // Every step below reads dataSO without a null check, so the sequence config must be a
            // potion config. Update is the only method that tolerates a null dataSO.
            dataSO = sequenceSO?.data?.configDataSO as EncounterStageConfigDataPotionSO;

            // The caches come first because button setup and StartNewStage index into them.
            // StartNewStage clears gameOn, and BeginRound then switches it back on.
            CacheIngredients();
            ConfigureIngredientButtons();
            StartNewStage();
            BeginRound();
        }
        public override void Terminate()
        {
            // Ends the round without firing any result callback.
            EndRound();
        }

        /// <summary>
        /// The four ingredient buttons map to raw ingredients 0 to 3 by position, so each button
        /// needs an ingredient at its index. Each press adds the ingredient and immediately
        /// re-mixes.
        /// </summary>
        public void OnButtonPressed(PotionButtonId buttonId)
        {
            switch (buttonId)
            {
                case PotionButtonId.IngredientOne:
                    AkSoundEngine.PostEvent(AkEventId.PLAY_POTIONS_ICON_SELECT, this.gameObject);
                    AddIngredientToConcoction(rawIngredientsCache[0]);
                    break;
                case PotionButtonId.IngredientTwo:
                    AkSoundEngine.PostEvent(AkEventId.PLAY_POTIONS_ICON_SELECT, this.gameObject);
                    AddIngredientToConcoction(rawIngredientsCache[1]);
                    break;
                case PotionButtonId.IngredientThree:
                    AkSoundEngine.PostEvent(AkEventId.PLAY_POTIONS_ICON_SELECT, this.gameObject);
                    AddIngredientToConcoction(rawIngredientsCache[2]);
                    break;
                case PotionButtonId.IngredientFour:
                    AkSoundEngine.PostEvent(AkEventId.PLAY_POTIONS_ICON_SELECT, this.gameObject);
                    AddIngredientToConcoction(rawIngredientsCache[3]);
                    break;
                case PotionButtonId.Reset:
                    AkSoundEngine.PostEvent(AkEventId.PLAY_POTIONS_ICON_RESET, this.gameObject);
                    ResetConcoction();
                    break;
                case PotionButtonId.Mix:
                    AkSoundEngine.PostEvent(AkEventId.PLAY_POTIONS_ICON_MIX, this.gameObject);
                    MixConcoction();
                    break;
                // Throw only queues the last mix result. The round ends in LateUpdate.
                case PotionButtonId.Throw:
                    AkSoundEngine.PostEvent(AkEventId.PLAY_POTIONS_ICON_FINISHED, this.gameObject);
                    ThrowConcoction();
                    break;
            }
        }

        /// <summary>
        /// Hovering an ingredient makes it the target of examination advice. The rollover sound
        /// plays for every button, including Reset, Mix and Throw.
        /// </summary>
        public void OnButtonMouseOver(PotionButtonId buttonId)
        {
            switch (buttonId)
            {
                case PotionButtonId.IngredientOne:
                    ExamineIngredient(rawIngredientsCache[0], true);
                    break;
                case PotionButtonId.IngredientTwo:
                    ExamineIngredient(rawIngredientsCache[1], true);
                    break;
                case PotionButtonId.IngredientThree:
                    ExamineIngredient(rawIngredientsCache[2], true);
                    break;
                case PotionButtonId.IngredientFour:
                    ExamineIngredient(rawIngredientsCache[3], true);
                    break;
            }

            AkSoundEngine.PostEvent(AkEventId.PLAY_POTIONS_ICON_ROLLON, this.gameObject);
        }
        
        public void OnButtonMouseOut(PotionButtonId buttonId)
        {
            switch (buttonId)
            {
                case PotionButtonId.IngredientOne:
                    ExamineIngredient(rawIngredientsCache[0], false);
                    break;
                case PotionButtonId.IngredientTwo:
                    ExamineIngredient(rawIngredientsCache[1], false);
                    break;
                case PotionButtonId.IngredientThree:
                    ExamineIngredient(rawIngredientsCache[2], false);
                    break;
                case PotionButtonId.IngredientFour:
                    ExamineIngredient(rawIngredientsCache[3], false);
                    break;
            }
        }

        #region MonoBehaviour

        /// <summary>
        /// Awake
        /// </summary>
        private void Awake()
        {
        }

        /// <summary>
        /// Updates every frame
        /// </summary>
        private void Update()
        {
            // Nothing runs before BeginSequence has resolved the config.
            if (dataSO == null)
                return;

            if (gameOn)
            {
                // Keep the previous value before subtracting, because CheckForOneShot compares the
                // two.
                lastTimeRemaining = timeRemaining;
                timeRemaining -= Time.deltaTime;

                CheckForOneShot();

                // Clamp at zero before TimeOver. Its result is processed in this frame's
                // LateUpdate, which calls EndRound and clears gameOn, so the timeout resolves only
                // once.
                if (timeRemaining < 0)
                {
                    timeRemaining = 0f;
                    TimeOver();
                }

                CheckForAdviceOneShot();

                // The one-shot cooldown only counts down while the round is running.
                if (oneShotDelayTimer > 0)
                {
                    oneShotDelayTimer -= Time.deltaTime;
                }
            }
        }

        private void LateUpdate()
        {
            ProcessRoundResolution();
        }

        /// <summary>
        /// Fires once each time the timer crosses a whole second. For example, if the previous
        /// frame had 9.02 s and this frame has 8.99 s, Ceil gives 9 and 9.02 &gt; 9, so the tag is
        /// "9SecsNoAdvice" or "9SecsWithAdvice". For untimed rounds, subtracting a frame from
        /// float.MaxValue leaves it unchanged, so no crossing occurs.
        /// </summary>
        private void CheckForOneShot()
        {
            float t = Mathf.Ceil(timeRemaining);
            bool forcePlay = false;
            bool debugPlay = false;
            if (lastTimeRemaining > t)
            {
                int st = (int)this.startTime;
                int ti = (int)t;
                string tag = string.Format("{0}Secs{1}", (int)t, helpWithPotions ? "WithAdvice" : "NoAdvice");
                // When two whole seconds have elapsed since startTime, the countdown tag is
                // replaced by a forced stage-start line. For example, with a 30 s round, crossing
                // 28 s plays "Stage1Start". After a success resets the timer, the same thing
                // happens again for the new stage.
                if (st - ti == 2)
                {
                    tag = string.Format("Stage{0}Start", dataSO.Stage);
                    forcePlay = true;
                    debugPlay = true;
                }
                PlayOneShot(tag, debugPlay, forcePlay);
            }
        }

        /// <summary>
        /// Both advice timers run only when help is on. Examination advice takes priority over
        /// general advice whenever an ingredient is hovered and its availability timer has expired.
        /// </summary>
        private void CheckForAdviceOneShot()
        {
            if(helpWithPotions)
            {
                examinationAdviceAvailableDelayTimer -= Time.deltaTime;
                generalAdviceDelayTimer -= Time.deltaTime;

                // BuildExaminationAdviceOneShot always resets the advice timers, so while the
                // player keeps hovering, examination advice repeats about every 3 s.
                if (ingredientUnderExamination != null && examinationAdviceAvailableDelayTimer <= 0)
                {
                    double tempTimer = examinationAdviceDelayTimer;
                    examinationAdviceDelayTimer -= Time.deltaTime;

                    bool forcePlay = tempTimer > 0 && examinationAdviceDelayTimer <= 0;

                    BuildExaminationAdviceOneShot();
                }
                else if (generalAdviceDelayTimer <= 0)
                {                    
                    // General advice resets the timers only when there is something to suggest.
                    // Otherwise it retries on every frame.
                    BuildAdviceOneShot();
                }
            }
        }

        /// <summary>
        /// Tracks the ingredient currently under examination
        /// </summary>
        private void ExamineIngredient(Ingredient ing, bool examine)
        {
            if (examine)
            {
                ingredientUnderExamination = ing;
            }
            else
            {
                ingredientUnderExamination = null;

                // Leaving a button puts a floor of minExaminationAdviceDelay under the hover
                // countdown.
                if (examinationAdviceDelayTimer < minExaminationAdviceDelay)
                {
                    examinationAdviceDelayTimer = minExaminationAdviceDelay;
                }
            }
        }

        private void Setup()
        {
        }

        #endregion MonoBehaviour

        #region Stage Lifetime

        /// <summary>
        /// With resetPotionOnNewStart, the brew starts over at stage 1. Otherwise the stored Stage
        /// is kept and the brew is rebuilt from that stage's starting compound, so Stage must be at
        /// least 1. The round state is then cleared, and BeginRound has to follow.
        /// </summary>
        public void StartNewStage()
        {
            if (dataSO.data.resetPotionOnNewStart)
            {
                ResetConcoction();
            }
            else
            {
                SetConcoctionSolution();
            }

            timeRemaining = 0f;
            lastTimeRemaining = 0f;
            gameOn = false;
            helpWithPotions = false;
            resultPending = eEncounterStageResult.INVALID;
        }

        private void CacheIngredients()
        {
            rawIngredientsCache = dataSO.RawIngredients;
            targetCompoundsCache = dataSO.TargetCompounds;
        }

        /// <summary>
        /// Each cached raw ingredient sends its data to the UI slot with the same index. Action
        /// button 1 is hidden, and button 2's icon follows submitButtonType.
        /// </summary>
        private void ConfigureIngredientButtons()
        {
            for (int i = 0; i < rawIngredientsCache.Count; ++i)
            {
                ui.UIPotionIngredientData data = new ui.UIPotionIngredientData(rawIngredientsCache[i].Data);
                PotionEventManager.SetIngredientData(i, data);
            }

            PotionEventManager.HideActionButton(1);

            if (dataSO.data.submitButtonType == EncounterStageConfigDataPotion.SubmitButtonType.Done)
            {
                PotionEventManager.SetDoneIcon(2);
            }
            else
            {
                PotionEventManager.SetThrowIcon(2);
            }
        }

        #endregion Stage Lifetime

        #region Potion Stage Input

        public void IdentifyIngredient(Ingredient ing)
        {
        }

        /// <summary>
        /// Draws tags Add0 to Add9 at random, up to 30 times, stopping at the first one that
        /// dataSO.HaveOneShot accepts.
        /// </summary>
        public void AddIngredientToConcoction(Ingredient ing)
        {
            int maxIngredientSelectionAttempts = 30;
            bool isUnusedOneShot = false;
            string tag = string.Empty;

            do
            {
                int index = Random.Range(0, 10);
                tag = string.Format("Add{0}", index);
                isUnusedOneShot = dataSO.HaveOneShot(tag);

                --maxIngredientSelectionAttempts;
            }
            while (maxIngredientSelectionAttempts > 0 && !isUnusedOneShot);

            // Adding an ingredient always triggers a mix, so currentResult always reflects the
            // latest brew.
            dataSO.Concoction.Add(ing);
            MixConcoction();
        }

        /// <summary>
        /// Only levels 1 to 3 post a loop event and update dynamicMusicLevel. Any other level is
        /// ignored.
        /// </summary>
        private void PlayDynamicMusic(int level)
        {
            switch (level)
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

        /// <summary>
        /// Stops the loop recorded in dynamicMusicLevel, then marks that no loop is playing.
        /// </summary>
        private void StopDynamicMusic()
        {
            switch (dynamicMusicLevel)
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

        /// <summary>
        /// Stage n aims at targetCompoundsCache[n], while target n-1 is the brew that stage starts
        /// from. For example, with 4 targets at Stage 1, the mix is compared with target 1.
        /// </summary>
        public void MixConcoction()
        {
            // check if the player's concoction matches the target
            int index = dataSO.Stage;
            // Stage can reach the target count after the final success, so the index is clamped to
            // the last target. For example, with 4 targets, Stage 4 compares against index 3.
            if (index >= targetCompoundsCache.Count)
                index = targetCompoundsCache.Count - 1;

            currentResult = eEncounterStageResult.RoundLose;

            int totalStageCount = targetCompoundsCache.Count;

            // On an exact match, the forced "Stage{n}Done" line plays, Stage advances but never
            // past the target count, and the music follows the new stage.
            if (CompareAgainstTarget(index))
            {                
                string tag = $"Stage{dataSO.Stage}Done";
                PlayOneShot(tag, true, true);

                if (dataSO.Stage < totalStageCount)
                    ++dataSO.Stage;

                PlayDynamicMusic(dataSO.Stage);

                if (dataSO.data.resetTimerOnRoundSuccess)
                {
                    timeRemaining = startTime;
                    lastTimeRemaining = startTime;
                }

                // The result is read for the stage just reached. For example, if Stage 1 matches,
                // Stage becomes 2 and GetResult(1, false) is used.
                currentResult = dataSO.GetResult(dataSO.Stage - 1, false);
            }
            // test for getting back on track
            else if (CompareAgainstTarget(index - 1))
            {
                // The brew equals this stage's starting compound again. At Stage 1 this is target
                // 0, so doneStage is 0 and currentResult stays RoundLose.
                int doneStage = dataSO.Stage - 1;
                string tag = $"Stage{doneStage}Done";
                PlayOneShot(tag, true, true);
                if (doneStage > 0)
                    currentResult = dataSO.GetResult(doneStage - 1, false);
            }
            // test for mix salvage 
            else
            {
                // Neither target matched. The differential against the current target decides
                // whether the mix is salvageable. With zero tolerance, any positive entry, or any
                // positive running sum, marks the mix as ruined.
                int abovePointsMismatch = 0;
                ePotencyEffects worstImbalance = ePotencyEffects.Mind;
                Potency differential = dataSO.Concoction.GetPotencyDifferential(targetCompoundsCache[index]);
                bool isMixSuccess = true;
                for ( int i=0; i<differential.Effects.Length; ++i)
                {
                    if (differential.Effects[i] < 0)
                        worstImbalance = (ePotencyEffects)i;
                    if (differential.Effects[i] > 0)
                        abovePointsMismatch += differential.Effects[i];

                    if (differential.Effects[i] > PotencyPointsWiggleRoom)
                        isMixSuccess = false;

                    if (abovePointsMismatch > PotencyPointsWiggleRoom)
                        isMixSuccess = false;
                }

                if (isMixSuccess)
                {
                    PlayOneShot("MixIncorrectButSalvagable", true, false);
                }
                else
                {
                    string tag = RandomiseOneshotTagIndex("MixRuined");
                    PlayOneShot(tag, true, false);
                }

                // A failed mix still records a result, with the failure flag set, for the stage
                // before the current one.
                currentResult = dataSO.GetResult(dataSO.Stage - 1, true);
            }
        }

        /// <summary>
        /// Out-of-range indices count as no match, which is how the index - 1 check at Stage 0 or 1
        /// returns false safely.
        /// </summary>
        public bool CompareAgainstTarget(int compoundIndex)
        {
            if (compoundIndex >= 0 && compoundIndex < targetCompoundsCache.Count)
            {
                return CheckConcoctionAgainstTarget(targetCompoundsCache[compoundIndex]);
            }

            return false;
        }

        /// <summary>
        /// Stage goes back to 1, the brew is rebuilt from the first target, and the music returns
        /// to loop level 1.
        /// </summary>
        public void ResetConcoction()
        {
            dataSO.Stage = 1;
            currentResult = eEncounterStageResult.RoundLose;

            SetConcoctionSolution();

            PlayDynamicMusic(dataSO.Stage);
        }

        /// <summary>
        /// The brew becomes a new Ingredient built from target Stage - 1, which is the compound the
        /// current stage starts from.
        /// </summary>
        private void SetConcoctionSolution()
        {
            int index = dataSO.Stage - 1;
            dataSO.Concoction = new Ingredient(targetCompoundsCache[index]);
        }

        /// <summary>
        /// Deferred, like every other resolution. If a later ResolveRound call happens before
        /// LateUpdate, it replaces this one.
        /// </summary>
        public void ThrowConcoction()
        {
            ResolveRound(currentResult);
        }

        public void RecallConcoction()
        {
        }

        public void CloseDiscoveryUI()
        {
        }

        /// <summary>
        /// Only the returned mismatch count is compared against the tolerance.
        /// </summary>
        private bool CheckConcoctionAgainstTarget(Ingredient target)
        {
            int maxPotencyDelta = target.GetSumTotalPotency();
            int outPointsMismatch = 0;

            int pointsMismatch = dataSO.Concoction.NumPointsOffMatch(target, ref outPointsMismatch);
            return pointsMismatch <= PotencyPointsWiggleRoom; 
        }

        /// <summary>
        /// Caps each effect at 1 and leaves lower values, including negatives, unchanged. For
        /// example, {3, 0, -2, 1} becomes {1, 0, -2, 1}.
        /// </summary>
        private Potency MinimisePotencies(Ingredient ing)
        {
            Potency minimisedPotency = new Potency();
            for (int i = 0; i < minimisedPotency.Effects.Length; ++i)
            {
                minimisedPotency.Effects[i] = Mathf.Min(1, ing.Potency.Effects[i]);
            }
            return minimisedPotency;
        }

        /// <summary>
        /// Empties the brew's potency without changing Stage, and returns the music to level 1.
        /// </summary>
        public void ClearCrucible()
        {
            dataSO.Concoction.ResetPotency();
            PlayDynamicMusic(1);

        }

        /// <summary>
        /// Running out of time reports RoundLose_RouteB, but only in timed rounds.
        /// </summary>
        private void TimeOver()
        {
            if (roundIsTimed)
            {
                ResolveRound(eEncounterStageResult.RoundLose_RouteB);
            }
        }

        private void VerifyPotion()
        {
        }

        /// <summary>
        /// Only records the result. ProcessRoundResolution handles it after the frame's Update work
        /// is done.
        /// </summary>
        private void ResolveRound(eEncounterStageResult result)
        {
            resultPending = result;
        }

        private bool ProcessRoundResolution()
        {
            if (resultPending != eEncounterStageResult.INVALID)
            {
                // The round is torn down, with UI, music, conversations and the listener, before
                // the callback, and the pending result is cleared afterward. Returns true only
                // when a result was handled.
                EndRound();

                Debug.LogFormat("Stage {0} ended with result {1}", name, resultPending.ToString());

                FireSequenceResultCallback(resultPending);

                resultPending = eEncounterStageResult.INVALID;

                return true;
            }
            return false;
        }

        #endregion Potion Stage Input

        #region Round Lifetime

        /// <summary>
        /// Registers for button events, sets up the timer, shows the UI and plays the opening line
        /// for a new round.
        /// </summary>
        public void BeginRound()
        {
            // take over player input
            PotionEventManager.RegisterListener(this);

            // round is timed if time per round is greater than 0
            roundIsTimed = dataSO.data.timePerRound > 0f;

            // Untimed rounds use float.MaxValue as the start time.
            if (roundIsTimed)
                startTime = dataSO.data.timePerRound;
            else
                startTime = float.MaxValue;

            timeRemaining = startTime;
            lastTimeRemaining = startTime;

            gameOn = true;

            int fightWon = 0;
            Director.GetBlackboardValue("FightWon", ref fightWon);
            helpWithPotions = (fightWon == 1);

            // show ui
            Singleton<HUD>.Instance.PotionsUI.gameObject.SetActive(true);

            AkSoundEngine.PostEvent(AkEventId.PLAY_POTIONS_APPEAR, gameObject);

            // Not forced, but the cooldown starts at -1, so this line is not blocked on the first
            // round.
            string tag = helpWithPotions ? "RoundStartWithHelp" : "RoundStartNoHelp";
            PlayOneShot(tag, true, /*forcePlay*/false);

            // The order matters: the reset randomises general advice to 4 to 6 s, and the next
            // line then replaces that with the longer round-start delay.
            ResetAdviceTimers();

            generalAdviceDelayTimer = roundStartGeneralAdviceDelay;
        }

        /// <summary>
        /// Random.Range with float arguments returns a value between the min and max delays, both
        /// included.
        /// </summary>
        private void ResetAdviceTimers()
        {
            generalAdviceDelayTimer = Random.Range((float)minGeneralAdviceDelay, (float)maxGeneralAdviceDelay);
            examinationAdviceAvailableDelayTimer = sinceLastExaminationAdviceDelay;
        }

        /// <summary>
        /// Stops the round: the countdown halts, music and UI shut down, both configured
        /// conversations are closed, and button events stop reaching this stage. Missing
        /// conversation configs are skipped.
        /// </summary>
        public void EndRound()
        {
            gameOn = false;

            StopDynamicMusic();

            // hide ui
            Singleton<HUD>.Instance.PotionsUI.gameObject.SetActive(false);

            AkSoundEngine.PostEvent(AkEventId.PLAY_POTIONS_CLOSE, gameObject);

            // close any conversation
            EndConversation(dataSO?.data?.conversationSO?.Interaction?.Get());
            EndConversation(dataSO?.data?.uninterruptableConversationSO?.Interaction?.Get());

            PotionEventManager.UnregisterListener(this);
        }

        /// <summary>
        /// Returns when no interaction is given.
        /// </summary>
        private void EndConversation(IInteraction convoInteractionInterface)
        {
            if (convoInteractionInterface == null)
                return;

            (convoInteractionInterface as Conversation).TerminateConversation();
        }

        #endregion Round Lifetime

        #region OneShotDialog

        /// <summary>
        /// Looks up the tag's story, plays it through the configured conversation, and starts the
        /// cooldown. When nothing is found, nothing plays and the cooldown is unchanged.
        /// </summary>
        private void PlayOneShot(string tag, bool uninterruptable, bool forcePlay = false)
        {
            // Forced calls ignore the cooldown but still restart it.
            if (!forcePlay && oneShotDelayTimer > 0)
                return;

            Ink.Runtime.Story foundStory = null;
            if (dataSO.GetOneShot(tag, out foundStory))
            {
                IInteraction playableInteractionInterface = dataSO?.data?.conversationSO?.Interaction?.Get();

                // Uninterruptable lines use the uninterruptable conversation when one is
                // configured, and otherwise fall back to the regular conversation.
                if (uninterruptable)
                {
                    if (dataSO?.data?.uninterruptableConversationSO != null)
                        playableInteractionInterface = dataSO?.data?.uninterruptableConversationSO?.Interaction?.Get();
                }

                if (playableInteractionInterface != null)
                {
                    (playableInteractionInterface as Conversation).SetStory(foundStory);
                    (playableInteractionInterface as Conversation).StartConversation(false);
                    playableInteractionInterface.OnCustomStart();
                }

                // The cooldown starts whenever a story was found, even if no conversation was
                // available to play it.
                oneShotDelayTimer = oneShotDelay;
            }
        }

        /// <summary>
        /// Builds a copy of the brew with the hovered ingredient added. If NumPointsOffMatch
        /// reports a value above zero through its ref parameter for that copy, the tag is
        /// SelectionIncorrect. Otherwise, if the copy is fewer points off than the current brew, it
        /// is SelectionCorrect. For example, current 4 and trial 2 gives SelectionCorrect.
        /// </summary>
        private void BuildExaminationAdviceOneShot()
        {
            int brewStage = dataSO.Stage;
            if (brewStage >= targetCompoundsCache.Count)
                brewStage = targetCompoundsCache.Count - 1;

            Ingredient target = targetCompoundsCache[brewStage];
            Potency offBy = target.GetPotencyDifferential(dataSO.Concoction);

            int min = 0;
            int currentPointsMismatch = dataSO.Concoction.NumPointsOffMatch(target, ref min);

            // The copy is built first, so the real concoction is not changed by the trial
            // addition.
            Ingredient possibleConcottion = new Ingredient(dataSO.Concoction);
            possibleConcottion.Add(ingredientUnderExamination);

            int min2 = 0;
            int possiblePointsMismatch = possibleConcottion.NumPointsOffMatch(target, ref min2);

            string result = string.Empty;

            if (min2 > 0)
            {
                result = "SelectionIncorrect";
            }
            else if (possiblePointsMismatch < currentPointsMismatch)
            {
                result = "SelectionCorrect";
            }

            string tag = string.Empty;
            if (string.IsNullOrEmpty(result) == false)
            {
                tag = RandomiseOneshotTagIndex(result);
            }

            PlayOneShot(tag, /*uninterruptable*/false, true);

            // The timers are reset even when the tag is empty.
            ResetAdviceTimers();
        }

        /// <summary>
        /// Select a one-shot advice dialogue based on shuffled available checked potencies
        /// </summary>
        private void BuildAdviceOneShot()
        {
            // Uses the same clamped target index as MixConcoction.
            int brewStage = dataSO.Stage;
            if (brewStage >= targetCompoundsCache.Count)
                brewStage = targetCompoundsCache.Count - 1;

            Ingredient target = targetCompoundsCache[brewStage];
            Potency offBy = target.GetPotencyDifferential(dataSO.Concoction);

            // compute candidates (potencies we need to increase)
            List<ePotencyEffects> candidates = new List<ePotencyEffects>();
            // Candidates are the effects where the target-minus-brew differential is positive.
            for (int i = 0; i < offBy.Effects.Length; ++i)
            {
                if (offBy.Effects[i] > 0)
                    candidates.Add((ePotencyEffects)i);
            }

            // The list is shuffled by sorting on random keys and the first entry is taken. Effects
            // outside the four cases give an empty prefix, which produces an empty tag.
            if (candidates.Count > 0)
            {
                // take random ordering of candidates
                candidates = candidates.OrderBy(x => Random.Range(0, 1000)).ToList();

                // Pick one out of all the candidates
                string tagPrefix = string.Empty;
                switch (candidates[0])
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
                PlayOneShot(tag, /*uninterruptable*/false, /*forcePlay*/false);

                ResetAdviceTimers();
            }
        }

        /// <summary>
        /// Picks a variant between 1 and maxNumOneShotVariations - 1, because the upper bound of
        /// the integer Random.Range is excluded. It rejects the last index used and any tag without
        /// a one-shot. For example, with a maximum of 4 and a last index of 2, only 1 or 3 can be
        /// chosen.
        /// </summary>
        private string RandomiseOneshotTagIndex(string tagPrefix)
        {
            int worstCaseFallbackIndex = 1;
            int attempts = 100; // potential for long time, but the selection of concretions is pretty small
            string tag = string.Empty;

            if (string.IsNullOrEmpty(tagPrefix))
                return tag;

            do
            {
                --attempts;
                int index = Random.Range(1, dataSO.data.maxNumOneShotVariations);
                tag = tagPrefix + index;

                if ( index == lastAdviceIndex || dataSO.HaveOneShot(tag) == false )
                {
                    tag = string.Empty;
                }
                else
                {
                    lastAdviceIndex = index;
                }
            }
            while ( attempts > 0 && string.IsNullOrEmpty(tag) );

            // After 100 failed tries, it falls back to variant 1, even if that was the last index
            // or does not exist.
            if (string.IsNullOrEmpty(tag))
                tag = tagPrefix + worstCaseFallbackIndex; // force worst case

            return tag;
        }

        #endregion OneShotDialog
    }
}

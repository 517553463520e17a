/*
 * Runs a scripted one-on-one fight between a hero and an antagonist by driving their Animator
 * triggers from a small per-participant state machine. RestartCombat configures the fight from the
 * cached config data: it locks both actors, swaps controllers, resets health, sets the cameras and
 * enables the prompt UI. Each Update then applies any queued fight state and checks for an ending,
 * and once the start delay has run out it handles queued animation cues and steps the hero and
 * antagonist decisions. Each antagonist attack leads to a combat prompt, and the player's answer
 * becomes a round result that turns into health loss. Health values pick the fight stage through
 * authored markers, and stage changes fire audio events; Win, Lose or Draw shuts combat down and
 * notifies FightDone subscribers.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

///////////////////////////////////////////////////////////////////////////////

namespace fenlarix.rip
{
    // helper class to handle FightChoreographer...choreography
    public class FightChoreographer : MonoBehaviour
    {
        /// <summary>
        /// Logic state for each participant, advanced by DecideHeroPlay and DecideAntagonistPlay.
        /// It is kept apart from the Animator state, which those methods poll to know when an
        /// animation has reached Idle or Dead.
        /// </summary>
        private enum eParticipantState
        {
            Waiting,
            Idle,
            BeginAttack,
            Attack,
            Strike,
            TakeHit,
            Reset,
            Dying,
            Dead,
            Happy
        };

        /// <summary>
        /// Outcome of the player's response to the current antagonist attack. It stays Pending
        /// until a prompt reports a choice or a timeout.
        /// </summary>
        private enum eCombatRoundResult
        {
            Pending,
            HeroDodgeLeft,
            HeroDodgeRight,
            HeroStrike,
            HeroTakesHit
        };

        /// <summary>
        /// Antagonist attack location. Its integer value (Altar 0, Balcony 1) is written to the
        /// Animator "currentSubState" parameter by UpdateAntagonistBaseLocation.
        /// </summary>
        private enum eLocation
        {
            Altar,
            Balcony //Upper
        }

        /// <summary>
        /// Length of the QTE prompt array. GatherCombatPrompts indexes the array by each prompt's
        /// promptType, so those type values must fall within 0 to 2.
        /// </summary>
        private const int QTEPromptTypeCount = 3;

        [SerializeField] private EntitySO antagonistESO;
        [SerializeField] private Transform antagonistMark;
        [SerializeField] private EntitySO heroESO;
        [SerializeField] private Transform heroMark;

        [SerializeField] private int heroStartHealth = 3;
        [SerializeField] private int antagonistStartHealth = 5;
        [SerializeField] private int dodgesRemainingUntilDrawGame = -1;
        [SerializeField] private double startDelay;

        [SerializeField] private ePromptType promptType;

        [SerializeField] private TriggerAKEventData combatStage1AKEvent;
        [SerializeField] private TriggerAKEventData combatStage2AKEvent;
        [SerializeField] private TriggerAKEventData combatStage3AKEvent;
        [SerializeField] private TriggerAKEventData combatStageWinAKEvent;
        [SerializeField] private TriggerAKEventData combatStageLoseAKEvent;
        [SerializeField] private TriggerAKEventData combatStageDrawAKEvent;
        [SerializeField] private Interaction triggerOnWin;
        [SerializeField] private Interaction triggerOnLose;

        [SerializeField] private bool useFades = true;

        /// <summary>
        /// Config asset. Initialise stores its data in dataCache, and the fight logic reads every
        /// setting from that cache: actors, health, cameras, prompt type, audio events and stage
        /// markers. With no asset, dataCache stays null and ConfigureFight returns early.
        /// </summary>
        [SerializeField] private EncounterStageConfigDataCombatSO dataSO;
        private EncounterStageConfigDataCombat dataCache = null;

        /// <summary>
        /// Screen target that Attack_Hit QTE prompts track. It is looked up by name in
        /// GatherCombatPrompts, and while it is null ShowQTECombatPrompt activates no prompt at
        /// all.
        /// </summary>
        private GameObject combatTargetNode;
        /// <summary>
        /// Camera that was active when combat started, recorded only if cacheCameraOnCombatStart is
        /// set. ShutDownCombat restores it when revertCameraOnCombatEnd is set and falls back to
        /// the main camera if it is null.
        /// </summary>
        private Camera cachedCam;

        // For Write-QTEP/QTEC
        private CombatPrompt[] QTECombatPrompts;
        /// <summary>
        /// Prompt chosen for the current round. PollQTEPrompt reads its state, and a null value
        /// counts as Inactive, which keeps the round result Pending.
        /// </summary>
        private CombatPrompt currentQTECombatPromptInPlay;

        // for Write-ARP/ARC
        private CombatPromptActiveReload activeReloadCombatPrompt;

        /// <summary>
        /// Shared by both prompt paths: QTE polling and the ActiveReload callback write it, while
        /// JudgeAntagonistAttack and ExecuteSyncAnim read it. It goes back to Pending when each
        /// attack begins and whenever a prompt is reset.
        /// </summary>
        private eCombatRoundResult combatRoundResult;

        // these two variables are for handling the Fight State changes
        private eFightState fightState;
        /// <summary>
        /// Pending fight state. SetFightState writes it, and ApplyFightState copies it into
        /// fightState at the start of the next Update, so a requested change only takes effect one
        /// frame later.
        /// </summary>
        private eFightState queuedFightState;

        // for keeping track of music state
        private eFightState musicState;

        private eParticipantState heroState;
        private eParticipantState antagonistState;
        /// <summary>
        /// Seconds left before the idle antagonist attacks. Entering Idle sets it to a random value
        /// between 0.5 and 2.0, and the attack begins on the frame it reaches zero or below.
        /// </summary>
        private float antagonistAttackTimer;

        /// <summary>
        /// Animation cues queued by OnTimedEvent or PairedAnimCueTriggered. ExecuteSyncAnim
        /// consumes them in one batch per frame once the start delay is over.
        /// </summary>
        private List<AnimSyncNotification> syncRequests = new List<AnimSyncNotification>();

        private PairedAnim[] participants = new PairedAnim[3];
        private PairedAnim antagonist, hero;

        /// <summary>
        /// Number of attacks begun since ConfigureFight. It is logged each round and passed to the
        /// ActiveReload prompt when that prompt is shown.
        /// </summary>
        private int fightRoundCounter;

        /// <summary>
        /// Seconds to wait before cues and decisions run. ConfigureFight sets it from startDelay
        /// and Update counts it down; a value of zero or less means no wait.
        /// </summary>
        private double delayTimer = -1;
        /// <summary>
        /// Slot 0 is hero health and slot 1 is antagonist health. Slot 2 starts as the dodge count
        /// before a draw. TakeHit indexes the array by eParticipants, and the stage markers index
        /// it by their Participant.
        /// </summary>
        private int[] health;
        /// <summary>
        /// Gate for Update. ConfigureFight sets it as its last step, and ShutDownCombat clears it.
        /// </summary>
        private bool running = false;
        /// <summary>
        /// True only when dodgesRemainingUntilDrawGame is above zero. While it is false, a Referee
        /// hit leaves the counter slot untouched.
        /// </summary>
        private bool combatCanEndInDraw = false;
        private TimedEventProcessor timedEventProcessor;
        /// <summary>
        /// True when the config has timedEventData. In that case the TimedEventProcessor drives HUD
        /// prompts and cues, and PairedAnimCueTriggered and AnimEventShowHUD ignore their calls so
        /// that nothing fires twice.
        /// </summary>
        private bool usingTimedEvents = false;

        // User can subscribe to this.
        private event FightChoreographerDoneCallback FightDone;

        /// <summary>
        /// Initialise does nothing without an assigned asset, in which case SetData can supply one
        /// later.
        /// </summary>
        private void Awake()
        {
            Initialise();
        }

        public void OnAwake()
        {
        }

        public void OnInitialise()
        {
        }

        public void OnStart()
        {
        }

        /// <summary>
        /// Update applies the queued state before checking for an ending, so a result requested
        /// last frame is seen this frame. The countdown runs before its own check, so decisions
        /// start on the frame the timer crosses zero. For example, a startDelay of 1.5 holds cues
        /// and decisions for about 1.5 seconds, and a delay of 0 lets them run on the first frame.
        /// </summary>
        private void Update()
        {
            if (!running)
                return; // let's do nothing if we've never been enabled!

            HACK_shortcutKeys();

            ApplyFightState();
            ProcessGameEnd();

            if (delayTimer > 0)
                delayTimer -= Time.deltaTime;

            if (delayTimer <= 0)
            {
                ExecuteSyncAnim();
                DecideHeroPlay();
                DecideAntagonistPlay();
            }
        }

        // watch for fight endings and take appropriate action
        private void ProcessGameEnd()
        {
            // Only states declared from Lose to Complete in eFightState are handled, so each case
            // below must fall inside that declared range to be reached.
            if ((fightState >= eFightState.Lose) && (fightState <= eFightState.Complete))
            {
                switch (fightState)
                {
                    // Lose waits until DecideHeroPlay has moved the hero to Dead, which only
                    // happens after the Animator reaches its "Dead" state. This lets the death
                    // animation play out before shutdown.
                    case eFightState.Lose:
                        // is the hero animation off the losing animation?
                        if (heroState == eParticipantState.Dead)
                        {
                            ShutDownCombat();
                            // forceOverride is required here because SetFightState drops unforced
                            // requests once the queued state lies from Lose to Complete.
                            SetFightState(eFightState.Complete, true);

                            OnFightDone(eEncounterStageResult.RoundLose);
                        }
                        break;

                    // Draw has no animation to wait for, so it ends on the first frame it is seen.
                    case eFightState.Draw:
                        ShutDownCombat();
                        SetFightState(eFightState.Complete, true);

                        OnFightDone(eEncounterStageResult.RoundDraw);

                        break;

                    case eFightState.Win:
                        // is the antagonist animation off the losing animation?
                    {
                        // Mirrors Lose: shutdown waits until the antagonist's Dying state has
                        // reached the Animator's "Dead" state.
                        if (antagonistState == eParticipantState.Dead)
                        {
                            ShutDownCombat();
                            CombatCompleted();
                            SetFightState(eFightState.Complete, true);

                            OnFightDone(eEncounterStageResult.RoundWin);
                        }
                    }
                    break;
                    
                    case eFightState.Complete:
                        if (dataCache.useFades == false)
                        {
                        }
                        else
                        {
                            // wait for fades to be complete
                            if(true == dataCache.useFades && FadeOut.Instance.IsFading() == false)
                            {
                            }
                        }
                        break;

                    // Shutdown waits until the screen fade has finished.
                    case eFightState.FadeOut:
                        // once fadeout has ended, do the shut down
                        if(FadeOut.Instance.IsFading() == false)
                        {
                            ShutDownCombat();
                        }
                        break;
                }
            }
        }


        public void CombatCompleted()
        {
        }

        /// <summary>
        /// Reverses ConfigureFight. It unlocks the Combat config on both actors, marks them as
        /// supporting actors, re-establishes the leader, restores the camera, fades in, stops
        /// Update and disables the ActiveReload prompt. It never raises FightDone itself.
        /// </summary>
        private void ShutDownCombat()
        {
            ActorList actorList = Singleton<ActorList>.Instance;
            if (actorList)
            {
                actorList.UpdateActorCharacterConfig(dataCache.heroESO, ActorConfig.Combat, CharacterConfig.Action.Unlock, false);
                actorList.UpdateActorCharacterConfig(dataCache.antagonistESO, ActorConfig.Combat, CharacterConfig.Action.Unlock, false);
                actorList.UpdateActorCharacterConfig(dataCache.heroESO, ActorConfig.SupportingActor, CharacterConfig.Action.Set, false);
                actorList.UpdateActorCharacterConfig(dataCache.antagonistESO, ActorConfig.SupportingActor, CharacterConfig.Action.Set, false);
                actorList.EstablishLeader();
            }

            // put back to the cached camera
            if (dataCache.revertCameraOnCombatEnd == true)
            {
                if(cachedCam != null)
                {
                    SetCamera(cachedCam);
                }
                else
                {
                    SetCameraMain();
                }
            }

            if(true == dataCache.useFades)
            {
                // trigger the next scene fade in
                FadeOut.Instance.TriggerFadeIn(1.0f);
            }

            // From here on Update returns at once until RestartCombat runs ConfigureFight again.
            running = false;
            Close();
        }

        /// <summary>
        /// Only the ActiveReload prompt is disabled here; QTE prompts are left as they are.
        /// </summary>
        private void Close()
        {
            EnableCombatPrompt(false);
        }

        /// <summary>
        /// Runs from Awake and from SetData. dataCache must be set before GatherCombatPrompts and
        /// InitTimedEventProcessor, because both read the prompt type and the timed event data from
        /// it.
        /// </summary>
        private void Initialise()
        {
            if (null != dataSO)
            {
                // Cache the CombatConfigurations once...cannot change during gamePlay.
                dataCache = dataSO.data;

                GatherCombatPrompts();

                InitTimedEventProcessor();

                Close();
            }
        }

        // ConfigureFight
        private void ConfigureFight()
        {
            if (dataSO == null)
            {
                // Not suppossed to happen but don't crash if it does
                return;
            }

            Debug.Log("Configuring Fight...");

            // Find Actors in configured LevelSetup
            ActorList actorList = Singleton<ActorList>.Instance;

            Character currentChar = actorList.GetCharacterOfType(dataCache.heroESO);
            // If no character of this type is found, hero keeps whatever value it held before.
            if (currentChar)
            {
                hero = currentChar.GetComponentInChildren<PairedAnim>();
            }

            currentChar = actorList.GetCharacterOfType(dataCache.antagonistESO);
            if (currentChar)
            {
                antagonist = currentChar.GetComponentInChildren<PairedAnim>();
            }

            // Switch Actors into Combatants:
            // Change camera
            // Move Characters to Start Combat Locations (optionally ensure Grounded)
            // Lock Character Movement
            // activate Combat HUD (Quick Time Events)
            // Unlock Cameras and pan into Position
            // Wait for Delay
            // Call States in

            actorList.UpdateActorCharacterConfig(dataCache.heroESO, ActorConfig.Combat, CharacterConfig.Action.Lock, false);
            actorList.UpdateActorCharacterConfig(dataCache.antagonistESO, ActorConfig.Combat, CharacterConfig.Action.Lock, false);

            // The controller is replaced before the Rebind further down, so the rebind and the
            // parameter setup work on the new controller.
            if (dataCache.heroAnimController != null)
            {
                var setAnimData = new AnimatorData
                {
                    Entity = dataCache.heroESO,
                    Controller = dataCache.heroAnimController
                };

                SetAnimator.SetRuntimeController(setAnimData, hero.gameObject);
            }

            if (dataCache.antagonistAnimController != null)
            {
                var setAnimData = new AnimatorData
                {
                    Entity = dataCache.antagonistESO,
                    Controller = dataCache.antagonistAnimController
                };

                SetAnimator.SetRuntimeController(setAnimData, antagonist.gameObject);
            }

            if (antagonist != null)
            {
                participants[1] = antagonist;
                antagonist.RegisterFightChoreographer(this);
            }

            if (hero != null)
            {
                participants[0] = antagonist;
                hero.RegisterFightChoreographer(this);
            }

            // Example: hero 3, antagonist 5 and dodges 4 gives {3, 5, 4}, with draws enabled. With
            // the inspector default of -1 dodges, draws are off.
            health = new int[3] { dataCache.heroStartHealth,
                                  dataCache.antagonistStartHealth,
                                  dataCache.dodgesRemainingUntilDrawGame};

            combatCanEndInDraw = dataCache.dodgesRemainingUntilDrawGame > 0;

            delayTimer = dataCache.startDelay;
            combatRoundResult = eCombatRoundResult.Pending;

            // Forced so it replaces an ending state (Lose to Complete) left over from an earlier
            // fight. musicState is matched to it so that Inactive triggers no audio event.
            SetFightState(eFightState.Inactive, true);
            musicState = fightState;

            heroState = eParticipantState.Waiting;
            antagonistState = eParticipantState.Waiting;
            antagonistAttackTimer = 0.0f;
            syncRequests.Clear();

            fightRoundCounter = 0;

            EnableCombatPrompt(true);

            // Rebind returns each Animator to its default state and parameters, which lets a
            // restarted fight begin cleanly. It runs before ProcessAnimatorInit so the authored
            // initial values are not wiped.
            Animator anim = antagonist.GetComponent<Animator>();
            if (anim == null) { }
            else { anim.Rebind(); }

            Animator herAnim = hero.GetComponent<Animator>();
            if (herAnim == null) { }
            else { herAnim.Rebind(); }

            ProcessAnimatorInit(anim, eParticipant.Antagonist);
            ProcessAnimatorInit(herAnim, eParticipant.Hero);

            // Resetting the prompt also sets combatRoundResult back to Pending.
            ResetCombatPrompt();
            EnableCombatPrompt(true);

            //Set up the specified camera to use during combat
            CameraDirector director = CameraDirector.director;

            // record existing?
            cachedCam = null;

            if (dataCache.cacheCameraOnCombatStart == true)
            {
                cachedCam = director.activeCamera;
            }

            // A null camera setting, or one with no instance, leaves the active camera unchanged.
            SetCamera(dataCache.defaultCamera);

            if (dataCache.useFades == true)
            {
                // trigger the next scene fade in
                FadeOut.Instance.TriggerFadeIn(1.0f);
            }

            RepositionActor(hero.gameObject, dataCache.heroMarkerSO);
            RepositionActor(antagonist.gameObject, dataCache.antagonistMarkerSO);

            running = true;
        }

        /// <summary>
        /// Applies the authored parameters whose participant matches. Values are stored as strings
        /// and parsed with the invariant culture, so "0.5" becomes 0.5f in any locale. bool.Parse
        /// accepts "true" or "True". A malformed value throws FormatException, which aborts
        /// ConfigureFight before running is set.
        /// </summary>
        private void ProcessAnimatorInit(Animator animator, eParticipant participant)
        {
            if (null == animator)
                return;

            if (dataCache.animatorInitialiseList == null)
                return;

            foreach (var item in dataCache.animatorInitialiseList)
            {
                if (item.participant == participant)
                {
                    switch (item.type)
                    {
                        case eAnimatorParameterType.Float: // Process a Float 
                            var floatVal = float.Parse(item.value, CultureInfo.InvariantCulture);
                            animator.SetFloat(item.parameterName, floatVal);

                            break;

                        case eAnimatorParameterType.Int: // Process an Int
                            var intVal = int.Parse(item.value, CultureInfo.InvariantCulture);
                            animator.SetInteger(item.parameterName, intVal);

                            break;

                        case eAnimatorParameterType.Bool: // Process a Bool
                            var boolVal = bool.Parse(item.value);
                            animator.SetBool(item.parameterName, boolVal);

                            break;

                        // Triggers take no value, so item.value is ignored for them.
                        case eAnimatorParameterType.Trigger: // Process a Trigger
                            animator.SetTrigger(item.parameterName);

                            break;

                        default:
                            // do nothing
                            break;

                    }
                }
            }
        }

        /// <summary>
        /// Moves the actor only when both the actor and the marker exist, using Unity's object
        /// truth test.
        /// </summary>
        private void RepositionActor(GameObject actor, MarkerSO mark)
        {
            if (actor && mark)
            {
                TeleportInteraction.TeleportObject(actor, mark.position, mark.rotation);
            }
        }

        /// <summary>
        /// Restarts combat unconditionally and always reports activation.
        /// </summary>
        private bool CheckForActivation()
        {
            RestartCombat();

            return true;
        }

        /// <summary>
        /// Hits count only while a stage from Active_Stage1 to Active_Stage4 is active, so a hit
        /// after the fight has ended changes nothing. Example: a hero hit during Stage1 lowers
        /// health[0] from 3 to 2, and the stage is then recomputed from the markers.
        /// </summary>
        private void TakeHit(eParticipants whoTakesHit)
        {
            if (isFightActive())
            {
                // Referee hits stand for dodges; they lower the draw counter only when draws are
                // enabled, while hero and antagonist hits always lower health.
                if ((whoTakesHit != eParticipants.Referee) || (combatCanEndInDraw == true))
                {
                    health[(int)whoTakesHit]--;
                }

                if (combatCanEndInDraw == true)
                {
                    Debug.LogFormat("{0} takes hit! HERO HEALTH: {1}, ANTAGONIST HEALTH {2}, DODGES REMAINING {3}",
                                    whoTakesHit.ToString(), health[0], health[1], health[2]);
                }
                else
                {
                    Debug.LogFormat("{0} takes hit! HERO HEALTH: {1}, ANTAGONIST HEALTH {2}",
                                    whoTakesHit.ToString(), health[0], health[1]);
                }

                EstablishFightStateFromParticipantHealth();
            }
        }

        // Step 1 of state change, request a state change, see ApplyFightState()
        private void SetFightState(eFightState newState, bool forceOverride = false)
        {
            Debug.Log("SetFightState request: QueuedFightState=" + fightState.ToString() + ", NewState=" + newState.ToString() + ", forceOverride=" + forceOverride.ToString());
            bool setState = forceOverride;

            if (!forceOverride)
            {
                // this the bit that removes any chance of unnecessary changes of state hereonin once fight ends.
                if ((queuedFightState < eFightState.Lose) || (queuedFightState > eFightState.Complete))
                    setState = true;
            }

            if (setState)
            {
                queuedFightState = newState;
            }
        }

        // Step 2 of state change, check to see if any new state is pending, and support it, see SetFightState()
        private void ApplyFightState()
        {
            if (fightState != queuedFightState)
            {
                fightState = queuedFightState;
                UpdateMusic();
            }
        }

        /// <summary>
        /// Fires the audio event for the new stage once per change. States without a case, such as
        /// Inactive, Active_Stage4 or Complete, still update musicState but trigger nothing.
        /// </summary>
        private void UpdateMusic()
        {
            // update music as a consequence of a change of fightState
            if (musicState != fightState)
            {
                musicState = fightState;

                switch (musicState)
                {
                    case eFightState.Active_Stage1:
                        TriggerAKStateChange(dataCache.combatStage1AKEvent);
                        break;

                    case eFightState.Active_Stage2:
                        TriggerAKStateChange(dataCache.combatStage2AKEvent);
                        break;

                    case eFightState.Active_Stage3:
                        TriggerAKStateChange(dataCache.combatStage3AKEvent);
                        break;

                    case eFightState.Win:
                        TriggerAKStateChange(dataCache.combatStageWinAKEvent);
                        break;

                    case eFightState.Draw:
                        TriggerAKStateChange(dataCache.combatStageDrawAKEvent);
                        break;

                    case eFightState.Lose:
                        TriggerAKStateChange(dataCache.combatStageLoseAKEvent);
                        break;
                }
            }
        }

        /// <summary>
        /// Posts the configured sound event and, if an RTPC name is set, sets that game parameter.
        /// A null data object or an empty name skips the matching step.
        /// </summary>
        private void TriggerAKStateChange(TriggerAKEventData data)
        {
            if(data == null)
            {
                return;
            }

            AkUnityEventHandler newEvent = data.newEvent;

            // Custom Trigger is a null check and a Trigger call on the Returned object's
            // event handler.
            if (newEvent != null)
            {
                newEvent.CustomTrigger();
            }

            if (string.IsNullOrEmpty(data.RTPCName) == false)
            {
                AkSoundEngine.SetRTPCValue(data.RTPCName, data.RTPCValue);
            }
        }

        /// <summary>
        /// Relies on Active_Stage1 to Active_Stage4 being declared in a contiguous block of
        /// eFightState.
        /// </summary>
        private bool isFightActive()
        {
            return (fightState >= eFightState.Active_Stage1) && (fightState <= eFightState.Active_Stage4);
        }

        ////////////////////////////////////////////////////////////////////////////////////////////////
        // HACK
        private void HACK_shortcutKeys()
        {
            // HACK: Hero<->Enemy kill shortuct...can't reload module 1 now
            if (Input.GetKeyDown(KeyCode.Space))
            {
                if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                {
                    Debug.Log("FightChoreographer: 'Shift+Space' pressed. Skipping Combat...");
                    SetFightState(eFightState.Win);
                    InstructAntagonist(eParticipantState.Dead);
                    InstructHero(eParticipantState.Happy);
                }
            }
        }

        ////////////////////////////////////////////////////////////////////////////////////////////////
        // AI ROUTINES

        // AI Routine for Hero, control animation state for Hero
        private void DecideHeroPlay()
        {
            switch (heroState)
            {
                case eParticipantState.Waiting:
                case eParticipantState.Idle:
                    // Lose only marks the hero as Dying; the death animation itself is started by
                    // the FallOver cue, and the Dying case waits for the Animator to reach "Dead".
                    if (fightState == eFightState.Lose)
                    {
                        InstructHero(eParticipantState.Dying);
                    }
                    else if (fightState == eFightState.Win)
                    {
                        InstructHero(eParticipantState.Happy);
                        TriggerAnimState(hero, "Trigger_Happy");
                    }
                    else if (IsParticipantInAnimState(hero, "Idle"))      // Game logic wait for Idle
                    {
                        InstructHero(eParticipantState.Idle);
                    }

                    break;


                case eParticipantState.Reset:
                    InstructHero(eParticipantState.Waiting);
                    break;


                case eParticipantState.Happy:
                    break;

                case eParticipantState.Dying:
                    // has Hero wound down into "dead" state?
                    if(IsParticipantInAnimState(hero, "Dead"))
                    {
                        InstructHero(eParticipantState.Dead);
                    }
                    break;
                case eParticipantState.Dead:
                    break;

                default:
                    InstructHero(eParticipantState.Reset);
                    break;

            }
        }

        // AI Routine for Antagonist, control animation state for Antagonist
        private void DecideAntagonistPlay()
        {
            switch (antagonistState)
            {
                case eParticipantState.Waiting:
                    if (fightState == eFightState.Lose)
                    {
                        InstructAntagonist(eParticipantState.Happy);
                        TriggerAnimState(antagonist, "Trigger_Happy");
                    }
                    else if(fightState == eFightState.Win)
                    {
                        InstructAntagonist(eParticipantState.Dying);
                        TriggerAnimState(antagonist, "Trigger_Dead");
                        TriggerAnimState(hero, "Trigger_Happy");
                    }
                    else
                        InstructAntagonist(eParticipantState.Idle);

     
                    break;

                case eParticipantState.Idle:
                    antagonistAttackTimer -= Time.deltaTime;

                    if (antagonistAttackTimer <= 0)
                    {
                        combatRoundResult = eCombatRoundResult.Pending;
                        InstructAntagonist(eParticipantState.BeginAttack);

                        // At health 1 or below the antagonist uses its final attack. Otherwise the
                        // int overload of Random.Range excludes its upper bound and returns 0 or
                        // 1, choosing Attack1 or Attack2.
                        if (health[1] <= 1)
                        {
                            TriggerAnimState(antagonist, "Trigger_AttackFinal");
                        }
                        else
                        {
                            string[] attacks = { "Trigger_Attack1", "Trigger_Attack2" };
                            var index = UnityEngine.Random.Range(0, attacks.Length);
                            TriggerAnimState(antagonist, attacks[index]);
                        }

                        // Restarts the timed sequence for this attack; that sequence later shows
                        // the HUD and queues sync cues.
                        TriggerAnimState(hero, "Trigger_Anticipate");
                        StartTimedEventProcessor();

                    }
                    break;

                case eParticipantState.BeginAttack:
                    // The result of this check is not used; the antagonist moves to Attack either
                    // way.
                    IsParticipantInAttackAnimState(antagonist);

                    InstructAntagonist(eParticipantState.Attack);

                    fightRoundCounter++;

                    string txt = string.Format("FIGHT ROUND # {0}", fightRoundCounter);
                    Debug.Log(txt);

                    break;

                case eParticipantState.Attack:  // should be incorporated into BeginAttack
                    // Only QTE needs polling, and only until a result appears. The ActiveReload
                    // prompt sets combatRoundResult through its callback instead.
                    if ((dataCache.promptType == ePromptType.QTE) && (combatRoundResult == eCombatRoundResult.Pending))
                    {
                        combatRoundResult = PollQTEPrompt();
                    }
                    // Runs every frame in Attack. While the result is Pending nothing happens and
                    // the antagonist stays in Attack.
                    JudgeAntagonistAttack();
                    break;

                case eParticipantState.TakeHit:
                    InstructAntagonist(eParticipantState.Reset);

                    break;

                case eParticipantState.Strike:
                    InstructAntagonist(eParticipantState.Reset);
                    break;

                case eParticipantState.Reset:
                    // is Antagonist mid-animation?
                    if (IsParticipantInAnimState(antagonist, "Idle") || IsParticipantInAnimState(antagonist, "Dead"))
                    {
                        InstructAntagonist(eParticipantState.Waiting);
                    }

                    break;
                case eParticipantState.Happy:
                    break;


                case eParticipantState.Dying:
                    // has antagonist wound down into "dead" state?
                    if(IsParticipantInAnimState(antagonist, "Dead"))
                    {
                        InstructAntagonist(eParticipantState.Dead);
                    }
                    break;
                case eParticipantState.Dead:
                    break;
            }
        }

        /// <summary>
        /// Each result other than Pending moves the antagonist out of Attack, so a result is
        /// applied only once per attack.
        /// </summary>
        private void JudgeAntagonistAttack()
        {
            // check human response to attack...hero
            switch (combatRoundResult)
            {
                case eCombatRoundResult.Pending:
                    // human player still undecided on their response to this attack
                    break;

                case eCombatRoundResult.HeroStrike:
                    // The hit is applied first, so the check below sees the new health. Example: 2
                    // falls to 1 and plays TakeHit, while 1 falls to 0 and plays FatalBlow.
                    TakeHit(eParticipants.Antagonist);
                    InstructAntagonist(eParticipantState.TakeHit);

                    if (health[1] >= 1)
                    {
                        TriggerAnimState(antagonist, "Trigger_TakeHit");
                    }
                    else
                    {
                        TriggerAnimState(antagonist, "Trigger_FatalBlow");
                    }

                    // Any new stage from this hit is only queued at this point, so the location is
                    // chosen from the stage that is still applied.
                    UpdateAntagonistBaseLocation();

                    break;

                case eCombatRoundResult.HeroDodgeLeft:
                case eCombatRoundResult.HeroDodgeRight:
                    {
                        var dodgeString = $"Hero dodged successfully!";
                        Debug.Log(dodgeString);
                                
                        // A dodge counts down the draw counter through the Referee slot.
                        TakeHit(eParticipants.Referee);

                        TriggerAnimState(antagonist, "Trigger_OpponentDodged");
                        InstructAntagonist(eParticipantState.Reset);
                    }
                    break;

                // Only the antagonist state changes here; the hero's hit reaction comes later from
                // the "TakeHit" cue.
                case eCombatRoundResult.HeroTakesHit:
                    TakeHit(eParticipants.Hero);
                    InstructAntagonist(eParticipantState.Strike);
                    break;

                default:
                    break;
            }
        }

        ////////////////////////////////////////////////////////////////////////////////////////////////


        private void GatherCombatPrompts()
        {
            if(dataCache.promptType == ePromptType.QTE)
            {
                QTECombatPrompts = new CombatPrompt[QTEPromptTypeCount];
                CombatPrompt[] prompts = FindObjectsOfType<CombatPrompt>();

                foreach (CombatPrompt combatPrompt in prompts)
                {
                    QTECombatPrompts[(int)combatPrompt.promptType] = combatPrompt;
                }

                // If no object has this name, the node stays null and QTE prompts are never
                // activated.
                combatTargetNode = GameObject.Find("testSpot");
            }
            else if(dataCache.promptType == ePromptType.ActiveReload)
            {
                activeReloadCombatPrompt = FindObjectOfType<CombatPromptActiveReload>();

                if (activeReloadCombatPrompt)
                {
                    activeReloadCombatPrompt.SetEventCallback(ActiveReloadPromptCallback);

                    if(dataSO.data.promptData != null)
                    {
                        activeReloadCombatPrompt.SetUpCombatPrompt(dataSO.data.promptData);
                    }
                }
            }
        }

        private void ResetCombatPrompt()
        {
            if (dataCache.promptType == ePromptType.QTE)
            {
                ResetQTEPrompt();
            }
            else if (dataCache.promptType == ePromptType.ActiveReload)
            {
                ResetActiveReloadCombatPrompt();
            }
        }

        /// <summary>
        /// Resets first, so a prompt that arrives outside an active stage is cleared and never
        /// shown. The duration is passed on to the chosen prompt.
        /// </summary>
        private void ShowCombatPrompt(float duration)
        {
            ResetCombatPrompt();

            if((fightState < eFightState.Active_Stage1) || (fightState > eFightState.Active_Stage4))
            {
                return;
            }

            if(dataCache.promptType == ePromptType.QTE)
            {
                ShowQTECombatPrompt(duration);
            }
            else if (dataCache.promptType == ePromptType.ActiveReload)
            {
                ShowActiveReloadCombatPrompt(duration);
            }
        }

        /// <summary>
        /// Only the ActiveReload prompt can be enabled or disabled; QTE prompts are unaffected.
        /// </summary>
        private void EnableCombatPrompt(bool enable)
        {
            if (activeReloadCombatPrompt)
            {
                activeReloadCombatPrompt.Enable(enable);
            }
        }

        /// <summary>
        /// Clears each QTE prompt, forgets the one in play and sets the round result back to
        /// Pending.
        /// </summary>
        private void ResetQTEPrompt()
        {
            foreach (CombatPrompt prompt in QTECombatPrompts)
            {
                prompt.ResetPrompt();
            }

            currentQTECombatPromptInPlay = null;
            combatRoundResult = eCombatRoundResult.Pending;
        }

        /// <summary>
        /// chance is uniform over 0 to duration. Above 90% of the duration it picks Dodge_Right,
        /// above 80% Dodge_Left, and otherwise Attack_Hit, which gives about 80/10/10. Example with
        /// duration 2: 1.85 gives Dodge_Right, 1.7 gives Dodge_Left and 1.0 gives Attack_Hit. A
        /// duration of 0 always gives Attack_Hit.
        /// </summary>
        private void ShowQTECombatPrompt(float duration)
        {
            int index = (int)eCombatPromptType.Attack_Hit;

            float chance = UnityEngine.Random.Range(0.0f, duration);
            if (chance > (duration * 0.9f))
                index = (int)eCombatPromptType.Dodge_Right;
            else if (chance > (duration * 0.8f))
                index = (int)eCombatPromptType.Dodge_Left;

            // which type of attack prompt to display?
            currentQTECombatPromptInPlay = QTECombatPrompts[index];

            // Dodge prompts also need the target node to exist, even though only Attack_Hit tracks
            // it.
            if ((currentQTECombatPromptInPlay != null) && (combatTargetNode != null))
            {
                if(currentQTECombatPromptInPlay.promptType == eCombatPromptType.Attack_Hit)
                {
                    // suppose to track target node in center of screen
                    currentQTECombatPromptInPlay.SetGameObjectToTrack(combatTargetNode);
                }

                currentQTECombatPromptInPlay.ActivatePrompt(duration);
            }
        }

        /// <summary>
        /// Maps the current prompt's state to a round result. A click gives the outcome that
        /// matches the prompt type, Completed means the hero takes the hit, and anything else stays
        /// Pending.
        /// </summary>
        private eCombatRoundResult PollQTEPrompt()
        {
            eCombatRoundResult result = eCombatRoundResult.Pending;

            eCombatPromptState state = eCombatPromptState.Inactive;
            if (currentQTECombatPromptInPlay != null)
            {
                state = currentQTECombatPromptInPlay.state;
            }

            switch (state)
            {
                case eCombatPromptState.Active:
                    // do nothing but await user input
                    break;

                case eCombatPromptState.Clicked:
                    eCombatPromptType promptType = currentQTECombatPromptInPlay.promptType;

                    if(promptType == eCombatPromptType.Attack_Hit)
                    {
                        result = eCombatRoundResult.HeroStrike;
                    }
                    else if(promptType == eCombatPromptType.Dodge_Left)
                    {
                        result = eCombatRoundResult.HeroDodgeLeft;
                    }
                    else if(promptType == eCombatPromptType.Dodge_Right)
                    {
                        result = eCombatRoundResult.HeroDodgeRight;
                    }
                    break;

                case eCombatPromptState.Completed:
                    result = eCombatRoundResult.HeroTakesHit;
                    break;

                default:
                    break;
            }

            return result;
        }

        // New CombatPrompt ActiveReload methods
        private void ResetActiveReloadCombatPrompt()
        {
            if(activeReloadCombatPrompt)
            {
                activeReloadCombatPrompt.ResetPrompt();
            }

            combatRoundResult = eCombatRoundResult.Pending;
        }

        /// <summary>
        /// The round counter goes to the prompt together with the duration.
        /// </summary>
        private void ShowActiveReloadCombatPrompt(float duration)
        {
            if(activeReloadCombatPrompt)
            {
                activeReloadCombatPrompt.ActivatePrompt(fightRoundCounter, duration);
            }
        }

        // ActiveReloadCallback
        // Callback for when the player selects an option on the ActiveReload timeline.
        // Trigger fight animations based on the player selection.
        private void ActiveReloadPromptCallback(eActiveReloadCombatPromptState state)
        {
            switch (activeReloadCombatPrompt.state)
            {
                case eActiveReloadCombatPromptState.DodgeSelected:

                    // Changed so we can make the timeline trigger animations but leave the actual
                    // damage caused to live in the TimelineSignals as well 
                    // (dodges no longer does damage but animations / timing may be required)
                    if (dataSO.data.useDodgePromptAsStrike == true)
                    {
                        combatRoundResult = eCombatRoundResult.HeroStrike;
                    }
                    else
                    {
                        combatRoundResult = eCombatRoundResult.HeroDodgeLeft;
                    }
                    break;

                case eActiveReloadCombatPromptState.StrikeSelected:
                    combatRoundResult = eCombatRoundResult.HeroStrike;
                    break;

                case eActiveReloadCombatPromptState.MissSelected:
                    combatRoundResult = eCombatRoundResult.HeroTakesHit;
                    break;

                default:
                    break;
            }
        }

        
        ////////////////////////////////////////////////////////////////////////////////////////////////
        // TIMED EVENT ROUTINES (New)
        private void InitTimedEventProcessor()
        {
            if(dataCache == null)
            {
                usingTimedEvents = false;
            }
            else
            {
                usingTimedEvents = dataCache.timedEventData != null;
            }

            if (usingTimedEvents == true)
            {
                if (timedEventProcessor == null)
                {
                    timedEventProcessor = GetComponent<TimedEventProcessor>();

                    if (timedEventProcessor == null)
                    {
                        // create new one
                        timedEventProcessor = gameObject.AddComponent<TimedEventProcessor>();
                    }
                }

                usingTimedEvents = true;
                timedEventProcessor.Register(OnTimedEvent);
                timedEventProcessor.SetData(dataCache?.timedEventData);
                timedEventProcessor.Init();
            }
        }

        /// <summary>
        /// Called at the start of each antagonist attack; it resets the sequence and starts it from
        /// the beginning.
        /// </summary>
        private void StartTimedEventProcessor()
        {
            if (usingTimedEvents == false)
                return;

            if (timedEventProcessor != null)
            {
                timedEventProcessor.Reset();
                timedEventProcessor.StartProcess();
            }
        }

        /// <summary>
        /// A "ShowHUD" event shows the prompt for floatVal seconds. Any other event queues its
        /// stringVal as a sync cue with the hero as instigator, which ExecuteSyncAnim handles on a
        /// later frame.
        /// </summary>
        public void OnTimedEvent(TimedEventData eventData)
        {
            if (eventData?.functionName == "ShowHUD")
            {
                ShowCombatPrompt(eventData.floatVal);
            }
            else
            {
                AnimSyncNotification newEvent = new AnimSyncNotification();
                newEvent.instigator = hero; // still required for other CODE that still runs off this field
                newEvent.cue = eventData.stringVal;
                newEvent.active = true;
                syncRequests.Add(newEvent);
            }
        }
        // END of TIMED EVENT ROUTINES.

        ////////////////////////////////////////////////////////////////////////////////////////////////

        private void TriggerAnimState(PairedAnim actor, string newState)
        {

            Animator anim = actor.GetComponent<Animator>();
            if (anim)
            {
                anim.SetTrigger(newState);
            }
        }

        /// <summary>
        /// Tests the Animator's current state on layer 0 against each listed name and returns true
        /// on the first match.
        /// </summary>
        private bool IsParticipantInAttackAnimState(PairedAnim participant)
        {
            string[] listOfAttacks = { "Attack1", "Atack2", "AttackFinal" };

            Animator anim = participant.GetComponent<Animator>();
            if (anim)
            {
                foreach (string attack in listOfAttacks)
                {
                    if (anim.GetCurrentAnimatorStateInfo(0).IsName(attack))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Matches the current state of layer 0 by name with Animator.IsName; DecideHeroPlay and
        /// DecideAntagonistPlay use it to wait for Idle or Dead.
        /// </summary>
        private bool IsParticipantInAnimState(PairedAnim participant, string state)
        {
            Animator anim = participant.GetComponent<Animator>();
            var animState = anim.GetCurrentAnimatorStateInfo(0);

            return anim && animState.IsName(state);
        }

        private void InstructHero(eParticipantState newState)
        {
            if (newState != heroState)
            {
                heroState = newState;
            }
        }

        /// <summary>
        /// Calls with the current state do nothing, so the attack timer is not rolled again.
        /// Entering Idle rolls a new attack delay, and every real change refreshes the location
        /// parameter.
        /// </summary>
        private void InstructAntagonist(eParticipantState newState)
        {
            if (newState != antagonistState)
            {
                if (newState == eParticipantState.Idle)
                {
                    antagonistAttackTimer = UnityEngine.Random.Range(0.5f, 2.0f);
                }
                antagonistState = newState;

                UpdateAntagonistBaseLocation();
            }
        }

        /// <summary>
        /// Stage1 uses the Altar (0), Stage2 and Stage4 use the Balcony (1), and Stage3 picks
        /// either, since the +1 makes Balcony reachable under the exclusive upper bound. Other
        /// states leave 0, the Altar. The parameter is written only when its value differs.
        /// </summary>
        private void UpdateAntagonistBaseLocation()
        {
            Animator anim = antagonist.GetComponent<Animator>();

            // Random attack location
            int attackStateToUse = 0;

            switch (fightState)
            {
                case eFightState.Active_Stage1:
                    attackStateToUse = (int)eLocation.Altar;
                    break;

                case eFightState.Active_Stage2:
                    attackStateToUse = (int)eLocation.Balcony;
                    break;

                case eFightState.Active_Stage3:
                    attackStateToUse = UnityEngine.Random.Range((int)eLocation.Altar, (int)eLocation.Balcony + 1);
                    break;

                case eFightState.Active_Stage4:
                    attackStateToUse = (int)eLocation.Balcony;
                    break;
            }

            // get current state of antagonist attack location from Animator
            var currentState = anim.GetInteger("currentSubState");

            // only change when needed
            if (currentState != attackStateToUse)
            {
                anim.SetInteger("currentSubState", attackStateToUse);
            }
        }

        private void SynchroniseAnimations()
        {
            Animator anim = antagonist.GetComponent<Animator>();
            AnimatorClipInfo[] currentClipInfo = anim.GetCurrentAnimatorClipInfo(0);

            AnimationEvent[] animationEvents = currentClipInfo[0].clip.events;
            float transitionEventTime = -1.0f;

            // For now...just too simple...we always have this as the first event, but change
            // our strategy when we choose more than 2 attacks and variable round length.
            if (animationEvents.Length > 0)
            {
                transitionEventTime = animationEvents[0].time;
            }

            // animation is cued at this transition event, so signal to update base position?
            if (transitionEventTime >= 0.0f)
            {
            }
        }

        /// <summary>
        /// The queue is copied and cleared before the cues are handled, so any cue queued meanwhile
        /// waits for the next frame. Camera cues switch between the attack and default cameras, and
        /// the other cues fire hero triggers that depend on the round result and the hero's health.
        /// </summary>
        private void ExecuteSyncAnim()
        {
            if (syncRequests.Count == 0)
            {
                return;
            }

            // make a copy of the requests in the Sync List
            List<AnimSyncNotification> requests = new List<AnimSyncNotification>();
            requests.AddRange(syncRequests);

            // clear the list of sync requests
            syncRequests.Clear();

            PairedAnim actor = hero;   // the Actor that initiated the syncing animation request

            foreach (AnimSyncNotification syncRequest in requests)
            {
                // The cue is still handled with a Pending result; a "TakeHit" cue, for example,
                // then plays the hero's hit animation.
                if (combatRoundResult == eCombatRoundResult.Pending)
                {
                    Debug.LogWarningFormat("Have a Sync Request '{0}' but we're still waiting on a result from the CombatPrompt! Check your timings!", syncRequest.cue);
                }

                // case sensitive animation sync triggers
                string triggerCommand = syncRequest.cue;
                string sendTrigger = string.Empty;

                if(triggerCommand == "ReadyAttack")
                {
                    SetCamera(dataCache.attackCamera);
                }

                if(triggerCommand == "AttackDone")
                {
                    SetCamera(dataCache.defaultCamera);
                }

                if (triggerCommand == "TakeHit")
                {
                    // Hits only play when the hero neither dodged nor struck. Example: at health 2
                    // the hit animation plays, but at 0 it does not, and the "FallOver" cue plays
                    // the death instead.
                    switch (combatRoundResult)
                    {
                        case eCombatRoundResult.HeroDodgeLeft:
                        case eCombatRoundResult.HeroDodgeRight:
                        case eCombatRoundResult.HeroStrike:
                            // dont do anything, as we'll be running the full turn.
                            break;

                        default:
                            {
                                if (health[0] >= 1)
                                {
                                    sendTrigger = "Trigger_TakeHit";
                                    actor = hero;
                                    break;
                                }
                            }
                            break;
                    }
                }

                if(triggerCommand == "Dodge")
                {
                    // A "Dodge" cue plays nothing unless the round result is a dodge.
                    if (combatRoundResult == eCombatRoundResult.HeroDodgeLeft)
                    {
                        sendTrigger = "Trigger_DodgeLeft";
                    }
                    else if (combatRoundResult == eCombatRoundResult.HeroDodgeRight)
                    {
                        sendTrigger = "Trigger_DodgeRight";
                    }
                    actor = hero;
                }

                if (triggerCommand == "Attack")
                {
                    if (combatRoundResult == eCombatRoundResult.HeroStrike)
                    {
                        sendTrigger = "Trigger_Attack";
                        actor = hero;
                    }
                }

                if(triggerCommand == "FallOver")
                {
                    if(health[0] <= 0)
                    {
                        sendTrigger = "Trigger_Dead";
                        actor = hero;
                    }
                }

                // Cues that matched nothing leave sendTrigger empty, so no trigger is sent.
                if(sendTrigger != string.Empty)
                {
                    // anim trigger
                    TriggerAnimState(actor, sendTrigger);
                }
            }
        }

        /// <summary>
        /// Entry point for animation cues from PairedAnim. It is ignored while timed events drive
        /// the fight, so cues are not processed twice.
        /// </summary>
        public void PairedAnimCueTriggered(PairedAnim triggeringActor, string cue)
        {
            if(usingTimedEvents == true)
            {
                return;
            }
			
            AnimSyncNotification newEvent = new AnimSyncNotification();
            newEvent.instigator = triggeringActor;
            newEvent.cue = cue;
            newEvent.active = true;
            syncRequests.Add(newEvent);
        }

        public void Command(PairedAnim triggeringActor, string commandString)
        {
        }

        /// <summary>
        /// Animation-event route for showing the prompt; it only runs when no timed events are
        /// configured.
        /// </summary>
        public void AnimEventShowHUD(float duration)
        {
            // This replaced by use of TimedEventProcessor for Fight_Choreographer only for now.
            if (usingTimedEvents == true)
            {
                return;
            }
			
            ShowCombatPrompt(duration);
        }

        /// <summary>
        /// After configuring, the stage is worked out from the new health and applied at once, so
        /// the first Update already sees an active stage and its audio event has fired. The reset
        /// triggers go out last, after the Animators have been rebound.
        /// </summary>
        public void RestartCombat()
        {
            ConfigureFight();
            EstablishFightStateFromParticipantHealth();
            ApplyFightState();

            TriggerAnimState(antagonist, "Trigger_Reset");
            TriggerAnimState(hero, "Trigger_Reset");
        }

        /// <summary>
        /// Null-conditional access turns a missing settings asset or instance into null, which
        /// SetCamera(Camera) ignores.
        /// </summary>
        private void SetCamera(CameraSettingsSO cam)
        {
            SetCamera(cam?.Instance?.Camera);
        }

        /// <summary>
        /// The camera is registered with the director before being made active; nothing happens
        /// without a director.
        /// </summary>
        private void SetCamera(Camera cam)
        {
            if (cam == null)
                return;

            CameraDirector director = CameraDirector.director;
            if (director)
            {
                director.AddCamera(cam);                
                director.SetActiveCamera(cam);
            }
            else
            {
                return;
            }
        }

        private void SetCameraMain()
        {
            CameraDirector director = CameraDirector.director;
            if (director)
            {
                director.SetActiveCameraMain();
            }
        }

        // Using information on participant's health, set a suitable fightState bassed on
        // data authored in the LD Inspector
        private void EstablishFightStateFromParticipantHealth()
        {
            eFightState newFightState = eFightState.Active_Stage1;

            foreach (HealthBasedStageChangeMarker marker in dataCache.stageChangeMarkers)
            {
                if (health[(int)marker.Participant] == marker.Health)
                {
                    if (marker.FightState > newFightState)
                        newFightState = marker.FightState;
                }
            }

            SetFightState(newFightState);
        }

        /// <summary>
        /// Removes the callback before adding it, so registering the same delegate twice leaves
        /// only one subscription.
        /// </summary>
        public void SetFightResultCallback(FightChoreographerDoneCallback callback)
        {
            UnsetFightResultCallback(callback);
            FightDone += callback;
        }

        public void UnsetFightResultCallback(FightChoreographerDoneCallback callback)
        {
            FightDone -= callback;
        }

        /// <summary>
        /// Does nothing when there are no subscribers.
        /// </summary>
        private void OnFightDone(eEncounterStageResult result)
        {
            if (FightDone == null) 
                return; // no one is listening to the fight done event.

            FightDone(result);
        }

        // Added for runtime data setup
        public void SetData(EncounterStageConfigDataCombatSO so)
        {
            dataSO = so;
            Initialise();
        }

        /// <summary>
        /// Ends combat from outside without changing the fight state or raising FightDone.
        /// </summary>
        public void TerminateCombat()
        {
            CombatCompleted();
            ShutDownCombat();
        }
    }
}

/*
 * Drives a branching encounter. At initialisation it walks every stage sequence reachable from the
 * configured head and end routes, compiles each one and builds one EncounterStage child object per
 * sequence. A start through a matching IInteraction callback sets up the HUD and camera, resets
 * the blackboard default and fires the head sequence. Stages report their results to
 * StateCompletedCallback, which picks the next primary sequence and any secondaries, either from
 * the reporting sequence's own routes or, for EncounterEnd results, from the encounter-wide
 * routes. When no primary remains, EndEncounter terminates the stages and restores the HUD and
 * camera. Initialise must run before a start, because FireSequence skips any sequence that has no
 * built stage object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace fenlarix.rip
{
    /// <summary>
    /// Encounter-wide routing: the head sequence, the camera to activate, and the primary and
    /// secondary sequences for each of the four EncounterEnd results, whichever stage reports them.
    /// </summary>
    [Serializable]
    public class EncounterDirectorData
    {
        /// <summary>
        /// Optional. If it, its instance or its camera is null, ActivateEncounterCamera leaves the
        /// camera unchanged.
        /// </summary>
        public CameraSettingsSO encounterCamera = null;
        public StageSequenceSO sequenceHead = null;
        public StageSequenceSO onEndWinBest = null;
        public StageSequenceSO onEndWinIntermediate = null;
        public StageSequenceSO onEndWinWorst = null;
        public StageSequenceSO onEndFailure = null;
        public StageSequenceSO[] onEndWinBestSecondaries = null;
        public StageSequenceSO[] onEndWinIntermediateSecondaries = null;
        public StageSequenceSO[] onEndWinWorstSecondaries = null;
        public StageSequenceSO[] onEndFailureSecondaries = null;
    }

    /// <summary>
    /// Asset holder for the routing data. The director reads it through dataSO.data, so data must
    /// be assigned before Initialise.
    /// </summary>
    [CreateAssetMenu(fileName = "EncounterDirectorData", menuName = "Scriptable Objects/Encounter/EncounterDirectorData", order = 1)]
    public sealed class EncounterDirectorDataSO : ScriptableObject
    {
        #region Inspector
        [SerializeField]
        public EncounterDirectorData data = null;
        #endregion
    }

    /// <summary>
    /// Awake registers this component with an interaction wrapper. The trigger type reported
    /// through that wrapper decides which IInteraction callback can start it.
    /// </summary>
    public class EncounterDirector : MonoBehaviour , IInteraction
    {
        #region Inspector
        /// <summary>
        /// True from BeginEncounter until EndEncounter finishes. Stage results that arrive while it
        /// is false are logged and ignored.
        /// </summary>
        [SerializeField][HideInInspector]
        bool isRunning = false;
        
        [SerializeField][HideInInspector]
        Interaction wrapper = null;

        [SerializeField]
        EncounterDirectorDataSO dataSO = null;
        /// <summary>
        /// A background encounter skips the HUD and camera changes at both start and end, but still
        /// runs its stages.
        /// </summary>
        [SerializeField]
        bool isBackgroundEncounter = false;

        [SerializeField]
        bool switchToMainCameraOnEnd = true;
        [SerializeField]
        bool disableHUD = true;

        /// <summary>
        /// Only entries that implement ITriggerable are used. They fire each time a primary
        /// sequence is about to start, including the head.
        /// </summary>
        [SerializeField]
        MonoBehaviour[] triggerOnSequenceStart = null;
        #endregion
        #region Fields
        /// <summary>
        /// Named integer values. Only FightWon is reset, to 1, at each start; other keys keep their
        /// values between runs.
        /// </summary>
        Dictionary<string, int> blackboard = new Dictionary<string, int>();

        /// <summary>
        /// The primary sequence whose result is awaited. Null means the primary chain has ended.
        /// </summary>
        StageSequenceSO currentStage = null;
        /// <summary>
        /// Set to the next primary and cleared once fired, so a later secondary completion does not
        /// start it again.
        /// </summary>
        StageSequenceSO primaryToFire = null;
        /// <summary>
        /// Secondaries queued by the latest result; BeginSequences empties it.
        /// </summary>
        List<StageSequenceSO> secondariesToFire = new List<StageSequenceSO>();

        /// <summary>
        /// Every sequence reachable from the data, collected once. sequenceObjects maps each one to
        /// its built stage.
        /// </summary>
        List<StageSequenceSO> encounterStageSOs = new List<StageSequenceSO>();
        Dictionary<StageSequenceSO, EncounterStage> sequenceObjects = new Dictionary<StageSequenceSO, EncounterStage>();
        /// <summary>
        /// Stages that have been begun or have reported. EndEncounter terminates and clears them.
        /// </summary>
        List<EncounterStage> activeStages = new List<EncounterStage>();
        #endregion
        
        #region IInteraction

        public InteractionTrigger startOn = InteractionTrigger.AutoStart;

        Interaction IInteraction.Wrapper { get { return wrapper; } set { wrapper = value; } }
        InteractionTrigger IInteraction.TriggerType { get { return startOn; } }
        bool IInteraction.BlockingMovement { get { return false; } }
        bool IInteraction.Active { get { return true; } }
        bool IInteraction.Running { get { return isRunning; } }
        public event InteractionStarted OnInteractionStarted;
        public event InteractionEnded OnInteractionEnded;
        /// <summary>
        /// The accessors are empty, so subscribers are dropped and this event is never raised.
        /// </summary>
        public event InteractionExited OnInteractionExited { add { } remove { } }
        bool IInteraction.OnUISelect() { return TryStart(InteractionTrigger.StartOnUI); }
        bool IInteraction.OnAutoStart() { return TryStart(InteractionTrigger.AutoStart); }
        bool IInteraction.OnStartOnly() { return TryStart(InteractionTrigger.StartOnStartOnly); }
        bool IInteraction.OnCustomStart() { return TryStart(InteractionTrigger.CustomStart); }
        bool IInteraction.OnTargetReached(GameObject other) { return TryStart(InteractionTrigger.StartOnTargetReached); }
        bool IInteraction.OnTriggerEnter(GameObject other) { return TryStart(InteractionTrigger.StartOnTouch); }
        /// <summary>
        /// Leaving the trigger, or the aggregate ending, stops the encounter and raises
        /// OnInteractionEnded. A termination requisite ending stops it without raising that event.
        /// </summary>
        void IInteraction.OnTriggerExit(GameObject other) { TerminateEncounter(true); }
        void IInteraction.OnAggregateStart(IInteraction aggregate) { TryStart(InteractionTrigger.CustomStart); }
        void IInteraction.OnAggregateEnd(IInteraction aggregate) { TerminateEncounter(true); }
        void IInteraction.OnTerminationRequisiteEnd(IInteraction terminationRequisite) { TerminateEncounter(false); }
        public void OnAwake() { }
        /// <summary>
        /// The guard keeps a re-initialise during a run from resetting currentStage mid-encounter.
        /// </summary>
        public void OnInitialise() { if (!isRunning) { Initialise(); } }
        public void OnStart() { }
        #endregion

        void Awake()
        {
            InteractionHelpers.CreateInteractionWrapper(this);
        }

        /// <summary>
        /// Example: if the wrapper reports AutoStart, OnTriggerEnter passes StartOnTouch, which
        /// does not match, so this returns false; OnAutoStart does start the encounter. A matching
        /// trigger returns true even when the encounter was already running.
        /// </summary>
        bool TryStart(InteractionTrigger triggerType)
        {
            if (wrapper.Get().TriggerType == triggerType)
            {
                return BeginEncounter();
            }

            return false;
        }

        public EncounterDirectorDataSO DataSO { get { return dataSO; } }

        void Initialise()
        {
            GatherStages();
            PrimeEncounterForStart();
        }

        void SetDefaultBlackboardValues()
        {
            SetBlackboardValue("FightWon", 1);
        }

        /// <summary>
        /// Called from Initialise and from every BeginEncounter, so each run restarts at
        /// sequenceHead with FightWon back at 1.
        /// </summary>
        void PrimeEncounterForStart()
        {
            SetDefaultBlackboardValues();

            currentStage = dataSO.data.sequenceHead;
            primaryToFire = currentStage;
        }

        /// <summary>
        /// Walks the head first, then the end routes. Every sequence reachable from them is
        /// compiled and given a stage object, in discovery order.
        /// </summary>
        void GatherStages()
        {
            FindUniqueStages(dataSO.data.sequenceHead);
            FindUniqueStages(dataSO.data.onEndWinBest);
            FindUniqueStages(dataSO.data.onEndWinIntermediate);
            FindUniqueStages(dataSO.data.onEndWinWorst);
            FindUniqueStages(dataSO.data.onEndFailure);
            FindUniqueStages(dataSO.data.onEndWinBestSecondaries);
            FindUniqueStages(dataSO.data.onEndWinIntermediateSecondaries);
            FindUniqueStages(dataSO.data.onEndWinWorstSecondaries);
            FindUniqueStages(dataSO.data.onEndFailureSecondaries);

            for (int i = 0; i < encounterStageSOs.Count; ++i)
            {
                // Compile runs again on every Initialise, even for sequences whose stage object
                // already exists.
                encounterStageSOs[i].CompileConfigData();
                CreateStageObject(encounterStageSOs[i]);
            }
        }

        /// <summary>
        /// Depth-first walk over the four result routes and their secondaries. Each sequence is
        /// cached before its routes are followed, so the Contains check stops on a stage already
        /// visited. For example, an onLose route that points back to its own sequence ends after
        /// one visit.
        /// </summary>
        void FindUniqueStages(StageSequenceSO inSequence)
        {
            if (inSequence == null)
            {
                return;
            }
            if (encounterStageSOs.Contains(inSequence))
            {
                return;
            }

            CacheUniqueStage(inSequence);

            // A sequence with no data is still cached, but it has no routes to follow.
            StageSequenceData seqData = inSequence.data;
            if (seqData == null)
            {
                return;
            }

            FindUniqueStages(seqData.onWin);
            FindUniqueStages(seqData.onDraw);
            FindUniqueStages(seqData.onLose);
            FindUniqueStages(seqData.onLoseB);
            if (seqData.onWinSecondaries != null)
            {
                foreach (var s in seqData.onWinSecondaries)
                {
                    FindUniqueStages(s);
                }
            }
            if (seqData.onDrawSecondaries != null)
            {
                foreach (var s in seqData.onDrawSecondaries)
                {
                    FindUniqueStages(s);
                }
            }
            if (seqData.onLoseSecondaries != null)
            {
                foreach (var s in seqData.onLoseSecondaries)
                {
                    FindUniqueStages(s);
                }
            }
            if (seqData.onLoseBSecondaries != null)
            {
                foreach (var s in seqData.onLoseBSecondaries)
                {
                    FindUniqueStages(s);
                }
            }
        }

        /// <summary>
        /// Array overload for the secondary lists. Null arrays and null entries are skipped.
        /// </summary>
        void FindUniqueStages(StageSequenceSO[] stageSO)
        {
            if (stageSO == null)
            {
                return;
            }
            for (int i = 0; i < stageSO.Length; ++i)
            {
                FindUniqueStages(stageSO[i]);
            }
        }

        void CacheUniqueStage(StageSequenceSO stageSO)
        {
            if (stageSO == null)
            {
                return;
            }

            encounterStageSOs.AddUnique(stageSO);
        }

        void RegisterStage(EncounterStage stage, int id)
        {
            if (stage == null)
            {
                return;
            }

            stage.SetSequenceResultCallback(StateCompletedCallback);
        }

        /// <summary>
        /// Builds one child GameObject per sequence, choosing the EncounterStage subclass from
        /// stageType. It then wires the stage to this director and stores it in sequenceObjects.
        /// </summary>
        void CreateStageObject(StageSequenceSO stageSO)
        {
            if (null == stageSO || stageSO.data == null)
            {
                return;
            }

            GameObject stageObject = null;
            EncounterStage stage = null;

            EncounterStageType targetType = stageSO.data.stageType;

            // A non-null stage means this sequence was already built, for example on a second
            // Initialise, so nothing is created. A null entry is rebuilt and overwritten below.
            if (sequenceObjects.TryGetValue(stageSO, out stage))
            {
                if (stage != null)
                {
                    return;
                }
            }

            switch (targetType)
            {
                case EncounterStageType.Narrative: stageObject = new GameObject("EncounterStageNarrative"); stage = stageObject.AddComponent<EncounterStageNarrative>(); stage.name = stageSO.name + "_NarrativeStageObject"; break;
                case EncounterStageType.Combat: stageObject = new GameObject("EncounterStageCombat"); stage = stageObject.AddComponent<EncounterStageCombat>(); stage.name = stageSO.name + "_CombatStageObject"; break;
                case EncounterStageType.Potion: stageObject = new GameObject("EncounterStagePotion"); stage = stageObject.AddComponent<EncounterStagePotion>(); stage.name = name + "_PotionStageObject"; break;
                case EncounterStageType.Interaction: stageObject = new GameObject("EncounterStageInteraction"); stage = stageObject.AddComponent<EncounterStageInteraction>(); stage.name = stageSO.name + "_InteractionStageObject"; break;
                case EncounterStageType.Tarot: stageObject = new GameObject("EncounterStageTarot"); stage = stageObject.AddComponent<EncounterStageTarot>(); stage.name = stageSO.name + "_TarotStageObject"; break;
                case EncounterStageType.PotionV2: stageObject = new GameObject("EncounterStagePotionV2"); stage = stageObject.AddComponent<EncounterStagePotionV2>(); stage.name = name + "_PotionV2StageObject"; break;
            }

            if (stageObject != null)
            {
                // Parenting under the director means the stage objects are destroyed along with
                // it.
                stageObject.transform.SetParent(transform);
            }

            stage.Director = this;
            stage.SetSequenceResultCallback(StateCompletedCallback);
            stage.BuildStage();

            sequenceObjects[stageSO] = stage;
        }

        // Update is called once per frame
        void Update()
        {
            
        }


        
        /// <summary>
        /// Overwrites any existing value for key.
        /// </summary>
        public void SetBlackboardValue(string key, int val)
        {
            blackboard[key] = val;
        }

        /// <summary>
        /// When key is absent, val is left untouched and the method returns false, so callers can
        /// pass in a default.
        /// </summary>
        public bool GetBlackboardValue(string key, ref int val)
        {
            if (blackboard.ContainsKey(key))
            {
                val = blackboard[key];
                return true;
            }

            return false;
        }

        

        /// <summary>
        /// The queue is copied and cleared before anything fires. If a stage reports during Begin,
        /// StateCompletedCallback adds to secondariesToFire and may call this method again;
        /// iterating the copy keeps the foreach off a list that is changing.
        /// </summary>
        void BeginSequences()
        {
            List<StageSequenceSO> temporaryArray = new List<StageSequenceSO>(secondariesToFire);
            secondariesToFire.Clear();

            // Triggers run only when a primary is about to fire, not when only secondaries are
            // firing.
            if (primaryToFire != null)
            {
                foreach (var monoBehaviour in triggerOnSequenceStart)
                {
                    if (monoBehaviour != null)
                    {
                        if (monoBehaviour is ITriggerable triggerable)
                        {
                            triggerable.OnTrigger();
                        }
                    }
                }
            }
            FireSequence(primaryToFire);
            // Cleared so that a later secondary result, which calls BeginSequences again, does not
            // restart the current primary.
            primaryToFire = null;

            foreach (var stageSequenceSO in temporaryArray)
            {
                FireSequence(stageSequenceSO, true);
            }
        }

        /// <summary>
        /// Silently skips a null sequence, a sequence without data, and a sequence with no built
        /// stage.
        /// </summary>
        void FireSequence(StageSequenceSO sequence, bool isSecondary = false)
        {
            if (sequence != null)
            {
                if (sequence.data != null)
                {
                    EncounterStage stage = null;
                    if (sequenceObjects.TryGetValue(sequence, out stage))
                    {
                        activeStages.AddUnique(stage);
                        stage.Begin(sequence,isSecondary);
                    }
                }
            }
        }

        /// <summary>
        /// Routes a finished sequence. Example: primary A reports RoundWin, with onWin = B and
        /// onWinSecondaries = {C}. currentStage and primaryToFire become B, C is queued, and
        /// BeginSequences fires B, then C. If C later reports RoundLose with onLose = D, D is
        /// queued as a secondary, currentStage stays B, and only D fires.
        /// </summary>
        void StateCompletedCallback(StageSequenceSO sequence, eEncounterStageResult result, bool isSecondary = false)
        {
            if (!isRunning)
            {
                Debug.LogErrorFormat("EncounterDirector '{0}' has ended, but it's just received a 'stage completed' message from {1}.",name, sequence.name);
                return;
            }
            if (!isSecondary)
            {
                // A mismatch is only logged; the result is still routed.
                if(currentStage != null && currentStage.uid != sequence.uid)
                {
                    Debug.LogError("Currently active stage is " + currentStage.name + " but we have a message from stage" + sequence.name);
                }
            }

            StageSequenceSO nextStage = null;

            EncounterStage stage = null;
            if (sequenceObjects.TryGetValue(sequence, out stage))
            {
                activeStages.AddUnique(stage);
            }

            // The sequence may replace the reported result before routing.
            result = sequence.GetStageResultOverride(result);
            switch (result)
            {
                case eEncounterStageResult.RoundWin:
                    nextStage = sequence.data.onWin;
                    secondariesToFire.AddUnique(sequence.data.onWinSecondaries);
                    break;
                case eEncounterStageResult.RoundDraw:
                    nextStage = sequence.data.onDraw;
                    secondariesToFire.AddUnique(sequence.data.onDrawSecondaries);
                    break;
                case eEncounterStageResult.RoundLose:
                    nextStage = sequence.data.onLose;
                    secondariesToFire.AddUnique(sequence.data.onLoseSecondaries);
                    break;
                case eEncounterStageResult.RoundLose_RouteB:
                    nextStage = sequence.data.onLoseB;
                    secondariesToFire.AddUnique(sequence.data.onLoseBSecondaries);
                    break;

                // EncounterEnd results use the encounter-wide routes, whichever stage reported
                // them.
                case eEncounterStageResult.EncounterEnd_Best:
                    nextStage = dataSO.data.onEndWinBest;
                    secondariesToFire.AddUnique(dataSO.data.onEndWinBestSecondaries);
                    break;
                case eEncounterStageResult.EncounterEnd_Intermediate:
                    nextStage = dataSO.data.onEndWinIntermediate;
                    secondariesToFire.AddUnique(dataSO.data.onEndWinIntermediateSecondaries);
                    break;
                case eEncounterStageResult.EncounterEnd_Worst:
                    nextStage = dataSO.data.onEndWinWorst;
                    secondariesToFire.AddUnique(dataSO.data.onEndWinWorstSecondaries);
                    break;
                case eEncounterStageResult.EncounterEnd_Failure:
                    nextStage = dataSO.data.onEndFailure;
                    secondariesToFire.AddUnique(dataSO.data.onEndFailureSecondaries);
                    break;
            }

            // Only a primary result moves the primary chain. A secondary's next sequence joins the
            // secondary queue instead.
            if (!isSecondary)
            {
                currentStage = nextStage;
                primaryToFire = nextStage;
            }
            else
            {
                secondariesToFire.AddUnique(nextStage);
            }

            //Kick off the next sequence
            if (!currentStage)
            {
                // When there is no current primary, for example because the primary route led to
                // null or the result matched no case, queued secondaries are dropped and the
                // encounter ends.
                secondariesToFire.Clear();
                EndEncounter();
            }
            else
            {
                BeginSequences();
            }
        }

        /// <summary>
        /// Returns true whether or not a run was started. A call while already running changes
        /// nothing.
        /// </summary>
        bool BeginEncounter()
        {
            if (!isRunning)
            {
                // Set before BeginSequences, so that results reported during the first
                // BeginSequences are accepted by StateCompletedCallback.
                isRunning = true;
                if (!isBackgroundEncounter)
                {
                    if (disableHUD)
                    {
                        HUD.Instance.OnMiniGameStarted(this);
                    }

                    ActivateEncounterCamera();
                }

                PrimeEncounterForStart();
                OnInteractionStarted?.Invoke(this);

                BeginSequences();

            }
            return true;
        }

        void ActivateEncounterCamera()
        {
            Camera camera = this.dataSO.data.encounterCamera?.Instance?.Camera;
            if (null == camera)
            {
                return;
            }
            CameraDirector director = CameraDirector.director;
            // The camera director may be absent; in that case the camera is not switched.
            if (director)
            {
                director.AddCamera(camera);
                director.SetActiveCamera(camera);
            }
        }

        /// <summary>
        /// Runs whether or not the encounter is running. isRunning is cleared only after
        /// OnInteractionEnded, so handlers still see Running as true.
        /// </summary>
        void EndEncounter(bool invokeInteractionEnd = true)
        {
            // Terminate all active objects
            foreach(EncounterStage stage in activeStages)
            {
                stage.Terminate();
            }
            // Only the tracking list is cleared; the stage objects stay in sequenceObjects and are
            // reused on the next run.
            activeStages.Clear();

            if (!isBackgroundEncounter)
            {
                if (disableHUD)
                {
                    HUD.Instance.OnMiniGameEnded(this);
                }

                if (switchToMainCameraOnEnd)
                {
                    CameraDirector director = CameraDirector.director;
                    if (director)
                    {
                        director.SetActiveCameraDefault();
                    }
                }
            }

            if (invokeInteractionEnd)
                OnInteractionEnded?.Invoke(this);

            isRunning = false;
            Debug.LogFormat("Encounter '{0}' has ended", name);
        }
        
        /// <summary>
        /// Public stop. Pass false to end without raising OnInteractionEnded.
        /// </summary>
        public void TerminateEncounter(bool invokeInteractionEnd)
        {
            EndEncounter(invokeInteractionEnd);
        }
    }
}

/*
 * Wraps one interaction component and decides from its InteractionSO asset whether that
 * interaction may run, counting and saving its completions. Awake subscribes to the wrapped
 * component's started, ended and exited events. Those handlers run the start and end trigger
 * lists, write the completion count to the asset and save it. InitialiseInteractionReferenceLists
 * must run after save data is loaded: it records which dependency assets are already complete and
 * subscribes to the rest, so their later ends update the lists and re-check Active. Listeners
 * learn of changes through the two became-active and became-inactive events.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using fenlarix.rip.savedata;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

namespace fenlarix.rip
{
    /// <summary>
    /// Unity adds an InteractableObject to the same GameObject when this component is added, and
    /// forbids removing it while this one is present.
    /// </summary>
    [Serializable]
    [RequireComponent(typeof(InteractableObject))]
    public sealed class Interaction : MonoBehaviour
    {
        public enum InteractionType
        {
            Conversation,
            Examine,
            LevelTransition,
            Movie
        }

        /// <summary>
        /// Both delegates pass the wrapped IInteraction component, not this wrapper; callers reach
        /// the wrapper through its Wrapper property.
        /// </summary>
        public delegate void InteractionBecameActive(IInteraction interaction);
        public delegate void InteractionBecameInactive(IInteraction interaction);

        // Signals that another Interaction is "ready" (basically checked active)
        public event InteractionBecameActive OnInteractionBecameActive;

        // Signals that another Interaction is no longer "ready" (we don't worry about prerequisites and return to inactive state)
        public event InteractionBecameInactive OnInteractionBecameInactive;

        public bool DisableAfterUse
        {
            get { return disableAfterUse; }
        }

        /// <summary>
        /// Either source is enough: the local counter, or the asset's saved count. A completion
        /// restored from save data therefore counts before this wrapper has seen any end event.
        /// </summary>
        public bool Complete
        {
            get { return complete > 0 || (InteractionSo != null) && InteractionSo.IsComplete; }
        }

        public int TimesCompleted
        {
            get { return complete; }
        }

        public int TimeCompletedThisLoad
        {
            get { return completeThisLoad; }
        }

        /// <summary>
        /// Requires an assigned InteractionSO. A null array counts as met; otherwise the number of
        /// recorded requisites must equal the array length, e.g. 3 requisites need 3 recorded.
        /// </summary>
        public bool TerminationRequisitesMet
        {
            get
            {
                bool terminationsMet = (_interactionSO.TerminationRequisites == null
                                        || completedTerminationRequisites.Count == _interactionSO.TerminationRequisites.Length);

                return terminationsMet;
            }
        }

        /// <summary>
        /// A negative required count means every aggregate; otherwise it is capped at the array
        /// length. With 4 aggregates: required -1 needs 4, required 2 needs 2, required 9 needs 4,
        /// and required 0 is always met.
        /// </summary>
        public bool AggregatesComplete
        {
            get
            {
                if (_interactionSO.Aggregates == null)
                {
                    return true;
                }

                var requiredCompleted = (_interactionSO.NumAggregatesRequired < 0)
                    ? _interactionSO.Aggregates.Length
                    : Mathf.Min(_interactionSO.NumAggregatesRequired, _interactionSO.Aggregates.Length);

                return completedAggregates.Count >= requiredCompleted;
            }
        }

        public bool Active
        {
            get
            {
                if (_interactionSO)
                {
                    // A running interaction stays active even if conditions changed after it
                    // started, so a start is never cut off by a later check.
                    if (Get().Running)
                    {
                        return true;
                    }

                    bool preventDisabledExecution = disableAfterUse && Complete;
                    // Once any termination requisite has been recorded, the interaction cannot be
                    // entered again.
                    bool preventTerminationRequisiteReEntry = completedTerminationRequisites.Count > 0;

                    int numPrerequisites = (_interactionSO.PreRequisites != null) ? _interactionSO.PreRequisites.Length : 0;
                    // The required count only lowers the target when it lies between 1 and one
                    // less than the array length. With 3 prerequisites, a required count of 2
                    // needs 2 recorded, while -1 or 5 needs all 3.
                    if ((numPrerequisites > 0) && (_interactionSO.NumPrerequisitesRequired > 0) && (_interactionSO.NumPrerequisitesRequired < _interactionSO.PreRequisites.Length))
                    {
                        numPrerequisites = _interactionSO.NumPrerequisitesRequired;
                    }

                    bool prerequisitesMet = numPrerequisites <= completedPrerequisites.Count;

                    // The wrapped component's own Active is checked last, so it can veto even when
                    // every dependency condition passes.
                    return isActiveAndEnabled && !preventDisabledExecution && !preventTerminationRequisiteReEntry && prerequisitesMet && !Inhibited && Get().Active;
                }

                return false;
            }
        }

        public bool Running
        {
            get { return Active && Get().Running; }
        }

        /// <summary>
        /// Inhibited while any inhibitor's interaction is Active. Inhibitors can point back at this
        /// interaction, and Active calls Inhibited, so the flag stops the resulting recursion: a
        /// nested check made during a check returns false.
        /// </summary>
        public bool Inhibited
        {
            get
            {
                InteractionSO[] inhibitors = _interactionSO.Inhibitors;

                if (inhibitors != null && !_checkingInhibitors)
                {
                    _checkingInhibitors = true;
                    try
                    {
                    foreach (InteractionSO inhibitorSO in inhibitors)
                    {
                        bool isInhibited = (inhibitorSO != null
                                            && inhibitorSO.Interaction != null
                                            && inhibitorSO.Interaction.Active);

                        if (isInhibited)
                        {
                            return true;
                        }
                    }
                    }
                    finally
                    {
                        // The finally block clears the flag even on the early return from inside
                        // the loop.
                        _checkingInhibitors = false;
                    }
                }

                return false;
            }
        }

        public InteractionSO InteractionSo
        {
            get { return _interactionSO; }
            set { _interactionSO = value; }
        }

        public List<MonoBehaviour> TriggerEventsOnStart
        {
            get
            {
                return triggerEventsOnStart;
        }
        }

        public List<MonoBehaviour> TriggerEventsOnEnd
        {
            get
            {       
                    return triggerEventsOnEnd;
            }
        }
      

        // Events
        void Awake()
        {
           
            // Subscribing in Awake means starts and ends are counted from the first frame, before
            // the manager initialises the dependency lists.
            SubscribeToInteractionStartAndEnd();
        }

        void Start()
        {
         
        }

        /// <summary>
        /// Each handler is removed before it is added, so repeated calls leave exactly one
        /// subscription. Nothing is subscribed when the interaction field does not implement
        /// IInteraction.
        /// </summary>
        public void SubscribeToInteractionStartAndEnd()
        {
            var interactionObject = Get();
            if (interactionObject != null)
            {
                interactionObject.OnInteractionStarted -= InteractionStarted;
                interactionObject.OnInteractionStarted += InteractionStarted;

                interactionObject.OnInteractionEnded -= InteractionEnded;
                interactionObject.OnInteractionEnded += InteractionEnded;

                interactionObject.OnInteractionExited -= InteractionExited;
                interactionObject.OnInteractionExited += InteractionExited;
            }
        }

        /// <summary>
        /// Already-completed dependencies are recorded at once; the others are watched through
        /// their wrappers' events. The recorded lists are not cleared here, so calling this again
        /// only adds entries.
        /// </summary>
        public void InitialiseInteractionReferenceLists()
        {
            // Read before any list changes, so the check at the end fires the became-active event
            // only on a transition from inactive.
            bool wasActive = Active;

            if (_isInitialised)
            {
                // On a second call, the old subscriptions are dropped first so dependencies are
                // not watched twice.
                ClearDependencyCallbacks();
            }

            if (InteractionSo)
            {
                if (InteractionSo.PreRequisites != null)
                {
                    foreach (InteractionSO prerequisiteInteraction in InteractionSo.PreRequisites)
                    {
                        if (!prerequisiteInteraction)
                        {
                            continue;
                        }

                        if (prerequisiteInteraction.IsComplete)
                        {
                            completedPrerequisites.AddUnique(prerequisiteInteraction);
                        }
                        else
                        {
                            // register to check end of dependency interaction
                            var prereqInteraction = prerequisiteInteraction.Interaction;
                            if (prereqInteraction)
                            {
                                preRequisitesWithActiveCallbacks.AddUnique(prereqInteraction);
                                prereqInteraction.Get().OnInteractionEnded -= PrerequisiteEnded;
                                // Removing before adding keeps one subscription even if the same
                                // prerequisite appears twice in the array.
                                prereqInteraction.Get().OnInteractionEnded += PrerequisiteEnded;
                            }
                        }
                    }
                }

                if (InteractionSo.TerminationRequisites != null)
                {
                    foreach (InteractionSO terminationRequisiteInteraction in InteractionSo.TerminationRequisites)
                    {
                        if (!terminationRequisiteInteraction)
                        {
                            continue;
                        }

                        if (terminationRequisiteInteraction.IsComplete)
                        {
                            completedTerminationRequisites.AddUnique(terminationRequisiteInteraction);
                        }
                        else
                        {
                            // register to check end of termination requisite
                            var terReqInteraction = terminationRequisiteInteraction.Interaction;
                            if (terReqInteraction)
                            {
                                terminationRequisitesWithActiveCallbacks.AddUnique(terReqInteraction);
                                terReqInteraction.Get().OnInteractionEnded -= TerminationRequisiteEnded;
                                terReqInteraction.Get().OnInteractionEnded += TerminationRequisiteEnded;
                            }
                        }
                    }
                }

                if (InteractionSo.Aggregates != null)
                {
                    foreach (InteractionSO aggregateInteraction in InteractionSo.Aggregates)
                    {
                        if (!aggregateInteraction)
                        {
                            continue;
                        }

                        if (aggregateInteraction.IsComplete)
                        {
                            completedAggregates.AddUnique(aggregateInteraction);
                        }

                        // register to check end of dependency interaction
                        var aggInteraction = aggregateInteraction.Interaction;
                        if (aggInteraction)
                        {
                            aggregatesWithActiveCallbacks.AddUnique(aggInteraction);
                            aggInteraction.Get().OnInteractionStarted -= AggregateStarted;
                            aggInteraction.Get().OnInteractionStarted += AggregateStarted;

                            aggInteraction.Get().OnInteractionEnded -= AggregateEnded;
                            aggInteraction.Get().OnInteractionEnded += AggregateEnded;
                        }
                    }
                }

                if (InteractionSo.Inhibitors != null)
                {
                    foreach (InteractionSO inhibitorInteraction in InteractionSo.Inhibitors)
                    {
                        if (!inhibitorInteraction)
                        {
                            continue;
                        }

                        // register to check end of dependency interaction
                        var inhibInteraction = inhibitorInteraction.Interaction;
                        if (inhibInteraction)
                        {
                            inhibitorsWithActiveCallbacks.AddUnique(inhibInteraction);
                            // Inhibitors are watched only for their end, which schedules a delayed
                            // activity check.
                            inhibInteraction.Get().OnInteractionEnded -= InhibitorEnded;
                            inhibInteraction.Get().OnInteractionEnded += InhibitorEnded;
                        }
                    }
                }

                if (!wasActive)
                {
                    CheckActive();
                }
            }

            // Set even without an asset, so a later call still clears callbacks first.
            _isInitialised = true;
        }

        /// <summary>
        /// The asset's save record is reloaded first, then its count replaces the local counter, so
        /// Complete and TimesCompleted reflect saved state.
        /// </summary>
        public void LoadSaveData()
        {
            if (InteractionSo)
            {
                InteractionSo.Load();
                complete = InteractionSo.TimesCompleted;
            }
        }

        void OnDestroy()
        {
            var interactionObject = Get();
            if (interactionObject != null)
            {
                interactionObject.OnInteractionStarted -= InteractionStarted;
                interactionObject.OnInteractionEnded -= InteractionEnded;
                interactionObject.OnInteractionExited -= InteractionExited;
            }

            ClearDependencyCallbacks();

            // The asset's back-reference is cleared only while it still points here, so a wrapper
            // that has since taken over keeps its link.
            if (InteractionSo && InteractionSo.Interaction == this)
            {
                InteractionSo.Interaction = null;
            }
        }

        /// <summary>
        /// The with-callbacks lists hold exactly the wrappers subscribed to, so each handler is
        /// removed from the same objects it was added to. The recorded completion lists are left
        /// untouched.
        /// </summary>
        void ClearDependencyCallbacks()
        {
            foreach (Interaction prerequisiteInteraction in preRequisitesWithActiveCallbacks)
            {
                prerequisiteInteraction.Get().OnInteractionEnded -= PrerequisiteEnded;
            }

            preRequisitesWithActiveCallbacks.Clear();

            foreach (Interaction terminationInteraction in terminationRequisitesWithActiveCallbacks)
            {
                terminationInteraction.Get().OnInteractionEnded -= TerminationRequisiteEnded;
            }

            terminationRequisitesWithActiveCallbacks.Clear();

            foreach (Interaction aggregateInteraction in aggregatesWithActiveCallbacks)
            {
                aggregateInteraction.Get().OnInteractionStarted -= AggregateStarted;
                aggregateInteraction.Get().OnInteractionEnded -= AggregateEnded;
            }

            aggregatesWithActiveCallbacks.Clear();

            foreach (Interaction inhibitorInteraction in inhibitorsWithActiveCallbacks)
            {
                inhibitorInteraction.Get().OnInteractionEnded -= InhibitorEnded;
            }

            inhibitorsWithActiveCallbacks.Clear();
        }

        /// <summary>
        /// Only raises became-active; losing activity is announced only from InteractionEnded.
        /// </summary>
        public void CheckActive()
        {
            if (Active && OnInteractionBecameActive != null)
            {
                OnInteractionBecameActive(Get());
            }
        }

        private void InteractionStarted(IInteraction interaction)
        {
            if (interaction.Wrapper != this)
            {
            }

            // This per-load counter rises on each start, not each end, and is not serialized, so
            // it restarts at zero every load.
            completeThisLoad++;

            Triggerable.TriggerEvents(triggerEventsOnStart);
        }

        private void InteractionEnded(IInteraction interaction)
        {
            if (interaction.Wrapper != this)
            {
            }

            complete++;

            // data store, if possible
            if (InteractionSo)
            {
                // The asset's count is updated before the end triggers run, so code they trigger
                // that reads the asset sees the new count.
                InteractionSo.TimesCompleted = complete;
            }

            Triggerable.TriggerEvents(triggerEventsOnEnd);

            if (InteractionSo)
            {
                // set complete status in save data
                InteractionSo.Save();
            }

            // signal inactive only if original interaction
            MonoBehaviour monoInteraction = interaction as MonoBehaviour;
            // Only an end from the wrapped component itself disables or re-announces this
            // interaction.
            if (monoInteraction == this.interaction)
            {
                // disable this interaction if flagged
                if (DisableAfterUse)
                {
                    // Disabling this wrapper makes isActiveAndEnabled false, so Active stays false
                    // from then on.
                    monoInteraction.enabled = false;
                    interaction.Wrapper.enabled = false;
                    if (OnInteractionBecameInactive != null)
                    {
                        OnInteractionBecameInactive(interaction);
                    }
                }
                else if (OnInteractionBecameActive != null)
                {
                    // Without disable-after-use the interaction is announced as active again so
                    // listeners can offer it once more.
                    OnInteractionBecameActive(interaction);
                }
            }
        }

        private void InteractionExited(IInteraction interaction)
        {
            if (interaction.Wrapper != this)
            {
            }

            // Invoke finds the method by its string name, so renaming CheckActive silently stops
            // this delayed re-check, which runs after 0.16 seconds.
            Invoke("CheckActive", 0.16f);
        }

        private void PrerequisiteEnded(IInteraction interaction)
        {
            if (interaction.Wrapper)
            {
                // The dependency is identified by its sender's asset; an end whose sender has no
                // wrapper is ignored.
                completedPrerequisites.AddUnique(interaction.Wrapper.InteractionSo);
                CheckActive();
            }
        }

        private void TerminationRequisiteEnded(IInteraction interaction)
        {
            if (interaction.Wrapper)
            {
                completedTerminationRequisites.AddUnique(interaction.Wrapper.InteractionSo);
                // After this, Active is false because a termination requisite is recorded, and the
                // wrapped component is told so it can stop.
                Get().OnTerminationRequisiteEnd(interaction);
            }
        }

        private void AggregateStarted(IInteraction interaction)
        {
            if (interaction.Wrapper)
            {
                // A restarted aggregate no longer counts until it ends again.
                completedAggregates.Remove(interaction.Wrapper.InteractionSo);
                Get().OnAggregateStart(interaction);
            }
        }

        private void AggregateEnded(IInteraction interaction)
        {
            if (interaction.Wrapper)
            {
                completedAggregates.AddUnique(interaction.Wrapper.InteractionSo);
                CheckAggregatesEnded(interaction);
            }
        }

        /// <summary>
        /// Notifies the wrapped component each time an aggregate end leaves enough recorded. With 3
        /// aggregates and 2 required, the first end does nothing and the second and third ends both
        /// notify.
        /// </summary>
        public void CheckAggregatesEnded(IInteraction interaction)
        {
            if (_interactionSO.Aggregates != null
                && _interactionSO.Aggregates.Length > 0
                && completedAggregates.Count > 0)
            {
                // Uses the same required count as AggregatesComplete.
                if (AggregatesComplete)
                {
                    Get().OnAggregateEnd(interaction);
                }
            }
        }

        private void InhibitorEnded(IInteraction interaction)
        {
            Invoke("CheckActive", 0.16f);
        }

        /// <summary>
        /// Returns null when the interaction field does not implement IInteraction. Each call also
        /// points the wrapped component's Wrapper back at this wrapper, which the dependency
        /// handlers rely on to find the sender's asset.
        /// </summary>
        public IInteraction Get()
        {
            var interactionObject = interaction as IInteraction;

            if (interactionObject != null)
            {
                if (interactionObject.Wrapper != this)
                {
                    interactionObject.Wrapper = this;
                }
            }

            return interactionObject;
        }

        /// <summary>
        /// The wrapped component; it must implement IInteraction or Get returns null and no events
        /// are wired.
        /// </summary>
        [SerializeField] public MonoBehaviour interaction;

        [SerializeField] private InteractionSO _interactionSO;

        /// <summary>
        /// The recorded completion lists are serialized but hidden from the inspector.
        /// </summary>
        [SerializeField, HideInInspector]
        private List<InteractionSO> completedPrerequisites = new List<InteractionSO>();

        [SerializeField, HideInInspector]
        private List<InteractionSO> completedTerminationRequisites = new List<InteractionSO>();

        [SerializeField, HideInInspector]
        private List<InteractionSO> completedAggregates = new List<InteractionSO>();
        /// <summary>
        /// These lists hold the wrappers whose events this component subscribed to, so the
        /// subscriptions can be undone.
        /// </summary>
        private List<Interaction> preRequisitesWithActiveCallbacks = new List<Interaction>();
        private List<Interaction> terminationRequisitesWithActiveCallbacks = new List<Interaction>();
        private List<Interaction> aggregatesWithActiveCallbacks = new List<Interaction>();
        private List<Interaction> inhibitorsWithActiveCallbacks = new List<Interaction>();

        /// <summary>
        /// Total completions, overwritten from the asset by LoadSaveData.
        /// </summary>
        [SerializeField, HideInInspector]
        private int complete;

        private int completeThisLoad;

        [SerializeField]
        private bool runOncePerLoad;

        private bool _isInitialised;

        private bool _checkingInhibitors;

        [SerializeField] private List<MonoBehaviour> triggerEventsOnStart = new List<MonoBehaviour>();
        [SerializeField] private List<MonoBehaviour> triggerEventsOnEnd = new List<MonoBehaviour>();
        /// <summary>
        /// Defaults to true, so an interaction is disabled after its first end unless this is
        /// unticked.
        /// </summary>
        [SerializeField] private bool disableAfterUse = true;
    }
}

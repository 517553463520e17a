/*
 * Keeps an interaction running for a set number of seconds. A start hook whose trigger matches
 * startOn begins the interaction, schedules InteractionEnded after interactionEndDelay and raises
 * OnInteractionStarted. When that timed call fires, the end is raised only if the wrapper's
 * aggregates are complete and the interaction is still running. Otherwise a later OnAggregateEnd
 * gives it another chance to finish. A termination requisite ending only clears the running flag
 * and does not raise the ended event.
 */
using UnityEngine;
using UnityEngine.Timeline;
using UnityEngine.Assertions;

namespace fenlarix.rip
{
    /// <summary>
    /// ExecuteInEditMode makes Awake, and so the wrapper lookup or creation, run in the editor as
    /// well as in play.
    /// </summary>
    [ExecuteInEditMode]
    internal sealed class DelayInteraction : MonoBehaviour, IInteraction
    {
        public event InteractionStarted OnInteractionStarted;
        public event InteractionEnded OnInteractionEnded;
        public event InteractionExited OnInteractionExited { add { } remove { } }

        [SerializeField] [HideInInspector] private Interaction wrapper;
        Interaction IInteraction.Wrapper { get { return wrapper; } set { wrapper = value; } }

        /// <summary>
        /// Seconds from a start to the scheduled end check. With the default 5, a start at time t
        /// is checked for ending at about t + 5.
        /// </summary>
        [SerializeField] private float interactionEndDelay = 5f;

        [SerializeField] private InteractionTrigger startOn = InteractionTrigger.AutoStart;
        InteractionTrigger IInteraction.TriggerType { get { return startOn; } }

        bool IInteraction.BlockingMovement { get { return false; } }
        bool IInteraction.Active { get { return true; } }

        [SerializeField] [HideInInspector] private bool isRunning;
        bool IInteraction.Running { get { return isRunning; } }

        private void Awake()
        {
            // Links this component to an Interaction wrapper on the same GameObject, reusing one
            // that already points here or adding a new one, when none is assigned.
            InteractionHelpers.CreateInteractionWrapper(this);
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

        bool StartInteraction()
        {
            // Invoke finds the method by its name string, so renaming InteractionEnded stops the
            // timed end without a compile error. Nothing runs until the delay has passed, so
            // setting the flag afterwards is still in time.
            Invoke("InteractionEnded", interactionEndDelay);

            isRunning = true;
            if (OnInteractionStarted != null)
            {
                OnInteractionStarted(this);
            }
            // This is always true at this point, so every start hook that passes CheckStart
            // reports success to its caller.
            return isRunning;
        }

        private void InteractionEnded()
        {
            // An incomplete aggregate postpones the end. The timed call is not rescheduled, so
            // finishing then depends on OnAggregateEnd calling back in.
            if (wrapper && !wrapper.AggregatesComplete)
            {
                return;
            }
            // This prevents a second ended event, for example when a termination requisite has
            // already cleared the flag before the timer fires.
            if (!isRunning) { return; }

            CloseDownInteraction();

            if (OnInteractionEnded != null)
            {
                OnInteractionEnded(this);
            }
        }

        void CloseDownInteraction()
        {
            isRunning = false;
        }

        bool IInteraction.OnTargetReached(GameObject other)
        {
            if (InteractionHelpers.CheckStart(this, InteractionTrigger.StartOnTargetReached))
            {
                return StartInteraction();
            }
            return false;
        }
        bool IInteraction.OnTriggerEnter(GameObject other)
        {
            if (InteractionHelpers.CheckStart(this, InteractionTrigger.StartOnTouch))
            {
                return StartInteraction();
            }
            return false;
        }
        void IInteraction.OnTriggerExit(GameObject other)
        {
        }

        bool IInteraction.OnUISelect()
        {
            if (InteractionHelpers.CheckStart(this, InteractionTrigger.StartOnUI))
            {
                return StartInteraction();
            }
            return false;
        }

        bool IInteraction.OnAutoStart()
        {
            if (InteractionHelpers.CheckStart(this, InteractionTrigger.AutoStart))
            {
                return StartInteraction();
            }
            return false;
        }

        bool IInteraction.OnStartOnly()
        {
            if (InteractionHelpers.CheckStart(this, InteractionTrigger.StartOnStartOnly))
            {
                return StartInteraction();
            }
            return false;
        }

        bool IInteraction.OnCustomStart()
        {
            if (InteractionHelpers.CheckStart(this, InteractionTrigger.CustomStart))
            {
                return StartInteraction();
            }
            return false;
        }
        void IInteraction.OnAggregateStart(IInteraction aggregate)
        {
            // Aggregate starts follow the CustomStart trigger, so only a component set to
            // CustomStart follows its aggregate.
            if (InteractionHelpers.CheckStart(this, InteractionTrigger.CustomStart))
            {
                StartInteraction();
            }
        }
        void IInteraction.OnAggregateEnd(IInteraction aggregate)
        {
            InteractionEnded();
        }
        void IInteraction.OnTerminationRequisiteEnd(IInteraction terminationRequisite)
        {
            // This clears the running flag without raising OnInteractionEnded. A timed call still
            // pending then stops at the running check.
            CloseDownInteraction();
        }
    }
}

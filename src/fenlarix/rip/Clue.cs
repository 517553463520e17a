using System;
using UnityEngine;

namespace fenlarix.rip
{
    /*****************************************************************************
     * Variables:
     * - `wrapper` the interaction wrapper class, it gives us access to lots of
     *             useful information about the state of the game
     *
     * - `investigation` Clues have a reference to an investigation, as they are children of theirs.
     * - `startOn` the interaction trigger we need to start the clue
     * - `isRunning` is the clue currently active
     *
     * Functions:
     *
     * OVERRIDDEN IInteraction METHODS
     * - `OnTargetReached` called when the movement target is reached
     * - `OnTriggerEnter` called when the player enters the trigger collider
     * - `OnTriggerExit` called when the player leaves the trigger collider
     * - `OnUISelect` called when the player selects the UI prompt
     * - `OnAutoStart` called when the interaction starts automatically
     * - `OnAggregateEnd` called when an aggregate interaction ends
     *
     * INTERNAL METHODS
     * - `StartInteraction` called to start the clue
     * - `InteractionEnded` called when the clue has finished
     * - `InvestigationStarted` called when the parent investigation has started
     *
     * Event:
     *
     * - `OnInteractionStarted` emitted when the clue begins
     * - `OnInteractionEnded` emitted when the clue completes
     * - `OnInteractionExited` not used.
     *******************************************************************************/

    [ExecuteInEditMode]
    public sealed class Clue : MonoBehaviour, IInteraction
    {
        [SerializeField, HideInInspector]
        private Interaction wrapper;

        private Investigation investigation;

        public InteractionTrigger startOn;
        [SerializeField, HideInInspector]
        private bool isRunning = false;

        /// <summary>
        /// Seconds between the clue starting and InteractionEnded being invoked.
        /// </summary>
        private float interactionEndDelay = 1.0F;
        public Investigation Investigation { get { return investigation; } set { investigation = value; } }

        private void Awake()
        {
            InteractionHelpers.CreateInteractionWrapper(this);
        }
        
        public void OnAwake()
        {
        }
        
        /// <summary>
        /// Needs investigation to be set before this is called.
        /// </summary>
        public void OnInitialise()
        { 
            investigation.OnInteractionStarted += InvestigationStarted; 
        }
        
        public void OnStart()
        {
        }

        /// <summary>
        /// Complete also needs DisableAfterUse; Found needs only the wrapper to be complete.
        /// </summary>
        public bool Complete { get { return wrapper.Complete && wrapper.DisableAfterUse; } }
        public bool Found { get { return wrapper.Complete; } }

        private void InvestigationStarted(IInteraction interaction)
        {
            // Only the owning investigation's start makes this clue check whether it is active.
            if (interaction as UnityEngine.Object == investigation)
            {
                wrapper.CheckActive();
            }
        }

        private bool StartInteraction()
        {
            if (isRunning)
            {
                return false;
            }

            isRunning = true;

            Singleton<HUD>.Instance.OnClueStarted(this);

            // Invoke finds the method by name, so renaming InteractionEnded breaks this silently.
            Invoke("InteractionEnded", interactionEndDelay);

            OnInteractionStarted?.Invoke(this);

            return true;
        }

        private void InteractionEnded()
        {
            // If aggregates are not done, the delayed call does nothing and the clue waits for
            // OnAggregateEnd.
            if (wrapper && !wrapper.AggregatesComplete)
            {
                return;
            }

            if (!isRunning)
            {
                return;
            }

            isRunning = false;

            Singleton<HUD>.Instance.OnClueEnded(this);

            if (OnInteractionEnded != null)
            {
                OnInteractionEnded(this);
            }
        }

        /// <summary>
        /// Ends the clue without raising OnInteractionEnded.
        /// </summary>
        private void InteractionTerminated()
        {
            if (!isRunning)
            {
                return;
            }

            isRunning = false;

            Singleton<HUD>.Instance.OnClueEnded(this);

        }

        Interaction IInteraction.Wrapper { get { return wrapper; } set { wrapper = value; } }
        InteractionTrigger IInteraction.TriggerType { get { return startOn; } }
        bool IInteraction.BlockingMovement { get { return true; } }
        bool IInteraction.Active
        {
            // A clue is active only while its investigation is running.
            get { return investigation != null && ((IInteraction)investigation).Running; }
        }
        bool IInteraction.Running { get { return isRunning; } }
        public event InteractionStarted OnInteractionStarted;
        public event InteractionEnded OnInteractionEnded;
        public event InteractionExited OnInteractionExited { add { } remove { } }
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

        void IInteraction.OnAggregateStart(IInteraction aggregate)
        {
        }

        void IInteraction.OnAggregateEnd(IInteraction aggregate)
        {
            InteractionEnded();
        }

        void IInteraction.OnTerminationRequisiteEnd(IInteraction terminationRequisite)
        {
            InteractionTerminated();
        }

        bool IInteraction.OnCustomStart()
        {
            if (InteractionHelpers.CheckStart(this, InteractionTrigger.CustomStart))
            {
                return StartInteraction();
            }

            return false;
        }
    }
}

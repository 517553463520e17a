/*
 * Closes the HUD's in-game journal as an interaction step and reports when that step starts and
 * ends. Each IInteraction entry point passes its own trigger to TryCloseJournal, which acts only
 * when that trigger matches the trigger type read back through the wrapper. CloseJournal marks the
 * component running, closes the journal, raises OnInteractionStarted and listens for the journal's
 * OnDialogueClosed. InteractionEnded then clears the running flag and raises OnInteractionEnded,
 * but only once the wrapper's aggregates are complete. The wrapper is created in Awake, before any
 * trigger can be read through it.
 */
using fenlarix.rip;
using fenlarix.rip.ui;

using UnityEngine;

namespace fenlarix.rip
{
    /// <summary>
    /// ExecuteInEditMode makes Unity run Awake in the editor as well, so the wrapper is created
    /// there too.
    /// </summary>
    [ExecuteInEditMode]
    public sealed class CloseJournalInteraction : MonoBehaviour, IInteraction
    {
        [SerializeField, HideInInspector]
        bool isRunning = false;
        [SerializeField, HideInInspector]
        Interaction wrapper;
        public InteractionTrigger startOn = InteractionTrigger.AutoStart;
        Interaction IInteraction.Wrapper { get { return wrapper; } set { wrapper = value; } }
        InteractionTrigger IInteraction.TriggerType { get { return startOn; } }
        bool IInteraction.BlockingMovement { get { return false; } }
        bool IInteraction.Active { get { return true; } }
        bool IInteraction.Running { get { return isRunning; } }
        public event InteractionStarted OnInteractionStarted;
        public event InteractionEnded OnInteractionEnded;
        /// <summary>
        /// Add and remove discard their handlers, so subscribers to OnInteractionExited are never
        /// called.
        /// </summary>
        public event InteractionExited OnInteractionExited { add { } remove { } }
        bool IInteraction.OnUISelect()
        {
            return TryCloseJournal(InteractionTrigger.StartOnUI);
        }

        bool IInteraction.OnAutoStart()
        {
            return TryCloseJournal(InteractionTrigger.AutoStart);
        }

        bool IInteraction.OnStartOnly()
        {
            return TryCloseJournal(InteractionTrigger.StartOnStartOnly);
        }

        bool IInteraction.OnCustomStart()
        {
            return TryCloseJournal(InteractionTrigger.CustomStart);
        }

        bool IInteraction.OnTargetReached(GameObject other)
        {
            return TryCloseJournal(InteractionTrigger.StartOnTargetReached);
        }

        bool IInteraction.OnTriggerEnter(GameObject other)
        {
            return TryCloseJournal(InteractionTrigger.StartOnTouch);
        }

        void IInteraction.OnTriggerExit(GameObject other)
        {
        }

        void IInteraction.OnAggregateStart(IInteraction aggregate)
        {
            // An aggregate start counts as a custom start, so it closes the journal only when the
            // trigger type is CustomStart.
            TryCloseJournal(InteractionTrigger.CustomStart);
        }

        void IInteraction.OnAggregateEnd(IInteraction aggregate)
        {
        }

        void IInteraction.OnTerminationRequisiteEnd(IInteraction terminationRequisite)
        {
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


        private void Awake()
        {
            InteractionHelpers.CreateInteractionWrapper(this);
        }

        private bool TryCloseJournal(InteractionTrigger triggerType)
        {
            // Example: if the wrapper reports AutoStart, a call from OnTriggerEnter passes
            // StartOnTouch, fails this test and returns false without touching the journal.
            if (wrapper.Get().TriggerType == triggerType)
            {
                return CloseJournal();
            }

            return false;
        }

        private bool CloseJournal()
        {
            bool ret = false;

            // A trigger that arrives while a run is in progress returns false, so the journal is
            // closed and OnInteractionStarted raised once per run.
            if (!isRunning)
            {
                isRunning = true;

                string logString = string.Format("In Game Journal closing, using interaction '{0}'.",
                    transform.gameObject.name);
                Debug.Log(logString);

                Singleton<HUD>.Instance.InGameJournalDialogue.OnClose();

                OnInteractionStarted?.Invoke(this);

                // Removing before adding keeps at most one subscription, so repeated runs do not
                // call InteractionEnded twice for one close.
                Singleton<HUD>.Instance.InGameJournalDialogue.OnDialogueClosed -= InteractionEnded;
                Singleton<HUD>.Instance.InGameJournalDialogue.OnDialogueClosed += InteractionEnded;

                ret = true;
            }

            return ret;
        }

        private void InteractionEnded()
        {
            // While aggregate interactions are incomplete the end is ignored, and the handler
            // stays subscribed for a later close.
            if (wrapper && !wrapper.AggregatesComplete)
            {
                return;
            }

            if (!isRunning)
            {
                return;
            }

            Singleton<HUD>.Instance.InGameJournalDialogue.OnDialogueClosed -= InteractionEnded;
            isRunning = false;

            OnInteractionEnded?.Invoke(this);
        }
    }
}

/*
 * Opens the in-game journal when a matching trigger fires. Every start hook goes through
 * TryExamineJournal, which starts only when the wrapper's trigger type matches and nothing is
 * already running. A start optionally loads an overriding journal configuration and then requests
 * the journal shortly afterwards by a delayed Invoke. The interaction ends right after that
 * request, or, with completeOnJournalClose, when the HUD journal dialogue reports that it has
 * closed. Ending is skipped while the game is paused or the wrapper's aggregates are incomplete.
 */
using UnityEngine;
using UnityEngine.Timeline;

namespace fenlarix.rip
{
    [ExecuteInEditMode]
    public sealed class ExamineJournalInteraction : MonoBehaviour, IInteraction
    {
        /// <summary>
        /// When this is assigned, it is loaded before the journal is shown, with
        /// forceSetAsInventoryJournal false.
        /// </summary>
        [SerializeField] JournalConfigurationSO journalOverwriteConfig;
        /// <summary>
        /// When true, completion waits for the journal dialogue to close. When false, the
        /// interaction ends as soon as the show request has been made.
        /// </summary>
        [SerializeField] bool completeOnJournalClose = false;



        public event InteractionStarted OnInteractionStarted;
        public event InteractionEnded OnInteractionEnded;
        public event InteractionExited OnInteractionExited { add { } remove { } }

        [SerializeField] [HideInInspector]          bool isRunning;

        [SerializeField] [HideInInspector] Interaction   wrapper;
        Interaction IInteraction.Wrapper { get{ return wrapper; } set { wrapper = value; } }

        public InteractionTrigger startOn   = InteractionTrigger.AutoStart;
        InteractionTrigger IInteraction.TriggerType      { get { return startOn; } }

        bool IInteraction.BlockingMovement      { get { return false; } }
        bool IInteraction.Active                { get { return true; } }
        bool IInteraction.Running               { get { return isRunning; } }

        bool IInteraction.OnUISelect()
        {
            return TryExamineJournal(InteractionTrigger.StartOnUI);
        }

        bool IInteraction.OnAutoStart()
        {
            return TryExamineJournal(InteractionTrigger.AutoStart);
        }

        bool IInteraction.OnStartOnly()
        {
            return TryExamineJournal(InteractionTrigger.StartOnStartOnly);
        }

        bool IInteraction.OnCustomStart()
        {
            return TryExamineJournal(InteractionTrigger.CustomStart);
        }

        bool IInteraction.OnTargetReached(GameObject other)
        {
            return TryExamineJournal(InteractionTrigger.StartOnTargetReached);
        }

        bool IInteraction.OnTriggerEnter(GameObject other)
        {
            return TryExamineJournal(InteractionTrigger.StartOnTouch);
        }

        void IInteraction.OnTriggerExit(GameObject other)
        {
        }

        void IInteraction.OnAggregateStart(IInteraction aggregate)
        {
            // An aggregate start is treated as a CustomStart, so it opens the journal only when
            // the trigger type is CustomStart.
            TryExamineJournal(InteractionTrigger.CustomStart);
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

        private bool TryExamineJournal(InteractionTrigger triggerType)
        {
            // The trigger is read back through wrapper.Get() rather than from startOn, so wrapper
            // must already be assigned. A mismatch returns false without starting.
            if (wrapper.Get().TriggerType == triggerType)
            {
                return ExamineJournal();
            }
            return false;
        }

        private bool ExamineJournal()
        {
            bool result = false;

            // A second start while running does nothing and reports false, so the journal is not
            // requested twice.
            if (!isRunning)
            {
                isRunning = true;

                if (OnInteractionStarted != null)
                {
                    OnInteractionStarted(this);
                }

                if (completeOnJournalClose)
                {
                    // Removing the handler before adding it leaves exactly one subscription,
                    // however many times the interaction is started.
                    Singleton<HUD>.Instance.InGameJournalDialogue.OnDialogueClosed -= InteractionEnded;
                    Singleton<HUD>.Instance.InGameJournalDialogue.OnDialogueClosed += InteractionEnded;
                }

                Debug.LogFormat("In Game Journal opening, using interaction '{0}'.", gameObject.transform.gameObject.name);

                if (journalOverwriteConfig != null)
                {
                    journalOverwriteConfig.LoadJournal(forceSetAsInventoryJournal: false);
                }

                // The name string must match RequestShowJournal. The short delay lets the journal
                // configuration loaded above be in place before the HUD is asked to show it.
                Invoke("RequestShowJournal", 0.016f);

                result = true;
            }

            return result;
        }
        
        private void RequestShowJournal()
        {
            Singleton<HUD>.Instance.RequestShowInGameJournal(gameObject);

            // Without close-based completion, the interaction ends immediately after asking the
            // HUD to show the journal.
            if (!completeOnJournalClose)
            {
                InteractionEnded();
            }
        }

        private void InteractionEnded()
        {
            // While the game is paused the end is skipped and the dialogue subscription is kept,
            // so a later close or call can still finish the interaction.
            if (GameState.Paused)
            {
                return;
            }

            if (wrapper && !wrapper.AggregatesComplete)
            {
                return;
            }

            if (!isRunning)
            {
                return;
            }

            // The handler is unsubscribed before the flag is cleared, so a single opening produces
            // only one ended event from the dialogue.
            Singleton<HUD>.Instance.InGameJournalDialogue.OnDialogueClosed -= InteractionEnded;

            isRunning = false;

            if (OnInteractionEnded != null)
            {
                OnInteractionEnded(this);
            }
        }
    }
}

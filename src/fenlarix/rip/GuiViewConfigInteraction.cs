/*
 * Applies a GUI view configuration to the HUD while the interaction runs. A start applies
 * guiViewConfigDataSO with this component as owner, raises the started event and sets running. A
 * normal end removes the configuration and raises the ended event, but only once aggregates are
 * complete. A termination removes the configuration silently. Starts come from AutoStart,
 * CustomStart, aggregate starts or the cheat hook. The UI, touch, target and start-only hooks
 * never start it.
 */
using UnityEngine;
using fenlarix.rip.ui;

namespace fenlarix.rip
{
    public sealed class GuiViewConfigInteraction : MonoBehaviour, IInteraction
    {
        [SerializeField] GuiViewConfigDataSO guiViewConfigDataSO;

        [SerializeField] [HideInInspector] private Interaction wrapper;
        public Interaction Wrapper { get { return wrapper; } set { wrapper = value; } }

        [SerializeField] [HideInInspector] private bool running;
        public bool Running { get { return running; } }

        [SerializeField] private InteractionTrigger startOn = InteractionTrigger.AutoStart;
        public InteractionTrigger TriggerType { get { return startOn; } }
        public bool BlockingMovement { get { return false; } }

        public bool Active { get { return true; } }

        public event InteractionStarted OnInteractionStarted;
        public event InteractionEnded OnInteractionEnded;
        public event InteractionExited OnInteractionExited { add { } remove { } }

        public void OnAwake()
        {
        }

        public void OnStart()
        {
        }

        public void OnInitialise()
        {
        }

        /// <summary>
        /// Returns false when already running. The started event is raised before running is set,
        /// so handlers that read Running during the event still see false.
        /// </summary>
        private bool InteractionStarted()
        {
            if(running)
            {
                return false;
            }

            // The component itself is passed with the data, so the HUD can match it against the
            // RemoveGuiViewConfig call made with the same pair.
            Singleton<HUD>.Instance.ApplyGuiViewConfig(guiViewConfigDataSO, this);

            if (OnInteractionStarted != null) 
            {
                OnInteractionStarted(this);
            }

            running = true;

            return true;
        }

        private void InteractionEnded()
        {
            if (!running) { return; }
            // The running check comes first, so an end while idle never consults the wrapper.
            if (wrapper && !wrapper.AggregatesComplete) { return; }

            Singleton<HUD>.Instance.RemoveGuiViewConfig(guiViewConfigDataSO, this);

            if (OnInteractionEnded != null)
            {
                OnInteractionEnded(this);
            }
            // Running is cleared only after the ended event, so handlers still see Running as
            // true.
            running = false;
        }

        /// <summary>
        /// Used for termination requisites: it undoes the HUD change and clears running, but raises
        /// no ended event.
        /// </summary>
        private void InteractionTerminated()
        {
            if (!running) { return; }

            Singleton<HUD>.Instance.RemoveGuiViewConfig(guiViewConfigDataSO, this);

            running = false;
        }

        public bool OnAutoStart()
        {
            if (InteractionHelpers.CheckStart(this, InteractionTrigger.AutoStart))
            {
                InteractionStarted();
            }
            // Can't start twice in the same go.
            return false;
        }

        /// <summary>
        /// This always returns false, so the StartOnStartOnly pass in InteractableObject.OnStart
        /// never starts this component.
        /// </summary>
        public bool OnStartOnly()
        {
            return false;
        }

        /// <summary>
        /// The cheat path skips CheckStart, so the trigger type and the run-once-per-load rule do
        /// not apply to it.
        /// </summary>
        public bool OnCheatStart()
        {
            if(!this.Running)
            {
                return InteractionStarted();
            }
            return false;
        }

        public void OnCheatEnd()
        {
            InteractionEnded();
        }

        bool IInteraction.OnCustomStart()
        {
            if (InteractionHelpers.CheckStart(this, InteractionTrigger.CustomStart))
            {
                return InteractionStarted();
            }
            return false;
        }

        public bool OnUISelect()
        {
            return false;
        }

        public bool OnTargetReached(GameObject go)
        {
            return false;
        }

        bool IInteraction.OnTriggerEnter(GameObject go)
        {
            return false;
        }

        void IInteraction.OnTriggerExit(GameObject go)
        {
        }

        public void OnAggregateStart(IInteraction interaction)
        {
            // Aggregate starts are accepted only when the trigger type is CustomStart and the
            // CheckStart rules pass.
            if (InteractionHelpers.CheckStart(this, InteractionTrigger.CustomStart))
            {
                InteractionStarted();
            }
        }

        public void OnAggregateEnd(IInteraction interaction)
        {
            InteractionEnded();
        }

        public void OnTerminationRequisiteEnd(IInteraction interaction)
        {
            InteractionTerminated();
        }

        void Start()
        {

        }
    }
}

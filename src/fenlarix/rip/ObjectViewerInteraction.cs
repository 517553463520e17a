/*
 * Interaction component that opens the HUD's inventory object viewer on a configured inventory
 * object and marks that object unlocked. Each trigger callback checks its trigger with
 * InteractionHelpers.CheckStart before calling InteractionStarted. The cheat start skips that
 * check but still refuses while the viewer is running. OnInitialise subscribes InteractionEnded to
 * the viewer dialogue's closed event. Closing the dialogue, an aggregate end or the cheat end then
 * raises the ended event and clears the running flag.
 */
using fenlarix.rip.ui;
using UnityEngine;

namespace fenlarix.rip {
    [ExecuteInEditMode]
    public sealed class ObjectViewerInteraction : MonoBehaviour, IInteraction {
        #pragma warning disable 0067
        public event InteractionStarted OnInteractionStarted;
        public event InteractionEnded OnInteractionEnded;
        public event InteractionExited OnInteractionExited
        {
            add { }
            remove { }
        }
        #pragma warning restore 0067
        
        [SerializeField]
        private InventoryObjectSO viewableObjectSo;
        [SerializeField]
        private InteractionTrigger startOn = InteractionTrigger.CustomStart;
        [SerializeField]
        private bool startOnUI;

        [SerializeField, HideInInspector]
        private Interaction wrapper;
        [SerializeField, HideInInspector]
        private bool running;

        public Interaction Wrapper {
            get => this.wrapper;
            set => this.wrapper = value;
        }

        /// <summary>
        /// The UI flag overrides the configured trigger: with startOnUI set, the trigger is
        /// StartOnUI whatever startOn holds.
        /// </summary>
        public InteractionTrigger TriggerType 
            => this.startOnUI ? InteractionTrigger.StartOnUI : this.startOn;

        public bool BlockingMovement => true;
        public bool Running => this.running;
        public bool Active => true;

        private void Awake() {
            // Because of ExecuteInEditMode this also runs in the editor.
            InteractionHelpers.CreateInteractionWrapper(this);
        }
        public void OnAwake() {
        }

        public void OnStart() {
        }

        public void OnInitialise() {
            var objViewer = Singleton<HUD>.Instance.InventoryObjectDialogue;
            // This subscription lets closing the viewer end the interaction. Without it, only an
            // aggregate end or the cheat end would stop it.
            objViewer.OnDialogueClosed += this.InteractionEnded;
            objViewer.LoadInventoryObject(this.viewableObjectSo);
        }

        private bool InteractionStarted() {
            // The viewer is not reopened while this interaction already has it open; the caller
            // gets false.
            if (this.running) {
                return false;
            }

            var hud = Singleton<HUD>.Instance;
            hud.OnInteractionStarted(this);
            // The object is unlocked before the viewer is shown, and nothing here resets it when
            // the dialogue closes.
            this.viewableObjectSo.Unlocked = true;
            hud.InventoryObjectDialogue.SetInventoryObject(this.viewableObjectSo);
            hud.ShowObjectViewer();

            // The started event fires before running is set, so a listener that reads Running
            // during the event sees false.
            OnInteractionStarted?.Invoke(this);

            this.running = true;
            return true;
        }

        private void InteractionEnded() {
            if (!this.running) {
                return;
            }

            // The ended event is raised while Running is still true; the flag is cleared
            // afterwards.
            OnInteractionEnded?.Invoke(this);
            this.running = false;
        }
        
        public bool OnAutoStart() {
            if(InteractionHelpers.CheckStart(this, InteractionTrigger.AutoStart)) {
                return this.InteractionStarted();
            }
            return false;
        }

        public bool OnStartOnly() {
            if(InteractionHelpers.CheckStart(this, InteractionTrigger.StartOnStartOnly)) {
                return this.InteractionStarted();
            }
            return false;
        }

        public bool OnCheatStart() {
            // This skips the trigger check, so the viewer can be opened whatever trigger type is
            // configured.
            if(!this.Running) {
                return this.InteractionStarted();
            }
            return false;
        }
        public void OnCheatEnd() => this.InteractionEnded();

        public bool OnUISelect() {
            if(InteractionHelpers.CheckStart(this, InteractionTrigger.StartOnUI)) {
                return this.InteractionStarted();
            }
            return false;
        }

        bool IInteraction.OnCustomStart() {
            if(InteractionHelpers.CheckStart(this, InteractionTrigger.CustomStart)) {
                return this.InteractionStarted();
            }
            return false;
        }
        public bool OnTargetReached(GameObject go) {
            if(InteractionHelpers.CheckStart(this, InteractionTrigger.StartOnTargetReached)) {
                return this.InteractionStarted();
            }
            return false;
        }

        bool IInteraction.OnTriggerEnter(GameObject go) {
            if(InteractionHelpers.CheckStart(this, InteractionTrigger.StartOnTouch)) {
                return this.InteractionStarted();
            }
            return false;
        }
        void IInteraction.OnTriggerExit(GameObject go) {
        }

        public void OnAggregateStart(IInteraction interaction) {
            if (InteractionHelpers.CheckStart(this, InteractionTrigger.CustomStart)) {
                this.InteractionStarted();
            }
        }
        public void OnAggregateEnd(IInteraction interaction) => this.InteractionEnded();
        public void OnTerminationRequisiteEnd(IInteraction interaction) {
        }
    }
}

/*
 * Interaction component that unloads a named additive scene once when triggered. Each start
 * callback goes through TryUnloadScene, which continues only when the wrapper's trigger type
 * matches that callback's trigger. UnloadScene then sets the running flag, starts a coroutine and
 * raises the started event. The coroutine asks the additive scene loader to unload and polls its
 * status each frame until it is idle or removed. It then schedules InteractionEnded, which clears
 * the flag and raises the ended event.
 */
using System.Collections;
using fenlarix.rip.ui;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace fenlarix.rip {
    public sealed class LevelUnload : MonoBehaviour, IInteraction {
        #pragma warning disable 0067
        public event InteractionStarted OnInteractionStarted;
        public event InteractionEnded OnInteractionEnded;
        /// <summary>
        /// Exit events are never raised here, so the accessors discard subscribers.
        /// </summary>
        public event InteractionExited OnInteractionExited {
            add {}
            remove {}
        }
        #pragma warning restore 0067

        [SerializeField]
        private string sceneToUnload;
        [SerializeField, HideInInspector]
        private bool isRunning;

        [SerializeField, HideInInspector]
        private Interaction wrapper;
        Interaction IInteraction.Wrapper {
            get {
                return this.wrapper;
            }

            set {
                this.wrapper = value;
            }
        }

        InteractionTrigger IInteraction.TriggerType => InteractionTrigger.AutoStart;
        bool IInteraction.BlockingMovement => false;
        bool IInteraction.Active => true;
        bool IInteraction.Running => this.isRunning;

        void IInteraction.OnTriggerExit(GameObject other) {
        }
        
        bool IInteraction.OnUISelect() 
            => this.TryUnloadScene(InteractionTrigger.StartOnUI);

        bool IInteraction.OnAutoStart()
            => this.TryUnloadScene(InteractionTrigger.AutoStart);

        bool IInteraction.OnStartOnly()
            => this.TryUnloadScene(InteractionTrigger.StartOnStartOnly);

        bool IInteraction.OnCustomStart()
            => this.TryUnloadScene(InteractionTrigger.CustomStart);


        bool IInteraction.OnTargetReached(GameObject other)
            => this.TryUnloadScene(InteractionTrigger.StartOnTargetReached);

        bool IInteraction.OnTriggerEnter(GameObject other)
            => this.TryUnloadScene(InteractionTrigger.StartOnTouch);

        void IInteraction.OnAggregateStart(IInteraction aggregate) {
        }

        void IInteraction.OnAggregateEnd(IInteraction aggregate) {
        }

        void IInteraction.OnTerminationRequisiteEnd(IInteraction terminationRequisite) {
        }

        public void OnAwake() {
        }

        public void OnStart() {
        }

        public void OnInitialise() {
        }

        private void Update() {
            
        }

        private void InteractionEnded() {
            // This guard means the ended event fires at most once per unload.
            if (!this.isRunning) {
                return;
            }

            this.isRunning = false;
            this.OnInteractionEnded?.Invoke(this);
        }

        private bool TryUnloadScene(InteractionTrigger triggerType) {
            // The comparison uses the wrapper's trigger type. For example, OnTriggerEnter unloads
            // only when the wrapper reports StartOnTouch; any other callback returns false.
            var theWrapper = this.wrapper.Get();
            if (theWrapper.TriggerType == triggerType) {
                return this.UnloadScene();
            }

            return false;
        }

        public bool UnloadScene() {
            // This guard blocks re-entry, so a second trigger while the coroutine is still polling
            // returns false and starts no second unload.
            if (this.isRunning) {
                return false;
            }
            
            this.isRunning = true;
            this.StartCoroutine(this.RequestSceneUnload());
            this.OnInteractionStarted?.Invoke(this);
            return true;
        }

        private IEnumerator RequestSceneUnload() {
            var msg = $"Attempting to unload scene '{this.sceneToUnload}'.";
            Debug.Log(msg);
            yield return Singleton<SceneLoaderAdditive>.Instance.Unload(this.sceneToUnload);

            SceneLoadStatus status;
            // The loop polls once per frame. Any status other than idle or removed keeps it going,
            // so Running stays true until the loader settles.
            do {
                status = Singleton<SceneLoaderAdditive>.Instance.GetStatus(this.sceneToUnload);
                msg = $"scene '{this.sceneToUnload}': Unload status is {status}";
                Debug.Log(msg);
                yield return null;
            } while(status != SceneLoadStatus.eSLS_Idle 
                    && status != SceneLoadStatus.eSLS_Removed);
            
            Debug.Log(msg);
            msg = $"scene '{this.sceneToUnload}' is unloaded.";

            Debug.Log(msg);
            // Ending is deferred by 0.016 s, roughly one frame at 60 fps. Invoke looks the method
            // up by name, so renaming InteractionEnded means updating this string.
            this.Invoke("InteractionEnded", 0.016f);
        }
    }
}

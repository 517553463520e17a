/*
 * A scene-setup participant that, during the coordinator's initialise step, links every Entity
 * under this object, inactive ones included, to its EntitySO, so the asset treats that placed
 * object as its instance. It registers with StageCoordinator in Awake, but only while playing. It
 * unregisters once setup completes or when it is destroyed, and it can deactivate its GameObject
 * after the fixup.
 */
using UnityEngine;

namespace fenlarix.rip {
    [DisallowMultipleComponent]
    [RequireComponent(typeof(Entity))]
    public sealed class EntityFixupPlacedInstances : MonoBehaviour, ISceneSetup {
        [SerializeField]
        private bool DisableAfterSetup;

        private bool applicationQuitting;
        private bool firstLoad = true;

        SceneSetupPriority ISceneSetup.Priority => SceneSetupPriority.Default;

        void ISceneSetup.Register() => StageCoordinator.Instance.RegisterSceneSetupInterface(this);

        void ISceneSetup.Unregister() {
            if (StageCoordinator.Instance) {
                StageCoordinator.Instance.UnregisterSceneSetupInterface(this);
            }
        }

        void ISceneSetup.OnSceneBeacon() { }

        void ISceneSetup.OnAwake() { }

        void ISceneSetup.OnInitialise() => Initialise();

        void ISceneSetup.OnStart() { }

        void ISceneSetup.OnSceneSetupComplete() => ((ISceneSetup)this).Unregister();

        void Awake() {
            if (Application.isPlaying) {
                ((ISceneSetup)this).Register();
            }
        }

        /// <summary>
        /// Skipped once OnApplicationQuit has run.
        /// </summary>
        void OnDestroy() {
            if (!applicationQuitting && Application.isPlaying) {
                ((ISceneSetup)this).Unregister();
            }
        }

        void OnApplicationQuit() => applicationQuitting = true;

        private void Initialise() {
            if (!firstLoad) {
                return;
            }
            var placedInstances = GetComponentsInChildren<Entity>(true);
            foreach (var placedInstance in placedInstances) {
                // Entities with no assigned asset are skipped.
                if (!placedInstance.so) {
                    continue;
                }
                placedInstance.so.FixupWithExistingInstance(placedInstance);
            }

            // Deactivation happens after every fixup, so all child entities are linked first.
            if (DisableAfterSetup) {
                gameObject.SetActive(false);
            }
        }
    }
}

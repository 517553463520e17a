/*
 * Switches scene objects on and off by matching them against lists of entity scriptable objects,
 * either when this component is triggered or through the static ToggleObjects call that other code
 * can use directly. The static useFastPath flag picks one of two strategies for every caller. The
 * fast one asks each listed entity for its Root object, and the slow one scans every Entity
 * component in loaded scenes and compares its so field. Both finish by flagging the
 * DrawMultipleTargetObjects command buffer dirty. That projector reference is static, so the last
 * instance to run Awake sets it for everyone.
 */
using System.Collections.Generic;
using UnityEngine;

namespace fenlarix.rip {
    public sealed class EnableDisableObjects : MonoBehaviour, ITriggerable {
        [Tooltip("Find objects using their ESO and switch them ON when the camera becomes active")]
        [SerializeField] private EntityCollectionSO ESOsToEnable; 
        [Tooltip("Find objects using their ESO and turn them OFF when the camera becomes active")]
        [SerializeField] private EntityCollectionSO ESOsToDisable;

        /// <summary>
        /// Shared by every caller of ToggleObjects; while false, the scene-scan path is used.
        /// </summary>
        public static bool useFastPath = false;
        private static DynamicShadowProjector.DrawMultipleTargetObjects dmto = null;

        private void Awake() {
            dmto = FindObjectOfType<DynamicShadowProjector.DrawMultipleTargetObjects>();
        }
        
        public bool OnTrigger() {
            // An unassigned collection is passed as null, which each path treats as an empty list;
            // the toggle is always true here, so the enable list is switched on and the disable
            // list off.
            ToggleObjects((ESOsToEnable) ? ESOsToEnable.Items : null, (ESOsToDisable) ? ESOsToDisable.Items : null, true);

            return true;
        }

        public static void ToggleObjects(List<EntitySO> ESOsToEnable, List<EntitySO> ESOsToDisable, bool activationToggle) {
            if (useFastPath) {
                // Only this path re-finds the projector when the cached one is missing or
                // destroyed; the slow path uses whatever Awake stored, which may be null.
                if (!dmto) {
                    dmto = FindObjectOfType<DynamicShadowProjector.DrawMultipleTargetObjects>();
                }
                ToggleObjectsFast(ESOsToEnable, ESOsToDisable, activationToggle, dmto);
            } else {
                ToggleObjectsSlow(ESOsToEnable, ESOsToDisable, activationToggle, dmto);
            }
        }

        private static void ToggleObjectsFast(List<EntitySO> ESOsToEnable, List<EntitySO> ESOsToDisable, bool activationToggle, DynamicShadowProjector.DrawMultipleTargetObjects dmto) {

            if (ESOsToEnable != null) {
                foreach (var e in ESOsToEnable) {
                    // Null entries and entities with no Root are logged and skipped, so the rest
                    // of the list is still processed.
                    if (!e) {
                        Debug.LogError("Missing Entity in objects to enable list!");
                        continue;
                    }

                    var root = e.Root;
                    if (!root) {
                        Debug.LogErrorFormat("No instance of entity found! {0}", e.name);
                        continue;
                    }

                    root.SetActive(activationToggle);
                }
            }

            if (ESOsToDisable != null) {
                foreach (var e in ESOsToDisable) {
                    if (!e) {
                        Debug.LogError("Missing Entity in objects to enable list!");
                        continue;
                    }

                    var root = e.Root;
                    if (!root) {
                        Debug.LogErrorFormat("No instance of entity found! {0}", e.name);
                        continue;
                    }

                    // The disable list always receives the opposite state, so calling with false
                    // reverses a previous call: the enable list goes off and the disable list
                    // comes back on.
                    root.SetActive(!activationToggle);
                }
            }

            if (dmto) {
                dmto.SetCommandBufferDirty();
            }
        }

        private static void ToggleObjectsSlow(List<EntitySO> ESOsToEnable, List<EntitySO> ESOsToDisable, bool activationToggle, DynamicShadowProjector.DrawMultipleTargetObjects dmto) {
            // This also returns inactive objects and assets not in any scene, which is why the
            // scene check below is needed.
            var entities = Resources.FindObjectsOfTypeAll<Entity>();

            var entityCount = (ESOsToEnable == null ? 0 : ESOsToEnable.Count) + (ESOsToDisable == null ? 0 : ESOsToDisable.Count);

            // With both lists null or empty the scan is skipped, but the projector is still
            // flagged afterwards.
            if (entityCount > 0) {
                foreach (var entity in entities) {
                    // Skip prefab assets and other objects that do not live in a loaded scene.
                    if (!entity.gameObject.scene.IsValid()) {
                        continue;
                    }
                    if (ESOsToEnable != null) {
                        for (int i = 0; i < ESOsToEnable.Count; i++) {
                            if (entity.so == ESOsToEnable[i]) {
                                // true && activationToggle is simply activationToggle; the break
                                // stops at the first matching entry.
                                entity.gameObject.SetActive(true && activationToggle);
                                break;
                            }
                        }
                    }

                    // An entity whose so appears in both lists is handled by this loop last, so
                    // the disable-list state wins.
                    if (ESOsToDisable != null) {
                        for (int i = 0; i < ESOsToDisable.Count; i++) {
                            if (entity.so == ESOsToDisable[i]) {
                                entity.gameObject.SetActive(false || !activationToggle);
                                break;
                            }
                        }
                    }
                }
            }

            if (dmto) {
                dmto.SetCommandBufferDirty();
            }
        }
    }
}

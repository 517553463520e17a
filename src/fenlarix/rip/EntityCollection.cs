/*
 * A component that ties a collection asset's lifetime to its own. On Awake it adds the
 * collection's entities to the EntitySingletons reference counts, and on destruction it removes
 * them. Both steps are skipped when no singleton instance exists.
 */
using UnityEngine;

namespace fenlarix.rip {
    public sealed class EntityCollection : MonoBehaviour, ICollectionHandler<EntityCollectionSO, EntitySO> {
        [SerializeField]
        private EntityCollectionSO collection;

        public EntityCollectionSO Collection {
            get => collection;
            set => collection = value;
        }

        void Awake() {
            var singleton = EntitySingletons.Instance;
            // ReferenceEquals tests for a true null and bypasses Unity's overloaded equality for
            // destroyed objects.
            if (ReferenceEquals(singleton, null)) {
                return;
            }
            singleton.Add(collection);
        }

        void OnDestroy() {
            var singleton = EntitySingletons.Instance;
            if (ReferenceEquals(singleton, null)) {
                return;
            }
            singleton.Remove(collection);
        }
    }
}

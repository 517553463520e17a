/*
 * A component linking a scene object to its EntitySO asset. so and Data are two names for the same
 * serialized reference, and only one such component is allowed per GameObject.
 */
using UnityEngine;

namespace fenlarix.rip {
    [DisallowMultipleComponent]
    public sealed class Entity : MonoBehaviour, IInstance<Entity, EntitySO> {
        [SerializeField]
        private EntitySO entitySO;

        public EntitySO so {
            get => entitySO;
            set => entitySO = value;
        }

        public EntitySO Data {
            get => so;
            set => so = value;
        }
    }
}

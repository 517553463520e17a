/*
 * A creatable asset holding a single EntityID, exposed read-only through Id.
 */
using UnityEngine;

namespace fenlarix.rip {
    [CreateAssetMenu(fileName = "EntityID_SO", menuName = "Scriptable Objects/Gameplay/EntityID_SO", order = 1)]
    public sealed class EntityID_SO : ScriptableObject, IEntityID {
        [SerializeField]
        private EntityID id = new EntityID();

        public EntityID Id => id;
    }
}

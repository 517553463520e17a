/*
 * An asset listing EntitySO references, which EntityCollection passes to EntitySingletons to be
 * added or removed as a group. EntitySingletons skips nulls, and each repeat counts once.
 */
using UnityEngine;
using System.Collections.Generic;

namespace fenlarix.rip {
    [CreateAssetMenu(fileName = "EntityCollection", menuName = "Scriptable Objects/Entity Collection", order = 1)]
    public sealed class EntityCollectionSO : ScriptableObject, ICollectionSO<EntityCollectionSO, EntitySO> {
        [SerializeField]
        private List<EntitySO> data = new List<EntitySO>();

        public List<EntitySO> Items {
            get => data;
            set => data = value;
        }
    }
}

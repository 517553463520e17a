using UnityEngine;

namespace fenlarix.rip {
    /// <summary>
    /// Class that is only used for creating entity catalogue SO's
    /// </summary>
    [System.Serializable]
    public sealed class EntityCatalogueObject : MonoBehaviour {
        /// <summary>
        /// Holds the catalogue SO so that editor tooling can build or edit it.
        /// </summary>
        [SerializeField] public EntityCatalogueSO data;
    }
}

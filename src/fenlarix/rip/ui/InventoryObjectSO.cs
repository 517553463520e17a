/*
 * Asset describing an inventory object through its 3D prefab, title and description text, plus a
 * runtime Unlocked flag.
 */
using UnityEngine;

namespace fenlarix.rip.ui
{
    [CreateAssetMenu(fileName = "InventoryData", menuName = "Scriptable Objects/UI/Inventory Object", order = 5)]
    public sealed class InventoryObjectSO : ScriptableObject
    {
        [SerializeField] GameObject  _3dObjectPrefab;
        [SerializeField] string      _titleText;
        [SerializeField] string      descriptionText;

        /// <summary>
        /// An auto-property that Unity does not serialize, so it starts false on load and changes
        /// only when code sets it.
        /// </summary>
        public bool     Unlocked        { get; set; } = false;
        public GameObject   ObjectPrefab    => _3dObjectPrefab;
        public string   TitleText       => _titleText;
        public string   DescriptionText => descriptionText;
    }
}

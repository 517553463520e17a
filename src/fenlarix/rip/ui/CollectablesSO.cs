/*
 * Asset listing the collectable items together with a locked-item icon and a localisation path
 * string, all exposed through read-only getters.
 */
using UnityEngine;

namespace fenlarix.rip.ui
{
    [CreateAssetMenu(fileName = "Collectables", menuName = "Scriptable Objects/UI/Collectables", order = 5)]
    public sealed class CollectablesSO : ScriptableObject
    {
        [SerializeField] CollectableItemDataSO[]        collectableItems;                       // accessed by the Game Code
        [SerializeField] private Sprite                 lockedItemIcon;
        [SerializeField] private string                 localisationPath;

        /// <summary>
        /// Returns the serialized array itself rather than a copy.
        /// </summary>
        public CollectableItemDataSO[] CollectableItems => collectableItems;
        public Sprite                   LockedItemIcon  => lockedItemIcon;
        public string                   LocalisationPath=> localisationPath;
    }
} // namespace fenlarix.rip.ui

using UnityEngine;

namespace fenlarix.rip.ui
{
    [CreateAssetMenu(fileName = "CollectableItem", menuName = "Scriptable Objects/UI/CollectableItem", order = 6)]
    public sealed class CollectableItemDataSO : ScriptableObject, IEntityID
    {
        /// <summary>
        /// Name, description and prefab all come from this inventory object, so it must be
        /// assigned.
        /// </summary>
        [SerializeField] InventoryObjectSO  inventoryObjectSO;
        [SerializeField] private Sprite icon;
        [SerializeField] private CollectableItemSaveData    saveData;
        [SerializeField] private EntityID id = new EntityID();

        // Props
        private string name         => InventoryObjectSO.TitleText;
        /// <summary>
        /// Private wrappers exposed through the public props below.
        /// </summary>
        private string description  => InventoryObjectSO.DescriptionText;
        private GameObject prefab   => InventoryObjectSO.ObjectPrefab;
        public EntityID Id          => id;
        public bool     Unlocked    => saveData.Unlocked;

        // public props
        public string   Name        => name;
        public string   Description => description;
        public GameObject Prefab    => prefab;
        public Sprite   Icon        => icon;

        public InventoryObjectSO InventoryObjectSO => inventoryObjectSO;

        // Methods
        public void Unlock()     // method used by game code
        {
            // Both the save record and the shared inventory object are marked unlocked, so the
            // inventory shows it without reloading.
            saveData.Unlocked = inventoryObjectSO.Unlocked = true;
            
            Save();
        }

        public void Load()      // Invoked by game code to load
        {
            // The stored record replaces saveData, and the inventory flag is copied from it.
            saveData = CollectableItemSaveData.Load(id);
            inventoryObjectSO.Unlocked = saveData.Unlocked;
        }

        private void Save()     // Called internally to save state
        {
            saveData.Save(id);
        }
    }  // public class CollectableItemDataSO : ScriptableObject
}  // namespace fenlarix.rip.ui

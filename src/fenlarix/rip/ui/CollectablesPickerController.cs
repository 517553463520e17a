/*
 * Builds the collectables picker with one item per collectable, each parented under the attach
 * point and given its icon, locked sprite and unlock state. Selection arrives by two routes: a
 * picker item's own callback reaches OnItemSelected, and the HUD viewer's item-changed event
 * reaches SelectInventoryItem. SelectInventoryItem also refreshes the unlock state and scrolls to
 * the item without firing its callback. Awake must create the lookup and find the AnimatedPicker
 * before Initialise runs. Initialise then runs at most once.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Picker;
namespace fenlarix.rip.ui
{
    public sealed class CollectablesPickerController : MonoBehaviour, IPickerItemController
    {
        [SerializeField]
        private CollectablesSO collectablesData;
        [SerializeField]
        private CollectablesPickerItemData collectablesPickerItemData;
        [SerializeField]
        private PickerScrollRect pickerScrollRect;
        [SerializeField]
        private GameObject pickerItemPrefab;
        [SerializeField]
        private RectTransform pickerItemAttachPoint;
        private AnimatedPicker animatedPicker;
        private Dictionary<PickerItem, IPickerItem> pickerItemLookup;
        private PickerItem selectedItem;

        /// <summary>
        /// Maps each collectable's inventory object to its picker item. Dictionary.Add throws if
        /// two collectables share an inventory object.
        /// </summary>
        public Dictionary<InventoryObjectSO, CollectablesPickerItem> collectablePickerItem_LUT = new Dictionary<InventoryObjectSO, CollectablesPickerItem>();
        public Dictionary<PickerItem, IPickerItem> PickerItemLookup
        {
            get { return pickerItemLookup; }
        }
        private void Awake()
        {
            animatedPicker = GetComponent<AnimatedPicker>();
            pickerItemLookup = new Dictionary<PickerItem, IPickerItem>();
        }
        private void Start() { if (!_isInitialised) Initialise(); }
        private bool _isInitialised = false;
        public void Initialise()
        {
            if (_isInitialised) { return; }
            GameObject pickerItemGO = null;
            RectTransform pickerItemRect = null;
            List<Image> images = new List<Image>();
            PickerItem pickerItem;
            IPickerItem iPickerItem;
            CollectablesPickerItem collectablePickerItem;
            int pickerItemCount = 0;
            // An item without a CollectablesPickerItem is logged and skipped. It stays parented in
            // the scene but gets no data, image or lookup entry.
            foreach (CollectableItemDataSO itemData in collectablesData.CollectableItems)
            {
                pickerItemGO = GameObject.Instantiate(pickerItemPrefab);
                pickerItem = pickerItemGO.GetComponentInChildren<PickerItem>();
                iPickerItem = pickerItemGO.GetComponentInChildren<IPickerItem>();

                pickerItemRect = pickerItemGO.GetComponent<RectTransform>();
                pickerItemRect.SetParent(pickerItemAttachPoint);
                // SetParent keeps world scale by default, so the scale is reset to keep the item
                // at its prefab size under the attach point.
                pickerItemRect.localScale = Vector3.one;

                collectablePickerItem = iPickerItem as CollectablesPickerItem;
                if (null == collectablePickerItem) { Debug.LogError("No CollectablesPickerItem found - check setup!"); continue; }

                collectablePickerItem.CollectableItemData = itemData;
                HUD.Instance.LoadCollectableItem(itemData);

                images.Add(collectablePickerItem.GetComponent<Image>());
                InitialisePickerItem(pickerItem);
                collectablePickerItem.SetIconSprite(itemData.Icon);
                collectablePickerItem.SetLockedItemSprite(collectablesData.LockedItemIcon);
                collectablePickerItem.Unlocked = itemData.InventoryObjectSO.Unlocked;

                collectablePickerItem_LUT.Add(itemData.InventoryObjectSO, collectablePickerItem);
            }
            // Images are passed in the order of CollectableItems, minus any skipped entries.
            animatedPicker.SetImages(images.ToArray());
            _isInitialised = true;
            // Subscribed last, so viewer changes only arrive once the lookup is filled.
            HUD.Instance.CollectableObjectDialogue.InventoryObjectViewer.OnItemChangedCallback += SelectInventoryItem;
        }
        public void SelectInventoryItem(InventoryObjectSO item, string title, string description)
        {
            // Inventory objects that are not in the collectables data are ignored.
            if (collectablePickerItem_LUT.ContainsKey(item))
            {
                collectablePickerItem_LUT[item].Unlocked = item.Unlocked;
                OnItemSelected(collectablePickerItem_LUT[item].PickerItem);

                collectablePickerItem_LUT[item].PickerItem.ScrollToSelfImmediatelyWithoutCallback();
            }
        }
        /// <summary>
        /// Tells every registered item whether it is the given one, so exactly one item is selected
        /// when the given item is registered.
        /// </summary>
        public void OnItemSelected(PickerItem pickerItem)
        {
            selectedItem = pickerItem;
            foreach (KeyValuePair<PickerItem, IPickerItem> entry in pickerItemLookup)
            {
                entry.Value.Select(entry.Key == pickerItem);
            }
        }
        /// <summary>
        /// Initialises the item, then registers it and wires its selection event. If there is no
        /// CollectablesPickerItem on the same object, it logs and returns, and the item stays out
        /// of the lookup.
        /// </summary>
        public void InitialisePickerItem(PickerItem pickerItem)
        {
            pickerItem.Initialise();
            CollectablesPickerItem pickerItemController = pickerItem.GetComponent<CollectablesPickerItem>();
            if (null == pickerItemController)
            {
                Debug.Log(string.Format("No IPickerItem component on pickerItem ({0}) - check setup!", pickerItem.gameObject.name));
                return;
            }
            PickerItemLookup.Add(pickerItem, pickerItemController);
            pickerItem.OnPickerItemSelected += pickerItemController.OnPickerItemSelectedCallback;
            pickerItemController.Initialise(this, collectablesPickerItemData, pickerScrollRect);
        }
    }
}

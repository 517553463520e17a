/*
 * Links an inventory tab to the collectables UI. Once Initialise has run, the sibling
 * InventoryTabController's show and hide callbacks switch three things on or off together: the HUD
 * collectables viewer, the picker object and the inventory header underside overlay. OnDestroy
 * removes those subscriptions.
 */
using UnityEngine;
using fenlarix.rip;
using fenlarix.rip.ui;

[RequireComponent(typeof(InventoryTabController))]
public sealed class CollectablesTab : MonoBehaviour
{

    [SerializeField]
    private GameObject _collectables3dViewPrefab;
    [SerializeField]
    private RectTransform _collectablesMenutAttachPoint;

    private GameObject _collectables3dViewGO;


    private InventoryTabController _inventoryTabController;
    private InventoryDragHandler _inventoryDragHandler;

    private GameObject _collectablesPickerGO = null;

    private bool _isInitialised;

    /// <summary>
    /// Must run before the tab is first shown, because Show and Hide use the picker object stored
    /// here. Calling it again adds Show and Hide to the callbacks a second time.
    /// </summary>
    public void Initialise(GameObject collectablesPickerGO)
    {
        _inventoryTabController = GetComponent<InventoryTabController>();
        if (_inventoryTabController)
        {
            _inventoryTabController.OnTabShowCallback += Show;
            _inventoryTabController.OnTabHideCallback += Hide;
        }
        _collectablesPickerGO = collectablesPickerGO;
    }
    public void Show()
    {
        HUD.Instance.ShowCollectablesViewer(true);
        _collectablesPickerGO.SetActive(true);
        HUD.Instance.InventoryScreen.Inventory.ShowHeaderUndersideOverlay(true);
    }
    public void Hide()
    {
        HUD.Instance.HideCollectablesViewer();
        _collectablesPickerGO.SetActive(false);
        HUD.Instance.InventoryScreen.Inventory.HideHeaderUndersideOverlay();
    }
    /// <summary>
    /// Unsubscribes only while the controller still exists. Unity's null check then skips a
    /// controller that has already been destroyed.
    /// </summary>
    private void OnDestroy()
    {
        if (_inventoryTabController)
        {
            _inventoryTabController.OnTabShowCallback -= Show;
            _inventoryTabController.OnTabHideCallback -= Hide;
        }
        if (_collectables3dViewGO) { Destroy(_collectables3dViewGO); _collectables3dViewGO = null; }
    }
}

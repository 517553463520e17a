/*
 * Shows and hides the inventory by toggling its canvas, and calls InventoryTabsManager.OnHide on
 * every hide so the open tab is hidden too. Start hides the screen, so it begins closed. The close
 * button plays a sound and asks the HUD to hide the inventory.
 */
using UnityEngine;

namespace fenlarix.rip.ui
{
  [RequireComponent(typeof(Inventory))]
  public sealed class InventoryScreen : MonoBehaviour
  {
    [SerializeField] private Canvas canvas;
    [SerializeField] private InventoryBackgroundImage _inventoryBackgroundImage;

    private InventoryTabsManager _tabsManager;
    private Inventory _inventory;
    
    public bool Showing => canvas.enabled;
    public Inventory Inventory => _inventory;
    public InventoryBackgroundImage InventoryBackgroundImage => _inventoryBackgroundImage; 

    private void Awake()
    {
      this._inventory = this.GetComponentInChildren<Inventory>(true);
      // The tabs manager must be on this same object; Hide and HideOnStart call it without a null
      // check.
      this._tabsManager = this.GetComponent<InventoryTabsManager>();
    }

    private void Start()
    {
      this.HideOnStart();
    }

    public void Show()
    {
      // Returns early when the canvas is already on; tabs are shown by
      // InventoryTabsManager.OnShow, which InventoryShowHideAnim calls when its animation ends.
      if (canvas.enabled) return;

      this.Show(true);
    }

    public void Hide()
    {
      this.Show(false);

      this._tabsManager.OnHide();
    }

    private void HideOnStart()
    {
      this.Show(false);
      this._tabsManager.OnHide();
    }

    private void Show(bool bShow)
    {
      canvas.enabled = bShow;
    }
    
    public void OnCloseInventoryButtonPressed()
    {
      AkSoundEngine.PostEvent(AkEventId.PLAY_SCREEN_CLOSE, this.gameObject);
      Singleton<HUD>.Instance.HideInventory();
    }
  }
}

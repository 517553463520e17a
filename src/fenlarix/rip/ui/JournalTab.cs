/*
 * Connects an inventory tab to the journal. When the tab shows, the journal load manager's
 * inventory view is shown. When it hides, the HUD's in-game journal dialogue is hidden. The
 * handlers are subscribed in Awake on the InventoryTabController found on this object or its
 * children, and removed in OnDestroy.
 */
using UnityEngine;

namespace fenlarix.rip.ui
{
  [RequireComponent(typeof(InventoryTabController))]
  public class JournalTab : MonoBehaviour
  {
    private InventoryTabController _inventoryTabController;

    private void Awake()
    {
      _inventoryTabController = GetComponentInChildren<InventoryTabController>(true);
      if (_inventoryTabController)
      {
        _inventoryTabController.OnTabShowCallback += this.Show;
        _inventoryTabController.OnTabHideCallback += this.Hide;
      }
    }

    void Start()
    {

    }

    private void Show()
    {
      Singleton<JournalLoadManager>.Instance.InventoryJournalViewController.Show();
    }

    private void Hide()
    {
      Singleton<HUD>.Instance.InGameJournalDialogue.HideDialogue();
    }

    /// <summary>
    /// Removes the same two handlers so the tab controller does not call into this component after
    /// it is destroyed.
    /// </summary>
    private void OnDestroy() {
      if (_inventoryTabController)
      {
        _inventoryTabController.OnTabShowCallback -= this.Show;
        _inventoryTabController.OnTabHideCallback -= this.Hide;
      }      
    }
  }
}

/*
 * Connects an inventory tab to the inventory background image. Showing the tab sets the serialized
 * sprite and shows the image. Hiding it hides the image and then clears the sprite. The handlers
 * are subscribed in Awake on the required InventoryTabController on this object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace fenlarix.rip.ui
{
  [RequireComponent(typeof(InventoryTabController))]
  public sealed class MapTab : MonoBehaviour
  {
    [SerializeField]
    private Sprite _backgroundSprite;

    private InventoryTabController _inventoryTabController;

    private void Awake()
    {
      _inventoryTabController = GetComponent<InventoryTabController>();
      if (_inventoryTabController)
      {
        _inventoryTabController.OnTabShowCallback += this.Show;
        _inventoryTabController.OnTabHideCallback += this.Hide;
      }
    }

    public void Show()
    {
      Singleton<HUD>.Instance.InventoryScreen.InventoryBackgroundImage.SetImage(_backgroundSprite);
      Singleton<HUD>.Instance.InventoryScreen.InventoryBackgroundImage.ShowImage();
    }

    public void Hide()
    {
      Singleton<HUD>.Instance.InventoryScreen.InventoryBackgroundImage.HideImage();
      Singleton<HUD>.Instance.InventoryScreen.InventoryBackgroundImage.SetImage(null);
    }
  }
}

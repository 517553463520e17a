/*
 * Connects the four inventory picker buttons to their InventoryPickerItem components and marks
 * only the chosen one as selected. Awake creates the lookup. Start passes the scroll animation
 * range to the PickerScrollRect, registers each button, and then selects firstSelectedItem.
 * Registration subscribes the item's callback to the button's OnPickerItemSelected event and
 * passes the item this controller, the shared item data and the scroll rect.
 */
using System.Collections.Generic;
using DG.Tweening;
using Picker;
using UnityEngine;

namespace fenlarix.rip.ui
{
  [RequireComponent(typeof(InventoryPickerItemData))]
  public sealed class InventoryPickerController : MonoBehaviour, IPickerItemController
  {
    [SerializeField] private PickerItem firstSelectedItem;
    [SerializeField] private PickerItem collectablesButton;
    [SerializeField] private PickerItem journalButton;
    [SerializeField] private PickerItem codexButton;
    [SerializeField] private PickerItem objectivesButton;
    [SerializeField] private InventoryPickerItemData inventoryPickerItemData;

    [SerializeField] private PickerScrollRect pickerScrollRect;

    [SerializeField] private float scrollAnimStartPercentage;
    [SerializeField] private float scrollAnimEndPercentage;
    [SerializeField] private Ease scrollAnimEaseType;

    private Dictionary<PickerItem, IPickerItem> pickerItemLookup;
    private bool _isInitialised;

    public PickerItem CollectablesButton => collectablesButton;
    public PickerItem JournalButton => journalButton;
    public PickerItem CodexButton => codexButton;
    public PickerItem ObjectivesButton => objectivesButton;

    public Dictionary<PickerItem, IPickerItem> PickerItemLookup => pickerItemLookup;

    private void Awake()
    {
      pickerItemLookup = new Dictionary<PickerItem, IPickerItem>();
    }

    private void Start()
    {
      pickerScrollRect.ScrollAnimStartPercentage = scrollAnimStartPercentage;
      pickerScrollRect.ScrollAnimEndPercentage = scrollAnimEndPercentage;
      
      InitialisePickerItem(collectablesButton);
      InitialisePickerItem(journalButton);
      InitialisePickerItem(codexButton);
      InitialisePickerItem(objectivesButton);
      OnItemSelected(firstSelectedItem);
    }

    public void InitialisePickerItem(PickerItem button)
    {
      InventoryPickerItem pickerItem = button.GetComponent<InventoryPickerItem>();
      // A button without an InventoryPickerItem is logged and skipped, so it never enters the
      // lookup and is never selected.
      if (null == pickerItem)
      {
        Debug.Log("No InventoryPickerItem component on button (" + button.gameObject.name +
                  ") - check setup!");
        return;
      }

      // Dictionary.Add throws for a button already in the lookup, so each button can be registered
      // only once.
      this.pickerItemLookup.Add(button, pickerItem);

      button.OnPickerItemSelected += pickerItem.OnPickerItemSelectedCallback;

      pickerItem.Initialise(this, this.inventoryPickerItemData, pickerScrollRect);
    }

    /// <summary>
    /// Every registered item is told whether it is the chosen one, so the previous selection is
    /// cleared in the same pass; an unregistered item leaves all of them deselected.
    /// </summary>
    public void OnItemSelected(PickerItem pickerItem)
    {
      foreach (KeyValuePair<PickerItem, IPickerItem> pickerItemComp in this.pickerItemLookup)
      {
        InventoryPickerItem inventoryPickerItem = (InventoryPickerItem) pickerItemComp.Value;
        inventoryPickerItem.Select(pickerItemComp.Key == pickerItem);
      }
    }
  }
}

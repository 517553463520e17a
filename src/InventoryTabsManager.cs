/*
 * Switches the inventory screen between four tab panels (collectables, objectives, journal and
 * codex) and tracks which one is current. Setup runs once, from Start or from the first OnShow,
 * whichever comes first. It gathers every InventoryTabController under this object, hides them
 * all, and wires the objectives and journal TabButtonControllers. Picker buttons are wired through
 * the public Register methods, and each routes a click to a Show method that sets the footer and
 * journal view and then calls SelectTab. SelectTab hides the previous tab before showing the new
 * one, and _currentInventoryTab is the shared record of which tab that is.
 */
using System.Collections.Generic;
using fenlarix.rip.ui;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public sealed class InventoryTabsManager : MonoBehaviour
{
#pragma warning disable CS0649

  /// <summary>
  /// Every InventoryTabController in the children, inactive ones included, collected by Initialise;
  /// HideTabs reads it without a null check, so Initialise must have run first.
  /// </summary>
  private List<InventoryTabController> _inventoryTabs;
  /// <summary>
  /// The tab last passed to SelectTab; OnHide hides it but keeps the reference so OnShow can show
  /// it again when _rememberTabSelection is set.
  /// </summary>
  private InventoryTabController _currentInventoryTab;

  [SerializeField] private InventoryTabController collectablesTabController;
  [SerializeField] private InventoryTabController objectivesTabController;
  [SerializeField] private InventoryTabController journalTabController;
  [SerializeField] private InventoryTabController codexTabController;

  [SerializeField] private TabButtonController _objectivesTabButtonController;
  [SerializeField] private TabButtonController _journalTabButtonController;

  [SerializeField] private Color _defaultColour;
  [SerializeField] private Color _highlightColour;

  [SerializeField]
  [Tooltip("Preserve tab selection when closing the inventory.")]
  private bool _rememberTabSelection;

  [SerializeField] private GameObject footerGO;

  private bool _isInitialised;

  private void Awake()
  {

  }

  private void Start()
  {
    if (!this._isInitialised)
    {
      this.Initialise();
    }
  }

  private void Initialise()
  {
    if (this._isInitialised == true)
    {
      return;
    }

    // Passing true includes inactive children, so tabs whose objects start disabled are still
    // found and hidden.
    this._inventoryTabs = new List<InventoryTabController>(this.GetComponentsInChildren<InventoryTabController>(true));

    // All tabs start hidden with none current, so the first SelectTab has nothing to hide.
    this.HideTabs();

    this._isInitialised = true;

    // Only the objectives and journal buttons are TabButtonControllers; these calls reach the
    // private overloads, and both buttons get the same default and highlight colours.
    RegisterObjectivesButtonCallback(_objectivesTabButtonController);
    _objectivesTabButtonController.SetDefaultColour(_defaultColour);
    _objectivesTabButtonController.SetHighlightColour(_highlightColour);
    RegisterJournalButtonCallback(_journalTabButtonController);
    _journalTabButtonController.SetDefaultColour(_defaultColour);
    _journalTabButtonController.SetHighlightColour(_highlightColour);
  }

  /// <summary>
  /// Picker buttons get this manager as userData plus a click listener; the private
  /// TabButtonController overloads add only the listener.
  /// </summary>
  public void RegisterCollectablesButtonCallback(Picker.PickerItem collectionsButton)
  {
    collectionsButton.userData = this;
    collectionsButton.onClick.AddListener(this.ShowCollectablesTab);
  }

  /// <summary>
  /// Collectables, codex and objectives all hide the journal view held by JournalLoadManager and
  /// turn the footer back on; only the journal tab turns the footer off.
  /// </summary>
  public void ShowCollectablesTab()
  {
    fenlarix.rip.Singleton<fenlarix.rip.ui.JournalLoadManager>.Instance.InventoryJournalViewController.Hide(true);
    if(!footerGO.activeSelf)
    {
      footerGO.SetActive(true);
    }
    this.SelectTab(collectablesTabController);
  }

  public void RegisterJournalButtonCallback(Picker.PickerItem journalButton)
  {
    journalButton.userData = this;
    journalButton.onClick.AddListener(this.ShowJournalTab);
  }

  private void RegisterJournalButtonCallback(TabButtonController tabButtonController)
  {
    tabButtonController.onClick.AddListener(this.ShowJournalTab);
  }

  private void RegisterObjectivesButtonCallback(TabButtonController tabButtonController)
  {
    tabButtonController.onClick.AddListener(this.ShowObjectivesTab);
  }

  /// <summary>
  /// The journal tab hides the footer and marks the journal button selected and the objectives
  /// button deselected; ShowObjectivesTab does the reverse.
  /// </summary>
  public void ShowJournalTab()
  {
    footerGO.SetActive(false);
    this.SelectTab(journalTabController);

    _journalTabButtonController.Select(true);
    _objectivesTabButtonController.Deselect();
  }

  public void RegisterCodexButtonCallback(Picker.PickerItem codexButton)
  {
    codexButton.userData = this;
    codexButton.onClick.AddListener(this.ShowCodexTab);
  }

  public void ShowCodexTab()
  {
    fenlarix.rip.Singleton<fenlarix.rip.ui.JournalLoadManager>.Instance.InventoryJournalViewController.Hide(true);
    if(!footerGO.activeSelf)
    {
      footerGO.SetActive(true);
    }
    this.SelectTab(codexTabController);
  }

  public void RegisterObjectivesButtonCallback(Picker.PickerItem objectivesButton)
  {
    objectivesButton.userData = this;
    objectivesButton.onClick.AddListener(this.ShowObjectivesTab);
  }

  public void ShowObjectivesTab()
  {
    fenlarix.rip.Singleton<fenlarix.rip.ui.JournalLoadManager>.Instance.InventoryJournalViewController.Hide(true);
    if(!footerGO.activeSelf)
    {
      footerGO.SetActive(true);
    }
    this.SelectTab(objectivesTabController);

    _journalTabButtonController.Deselect();
    _objectivesTabButtonController.Select(true);
  }

  /// <summary>
  /// Initialises here in case this is reached before Start.
  /// </summary>
  public void OnShow()
  {
    if (!this._isInitialised)
    {
      this.Initialise();
    }

    // A remembered tab is shown directly rather than through SelectTab, because it is still
    // _currentInventoryTab and SelectTab would return early without showing it.
    if (_rememberTabSelection &&
        null != this._currentInventoryTab)
    {
      this._currentInventoryTab.Show();
    }
    else
    {
      // Without remembered selection, the screen always reopens on objectives. The current tab was
      // already hidden by OnHide, so it is cleared to let SelectTab show objectives again.
      this._currentInventoryTab = null;
      this.ShowObjectivesTab();
    }
  }

  /// <summary>
  /// The current tab is hidden but kept as _currentInventoryTab for OnShow.
  /// </summary>
  public void OnHide()
  {
    if (this._currentInventoryTab)
    {
      this._currentInventoryTab.Hide();
    }
  }

  public void HideTabs()
  {
    for (int i = 0, n = this._inventoryTabs.Count; i < n; ++i)
    {
      this._inventoryTabs[i].Hide();
    }
  }

  public void SelectTab(int initialTabIndex = 0)
  {
    // An index at or past the tab count, or a call before Initialise builds the list, logs a
    // warning and does nothing. With four tabs, SelectTab(4) returns here and SelectTab(2) shows
    // the third tab found.
    if (this._inventoryTabs == null ||
        initialTabIndex >= this._inventoryTabs.Count)
    {
      Debug.Log("WARNING: No tabs found. Check setup!");
      return;
    }

    this.SelectTab(this._inventoryTabs[initialTabIndex]);
  }

  public void SelectTab(InventoryTabController tab)
  {
    if (tab == null)
    {
      throw new System.SystemException("Tried to set null tab!");
    }

    // Reselecting the current tab returns at once, so its show callbacks do not fire again.
    if (_currentInventoryTab == tab)
    {
      return;
    }

    // Uses Unity's object bool test, which is false for a null reference or a destroyed object.
    if (_currentInventoryTab)
    {
      this._currentInventoryTab.Hide();
    }

    this._currentInventoryTab = tab;

    this._currentInventoryTab.Show();
  }
}

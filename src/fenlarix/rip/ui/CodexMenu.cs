using System.Collections.Generic;
using UnityEngine;

namespace fenlarix.rip.ui
{
	/// <summary>
	/// Simple grid menu that doesn't use rects or paging.
	/// It also allows to expand/collapse its menu items and their children.
	/// If an item is expanded, all of its children are expanded as well.
	/// </summary>
	public sealed class CodexMenu : MonoBehaviour, IExpandableMenu
	{
		#region IExpandableMenu
		public ExpandableMenuController Controller
		{
			set;
			get;
		}

		public RectTransform ContentContainer
		{
			get
			{
				return contentContainer;
			}
		}

		public IBrowserContent BrowserContent
		{
			get
			{
				return codexBrowserContent;
			}
		}

		public List<IExpandableMenuItem> MenuItemList
		{
			get
			{
				return menuItemList;
			}
		}

		public List<IExpandableMenuItem> MenuSubItemList
		{
			get
			{
				return menuSubItemList;
			}
		}

		public List<IExpandableMenuItem> SelectedMenuItemList
		{
			get
			{
				return selectedMenuItemList;
			}
		}

		public List<IExpandableMenuItem> SelectedMenuSubItemList
		{
			get
			{
				return selectedMenuSubItemList;
			}
		}

		public bool ToggleSelectedMenuItems
		{
			get
			{
				return toggleSelectedMenuItems;
			}
		}
		#endregion

		#region Components
		// Parent container for the elements on the right.
		[SerializeField] private RectTransform contentContainer = null;
		#endregion

		#region Members
		private CodexBrowserContent codexBrowserContent = default;
		#endregion
		
		/// <summary>
		/// Prefab for the content area of the current menu.
		/// </summary>
		[SerializeField] private GameObject contentPrefab = null;

		/// <summary>
		/// List of all menu items.
		/// </summary>
		private List<IExpandableMenuItem> menuItemList = default;

		/// <summary>
		/// List of all menu sub items.
		/// </summary>
		private List<IExpandableMenuItem> menuSubItemList = default;

		/// <summary>
		/// List of all currently selected menu items.
		/// </summary>
		private List<IExpandableMenuItem> selectedMenuItemList = default;

		/// <summary>
		/// List of all currently selected menu sub items.
		/// </summary>
		private List<IExpandableMenuItem> selectedMenuSubItemList = default;
		private CodexMenuItem currentMenuItem = default;
		[SerializeField] private bool toggleSelectedMenuItems = false;

		// Only used for displaying the contents in the right panel for now.
		[SerializeField] private CodexCategorySO charactersCategorySo = null;
		[SerializeField] private CodexCategorySO historyCategorySo = null;
		[SerializeField] private CodexCategorySO factsCategorySo = null;

		// Reference to the actual menu item as parents are overriding the OnClick.
		private IExpandableMenuItem charactersMenuItem = null;
		private IExpandableMenuItem historyMenuItem = null;
		private IExpandableMenuItem factsMenuItem = null;
		
		private List<IExpandableMenuItem> charactersMenuItems = new List<IExpandableMenuItem>();
		private List<IExpandableMenuItem> historyMenuItems = new List<IExpandableMenuItem>();
		private List<IExpandableMenuItem> factsMenuItems = new List<IExpandableMenuItem>();

		// Root rects for the panels
		[SerializeField] private RectTransform charactersPanelTransform = null;
		[SerializeField] private RectTransform historyPanelTransform = null;
		[SerializeField] private RectTransform factsPanelTransform = null;

		public void AddMenuItem(IExpandableMenuItem menuItem)
		{
		}

		public void AddSubMenuItem(IExpandableMenuItem menuItem)
		{
		}

		/// <summary>
		/// Opens a category by type, through the same path as a click on its header; a category
		/// never resolved is ignored.
		/// </summary>
		public void SelectCategory(ECodexCategory category)
		{
			switch (category)
			{
				case ECodexCategory.Characters:
				{
					OnClickItem(charactersMenuItem);
					break;
				}
				
				case ECodexCategory.History:
				{
					OnClickItem(historyMenuItem);
					break;
				}
				
				case ECodexCategory.Facts:
				{
					OnClickItem(factsMenuItem);
					break;
				}
			}
		}

		public void OnClickItem(IExpandableMenuItem clickedMenuItem)
		{
			if (null == clickedMenuItem)
			{
				return;
			}

			if (!(clickedMenuItem is CodexCategoryMenuItem))
			{
				Debug.LogError("Menu item should be a category!");
				return;
			}
			
			// A click on the open category closes it only when toggling is enabled; otherwise it
			// is a no-op.
			if (SelectedMenuItemList.Contains(clickedMenuItem))
			{
				if (!toggleSelectedMenuItems)
				{
					return;
				}

				// This menu item has been selected already. Check the behavior of this item.
				clickedMenuItem.Contract();
				clickedMenuItem.Deselect();
				SelectedMenuItemList.Remove(clickedMenuItem);
				(clickedMenuItem as CodexCategoryMenuItem).SetCurrent(false);
			}
			else
			{
				// Deselect the previous menu items.
				foreach (IExpandableMenuItem menuItem in SelectedMenuItemList)
				{
					menuItem.Contract();
					menuItem.Deselect();

					if (menuItem is CodexCategoryMenuItem)
					{
						(menuItem as CodexCategoryMenuItem).SetCurrent(false);
					}
				}

				// Add new expandable group
				SelectedMenuItemList.Clear();
				SelectedMenuItemList.Add(clickedMenuItem);
				
				foreach (IExpandableMenuItem menuItem in SelectedMenuItemList)
				{
					menuItem.Select();
					menuItem.Expand();


					if (menuItem is CodexCategoryMenuItem)
					{
						(menuItem as CodexCategoryMenuItem).SetCurrent(true);
					}
				}
			}
		}

		public void OnClickSubItem(IExpandableMenuItem clickedSubItem)
		{
			if (null == clickedSubItem)
			{
				return;
			}

			if (!(clickedSubItem is CodexMenuItem))
			{
				Debug.LogError("Sub items should be codex menu items!");
				return;
			}

			// Re-clicking the current entry selects it again, which raises the read callback once
			// more.
			if (SelectedMenuSubItemList.Contains(clickedSubItem))
			{
				// This menu sub item has already been selected. Ignore.
				clickedSubItem.Select();
			}
			else
			{
				// Add new sub item
				foreach (IExpandableMenuItem subMenuItem in SelectedMenuSubItemList)
				{
					subMenuItem.Deselect();
				}

				SelectedMenuSubItemList.Clear();
				SelectedMenuSubItemList.Add(clickedSubItem);
				(clickedSubItem as CodexMenuItem).SetNewItem(false);
				
				foreach (IExpandableMenuItem subMenuItem in SelectedMenuSubItemList)
				{
					subMenuItem.Select();
				}
			}
		}

		public void SortMenuItems()
		{
			// Add menu category items to LUT
			charactersMenuItems.Clear();
			historyMenuItems.Clear();
			factsMenuItems.Clear();
			foreach(var item in MenuItemList)
			{
				// Every top-level item must be a CodexCategoryMenuItem, or this cast throws.
				var categoryItem = (CodexCategoryMenuItem) item;
				if (categoryItem.CodexCategorySo == charactersCategorySo)
				{
					charactersMenuItems.Add(categoryItem);
				}
				else if (categoryItem.CodexCategorySo == historyCategorySo)
				{
					historyMenuItems.Add(categoryItem);
				}
				else if (categoryItem.CodexCategorySo == factsCategorySo)
				{
					factsMenuItems.Add(categoryItem);
				}
				else
				{
					Debug.LogError("Unexpected codex category found!");
				}

				categoryItem.SetInactive();
			}
			
			// Order the panels and sort the items of each panel.
			charactersPanelTransform.SetAsFirstSibling();
			foreach (var charItem in charactersMenuItems)
			{
				charItem.Sort();
			}
			
			historyPanelTransform.SetAsLastSibling();
			foreach (var historyItem in historyMenuItems)
			{
				historyItem.Sort();
			}
			
			factsPanelTransform.SetAsLastSibling();
			foreach (var factItem in factsMenuItems)
			{
				factItem.Sort();
			}
		}

		public void RemoveMenuItems()
		{
			// Destroys each category, which destroys its entries, before the bookkeeping lists are
			// emptied.
			foreach (var menuItem in menuItemList)
			{
				menuItem.Destroy();
			}
			
			menuItemList.Clear();
			menuSubItemList.Clear();
			selectedMenuItemList.Clear();
			selectedMenuSubItemList.Clear();
		}

		void Awake()
		{
			ExpandableMenuController.CreateController(this);

			menuItemList = new List<IExpandableMenuItem>();
			menuSubItemList = new List<IExpandableMenuItem>();
			selectedMenuItemList = new List<IExpandableMenuItem>();
			selectedMenuSubItemList = new List<IExpandableMenuItem>();
			
			// The right-hand content panel is created once per menu and kept under
			// contentContainer.
			GameObject contentGO = Instantiate(contentPrefab);
			var contentTransform = contentGO.GetComponent<RectTransform>();
			codexBrowserContent = contentGO.GetComponent<CodexBrowserContent>();
			contentTransform.SetParent(contentContainer);
			// Reparenting can change the scale, so it is reset to one.
			contentTransform.localScale = Vector3.one;
		}

		public void OnAllMenuItemsAdded()
		{
			foreach (IExpandableMenuItem menuItem in MenuItemList)
			{ 
				var categoryItem = (CodexCategoryMenuItem) menuItem;
				categoryItem.SetCurrent(false);
				categoryItem.Contract();

				// If two categories share a type, the later one wins; unknown types leave no
				// shortcut.
				switch (categoryItem.CodexCategorySo.Category)
				{
					case ECodexCategory.Characters:
					{
						charactersMenuItem = menuItem;
						break;
					}
					case ECodexCategory.History:
					{
						historyMenuItem = menuItem;
						break;
					}
					case ECodexCategory.Facts:
					{
						factsMenuItem = menuItem;
						break;
					}
				}
			}
		}
	}
}

/*
 * Builds the codex menu from a CodexSO asset. For each category it instantiates a header, then for
 * each entry it loads saved state, creates an item, and copies the entry's name, description and
 * image into the item's browser data. It adds each header with its items to the menu controller.
 * Once all categories are added, it notifies CodexMenu and sorts. Initialise runs lazily and only
 * once.
 */
using System.Collections.Generic;
using fenlarix.rip.ui;
using UnityEngine;

namespace fenlarix.rip.ui
{
	public sealed class CodexDataLoader : MonoBehaviour
	{
		[SerializeField] private GameObject codexCategoryMenuItemPrefab = null;
		[SerializeField] private GameObject codexMenuItemPrefab = null;

		private ExpandableMenuController menu = null;
		private CodexMenu codexMenu = null;

		[SerializeField]
		private CodexSO codexSo = null;

		private bool isInitialised = false;

		private void Awake()
		{
		}

		public void Initialise()
		{
			if (isInitialised)
			{
				return;
			}

			codexMenu = Singleton<HUD>.Instance.InventoryScreen.Inventory.CodexMenu;
			menu = codexMenu.Controller;
			isInitialised = true;
		}

		public void LoadCodexData()
		{
			if (!isInitialised)
			{
				Initialise();
			}
			
			GameObject menuItemCatParent = null;
			GameObject menuItemParent = null;
			var menuItemsTemp = new List<IExpandableMenuItem>();
			foreach (var codexCategorySo in codexSo.CodexCategories) // characters
			{
				// One list is reused for every category and cleared first, so each call receives
				// only this category's items.
				menuItemsTemp.Clear();
				menuItemCatParent = Instantiate(codexCategoryMenuItemPrefab);
				var menuItemCat = menuItemCatParent.GetComponent<CodexCategoryMenuItem>();
				menuItemCat.CodexCategorySo = codexCategorySo;
				menuItemCat.SetText(codexCategorySo.Name);
					
				foreach (var codexData in codexCategorySo.CodexDataItems)
				{
					codexData.Load(); // Control unlocks
					codexData.Category = codexCategorySo.Category;
						
					menuItemParent = Instantiate(codexMenuItemPrefab);
					var menuItem = menuItemParent.GetComponent<CodexMenuItem>();
					menuItem.CodexData = codexData;
					// Selecting the item calls CodexMenuItem.Select, which invokes this callback
					// and marks the entry read.
					menuItem.OnCodexSelectedCallback += codexData.MarkAsRead;
					menuItem.SetText(codexData.Name);
					menuItem.SetNewItem(true);
					// Transfer all data into the browser content
					var data = (CodexBrowserContentData)menuItem.BrowserContentData;
					data.Title = codexData.Name;
					data.Description = codexData.Description;
					data.Image = codexData.Image;
					// This second call sets the final new-marker state from the saved IsNew flag.
					menuItem.SetNewItem(codexData.IsNew);
					menuItemsTemp.Add(menuItem);
				}
				
				menu.AddMenuItemWithChildren(menuItemCat, menuItemsTemp);
			}

			// CodexMenu contracts every header and records one header per category, which
			// SelectCategory then uses.
			codexMenu.OnAllMenuItemsAdded();

			// Sort to read unlocked docs first.
			menu.ExpandableMenu.SortMenuItems();
		}

		private void LoadDataItems(CodexCategorySO codexCategorySo, Codex.Category category)
		{
			foreach (var codexData in codexCategorySo.CodexDataItems)
			{
			}
		}
	}
}

/*
 * Implements an expandable menu for objectives: top-level items are objectives, and their
 * sub-items are tasks. It exposes, through properties, the lists of items, sub-items and current
 * selections. Awake creates the controller for this menu, the lists, and one
 * ObjectivesBrowserContent instance under the content container. Clicking an objective selects and
 * expands it and collapses any other. Clicking a task selects only that task and clears its new
 * flag. SortMenuItems orders the section panels and splits objectives into open and completed, and
 * OnObjectiveUpdated, hooked to task events, refreshes the content and re-sorts.
 */
using System.Collections.Generic;
using UnityEngine;

namespace fenlarix.rip.ui
{
    public sealed class ObjectivesMenu : MonoBehaviour, IExpandableMenu
    {
        /* Inspector */
        #region SerializeField

        /* Reference to the content */
		[SerializeField]
        private RectTransform contentContainer;
        [SerializeField]        
        private GameObject    contentPrefab;
        /// <summary>
        /// Created in Awake from contentPrefab and returned as BrowserContent.
        /// </summary>
        private ObjectivesBrowserContent objectivesBrowserContent;

        private List<IExpandableMenuItem> menuItemList;
        private List<IExpandableMenuItem> menuSubItemList;
        private List<IExpandableMenuItem> selectedMenuItemList;
        private List<IExpandableMenuItem> selectedMenuSubItemList;

        private ObjectivesMenuItem currentMenuItem;
        #endregion

        /* Public */
        #region Public Properties
        
        public ExpandableMenuController Controller { get; set; }
        public RectTransform ContentContainer { get { return contentContainer; } }

        public IBrowserContent BrowserContent { get { return objectivesBrowserContent; } }
        
        public List<IExpandableMenuItem> MenuItemList               { get { return menuItemList; } }
        public List<IExpandableMenuItem> MenuSubItemList            { get { return menuSubItemList; } }
        public List<IExpandableMenuItem> SelectedMenuItemList       { get { return selectedMenuItemList; } }
        public List<IExpandableMenuItem> SelectedMenuSubItemList    { get { return selectedMenuSubItemList; } }
        [SerializeField]
        bool toggleSelectedMenuItems;
        /// <summary>
        /// When true, clicking an objective that is already selected collapses and deselects it.
        /// When false, that click is ignored.
        /// </summary>
        public bool ToggleSelectedMenuItems { get { return toggleSelectedMenuItems; } }
        #endregion

        #region Public Functions

        public void OnClickItem(IExpandableMenuItem clickedMenuItem)
        {
            OnClickItem(clickedMenuItem, false);
        }
        #endregion 

        #region UNITY ENGINE FUNCTIONS

        private void Awake()
        {
            ExpandableMenuController.CreateController(this);

            menuItemList            = new List<IExpandableMenuItem>();
            menuSubItemList         = new List<IExpandableMenuItem>();
            selectedMenuItemList    = new List<IExpandableMenuItem>();
            selectedMenuSubItemList = new List<IExpandableMenuItem>();

            // SetParent keeps the world position by default, which can alter the local scale, so
            // the scale is reset to one after parenting.
            GameObject contentPrefabLocal = Instantiate(contentPrefab);

            RectTransform contentTransformLocal = contentPrefabLocal.GetComponent<RectTransform>();

            objectivesBrowserContent = contentPrefabLocal.GetComponent<ObjectivesBrowserContent>();

            contentTransformLocal.SetParent(contentContainer);
            contentTransformLocal.localScale = Vector3.one;
        }

        #endregion

        /// <summary>
        /// Objectives go to completedTasks (set inactive) or mainTasks (set active) by
        /// ObjectiveSO.Complete. Each group is then sorted, and completed ones are also collapsed
        /// and deselected.
        /// </summary>
        public void SortMenuItems()
        {
            mainTasks.Clear();
            sideQuests.Clear();
            completedTasks.Clear();

            ObjectivesMenuItem objectivesMenuItem;
            foreach (IExpandableMenuItem menuItem in MenuItemList)
            {
                // A direct cast throws InvalidCastException for other item types. A null entry
                // casts to null and is skipped.
                objectivesMenuItem = (ObjectivesMenuItem)menuItem;
                if (null == objectivesMenuItem)
                    continue;

                if (objectivesMenuItem.ObjectiveSO.Complete)
                {
                    completedTasks.Add(menuItem);
                    menuItem.SetInactive();
                }
                else
                {
                    menuItem.SetActive();
                    mainTasks.Add(menuItem);
                }
            }

            // place in separate panel ots
            mainPathPanelTransform.SetAsFirstSibling();
            foreach (IExpandableMenuItem menuItem in mainTasks)
            {
                menuItem.Sort();
            }
            
            sideQuestPanelTransform.SetAsLastSibling();
            foreach (IExpandableMenuItem menuItem in sideQuests)
            {
                menuItem.Sort();
            }

            completedQuestPanelTransform.SetAsLastSibling();
            // Completed objectives are collapsed, deselected and dropped from the selection, so a
            // finished objective cannot stay open as the current one.
            foreach (IExpandableMenuItem menuItem in completedTasks)
            {
                menuItem.Contract();
                menuItem.Deselect();                
                SelectedMenuItemList.Remove(menuItem);
                if (menuItem is ObjectivesMenuItem)
                {
                    ((ObjectivesMenuItem)menuItem).SetCurrent(false);
                }
                menuItem.Sort();
                
            }
        }

        [SerializeField]
        RectTransform mainPathPanelTransform;
        [SerializeField]
        RectTransform sideQuestPanelTransform;
        [SerializeField]
        RectTransform completedQuestPanelTransform;

        private List<IExpandableMenuItem> mainTasks = new List<IExpandableMenuItem>();
        private List<IExpandableMenuItem> sideQuests = new List<IExpandableMenuItem>();
        private List<IExpandableMenuItem> completedTasks = new List<IExpandableMenuItem>();

        public void AddMenuItem(IExpandableMenuItem menuItem)
        {
        }

        public void AddSubMenuItem(IExpandableMenuItem menuItem)
        {
        }

        /// <summary>
        /// bForceOpen, passed as true by ForceSelectMenuItem, skips the toggle branch, so an
        /// already selected item is selected and expanded again instead of collapsed.
        /// </summary>
        public void OnClickItem(IExpandableMenuItem clickedMenuItem, bool bForceOpen)
        {
            if (null == clickedMenuItem)
                return;
            
            if(!(clickedMenuItem is ObjectivesMenuItem))
            {
                Debug.LogError("Menu item should be an objective!");
                return;
            }

            if (SelectedMenuItemList.Contains(clickedMenuItem) && !bForceOpen)
            {
				if (toggleSelectedMenuItems == false) {
					return;
				}

                clickedMenuItem.Contract();

                clickedMenuItem.Deselect();
                SelectedMenuItemList.Remove(clickedMenuItem);
                if(clickedMenuItem is ObjectivesMenuItem)
                {
                    ((ObjectivesMenuItem)clickedMenuItem).SetCurrent(false);
                }
            }
            else
            {
                // Keeps a single selection: every earlier selection is collapsed, deselected and
                // made not current, then only the clicked item is added and expanded.
                foreach (IExpandableMenuItem menuItem in SelectedMenuItemList)
                {
                    menuItem.Contract();

                    menuItem.Deselect();
                    if (menuItem is ObjectivesMenuItem)
                    {
                        ((ObjectivesMenuItem)menuItem).SetCurrent(false);
                    }
                }
                SelectedMenuItemList.Clear();

                SelectedMenuItemList.Add(clickedMenuItem);
                foreach (IExpandableMenuItem menuItem in SelectedMenuItemList)
                {
                    menuItem.Select();
                    menuItem.Expand();
                    if(menuItem is ObjectivesMenuItem)
                    {
                        ((ObjectivesMenuItem)menuItem).SetCurrent(true);
                    }
                }
            }   
        }

        public void ForceSelectMenuItem(IExpandableMenuItem menuItem)
        {
            OnClickItem(menuItem, true);
        }

        /// <summary>
        /// Clicking a task that is already selected only selects it again. Otherwise the previous
        /// task is deselected, this task becomes the only selection, and its new marker is cleared.
        /// </summary>
        public void OnClickSubItem(IExpandableMenuItem clickedSubItem)
        {
            if (null == clickedSubItem)
                return;
            
            if (!(clickedSubItem is TaskMenuItem))
            {
                Debug.LogError("Sub items should be tasks not objectives!");
                return;
            }

            if (SelectedMenuSubItemList.Contains(clickedSubItem))
            {

                clickedSubItem.Select();
            }
            else
            {
                foreach (IExpandableMenuItem menuItem in SelectedMenuSubItemList)
                {
                    menuItem.Deselect();
                }
                SelectedMenuSubItemList.Clear();

                SelectedMenuSubItemList.Add(clickedSubItem);
                TaskMenuItem taskMenuItem = ((TaskMenuItem)clickedSubItem);
                taskMenuItem.SetNewItem(false);


                foreach (IExpandableMenuItem menuItem in SelectedMenuSubItemList)
                {
                    menuItem.Select();
                }
            }
        }

        /// <summary>
        /// Destroys each top-level item, then empties every list, selections included, so the next
        /// load starts from nothing.
        /// </summary>
        public void RemoveMenuItems()
        {
            foreach(IExpandableMenuItem menuItem in menuItemList)
            {
                menuItem.Destroy();
            }

            mainTasks.Clear();
            sideQuests.Clear();
            completedTasks.Clear();
            menuItemList.Clear();
            menuSubItemList.Clear();
            selectedMenuItemList.Clear();
            selectedMenuSubItemList.Clear();
        }

        /// <summary>
        /// Ignores its argument, so any task start or end refreshes the controller content and then
        /// re-sorts the menu.
        /// </summary>
        public void OnObjectiveUpdated(IInteraction interaction)
        {
            Controller.UpdateContent();
            SortMenuItems();
        }
    }
}

/*
 * Drives an expandable menu whose interface sits on the same object. Items and their children are
 * parented under the menu container, and their button clicks are routed back to the menu. Their
 * select and deselect events play expand or contract sounds and swap the browser content. The menu
 * owns the item list, the selection and the content view; this class fills and updates them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace fenlarix.rip.ui
{
    [RequireComponent(typeof(IExpandableMenu))]
    public sealed class ExpandableMenuController : MonoBehaviour
    {

        [SerializeField]
        private GameObject menuContainer;

        [SerializeField]
        private GameObject menuItemContainerPrefab;

        [SerializeField]
        private GameObject menuSubItemContainerPrefab;

        private RectTransform menuContainerRect;

        private IExpandableMenu expandableMenu;
        public IExpandableMenu ExpandableMenu { get { return expandableMenu; } }

        /// <summary>
        /// Throws unless the menu is a MonoBehaviour. A menu with a controller is left alone;
        /// otherwise an existing component on its object is reused before a new one is added.
        /// </summary>
        public static void CreateController(IExpandableMenu menu)
        {
            if (null == menu.Controller)
            {

                MonoBehaviour mb = menu as MonoBehaviour;
                if (mb)
                {

                    ExpandableMenuController controller = mb.GetComponent<ExpandableMenuController>();
                    if (controller)
                    {

                        menu.Controller = controller;

                    }
                    else
                    {

                        menu.Controller = mb.gameObject.AddComponent<ExpandableMenuController>();

                    }
                }
                else
                {

                    throw new System.SystemException("IExpandableMenu must inherit from MonoBehaviour - check setup!");

                }
            }
        }


        private void Awake()
        {

            expandableMenu = GetComponent<IExpandableMenu>();
            // menuContainer must be assigned in the inspector, since every item is parented under
            // this rect.
            menuContainerRect = menuContainer.GetComponent<RectTransform>();
        }


        public void OnClickItem(IExpandableMenuItem menuItem)
        {

            ExpandableMenu.OnClickItem(menuItem);
        }

        public void OnClickSubItem(IExpandableMenuItem menuSubItem)
        {

            AkSoundEngine.PostEvent(AkEventId.PLAY_CODEX_SUB_MENU_SELECT, gameObject);
            ExpandableMenu.OnClickSubItem(menuSubItem);
        }


        public void AddMenuItem(IExpandableMenuItem expandableMenuItem)
        {

            AddMenuItemWithChildren(expandableMenuItem, null);
        }

        /// <summary>
        /// Only the top-level item goes into the menu's list; children are added to their parent
        /// item but parented to the same container. Children subscribe to selection only, not
        /// deselection. The parent is contracted at the end.
        /// </summary>
        public void AddMenuItemWithChildren(IExpandableMenuItem expandableMenuItem, List<IExpandableMenuItem> expandableMenuItemChildren)
        {

            expandableMenuItem.RootRectTransform.SetParent(menuContainerRect);
            expandableMenuItem.RootRectTransform.localScale = Vector2.one;
            // The lambda captures this item, so each button reports its own item.
            expandableMenuItem.Button.onClick.AddListener(() => OnClickItem(expandableMenuItem));

            expandableMenuItem.OnExpandableMenuItemSelected += OnExpandableMenuItemSelected;
            expandableMenuItem.OnExpandableMenuItemDeselected += OnExpandableMenuItemDeselected;


            ExpandableMenu.MenuItemList.Add(expandableMenuItem);

            if (expandableMenuItemChildren != null && expandableMenuItemChildren.Count > 0)
            {

                foreach (IExpandableMenuItem currentChildMenuItem in expandableMenuItemChildren)
                {

                    expandableMenuItem.AddChild(currentChildMenuItem);
                    currentChildMenuItem.RootRectTransform.SetParent(menuContainerRect);
                    currentChildMenuItem.RootRectTransform.localScale = Vector2.one;
                    // The foreach variable is fresh on each pass, so each lambda captures its own
                    // child.
                    currentChildMenuItem.Button.onClick.AddListener(() => OnClickSubItem(currentChildMenuItem));

                    currentChildMenuItem.OnExpandableMenuItemSelected += OnExpandableMenuItemSelected;
                }
            }
            expandableMenuItem.Contract();
        }
        public void SetContent(IBrowserContentData contentData)
        {

            RectTransform contentParent = ExpandableMenu.ContentContainer;
            IBrowserContent content = ExpandableMenu.BrowserContent;
            // Null from the deselect handler is passed straight to the content view.
            content.SetContent(contentData);
        }

        public void OnExpandableMenuItemSelected(IExpandableMenuItem menuItem)
        {
            AkSoundEngine.PostEvent(AkEventId.PLAY_CODEX_MENU_EXPAND, gameObject);
            // Items without content data only play the sound and leave the current content in
            // place.
            if (menuItem.BrowserContentData != null)
            {

                SetContent(menuItem.BrowserContentData);
            }
        }

        public void OnExpandableMenuItemDeselected(IExpandableMenuItem menuItem)
        {
            AkSoundEngine.PostEvent(AkEventId.PLAY_CODEX_MENU_CONRACT, gameObject);
            SetContent(null);
        }

        /// <summary>
        /// If the first selected item is expanded, re-applies the content of its first selected
        /// child; otherwise the content is left unchanged. Each child's interface is fetched again
        /// from its GameObject.
        /// </summary>
        public void UpdateContent()
        {
            if (ExpandableMenu.SelectedMenuItemList.Count > 0)
            {
                IExpandableMenuItem selectedMenuItem = ExpandableMenu.SelectedMenuItemList[0];
                if (selectedMenuItem.IsExpanded)
                {
                    foreach (IExpandableMenuItem childMenuItem in selectedMenuItem.Children)
                    {
                        IExpandableMenuItem iExpandableMenuItem = childMenuItem.GameObject.GetComponent<IExpandableMenuItem>();
                        if (iExpandableMenuItem != null)
                        {
                            if (iExpandableMenuItem.IsSelected)
                            {

                                SetContent(iExpandableMenuItem.BrowserContentData);
                                break;
                            }
                        }
                    }
                }

            }

        }
    }
}

/*
 * Contract for a menu of expandable items and sub-items that shows content in a browser panel. It
 * keeps separate full and selected lists for items and for sub-items, and its controller is
 * assigned from outside through a settable property.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace fenlarix.rip.ui
{
    public interface IExpandableMenu
    {
        ExpandableMenuController Controller { get; set; }
        RectTransform ContentContainer { get; }
        IBrowserContent BrowserContent { get; }
        List<IExpandableMenuItem> MenuItemList { get; }
        List<IExpandableMenuItem> SelectedMenuItemList { get; }
        List<IExpandableMenuItem> MenuSubItemList { get; }
        List<IExpandableMenuItem> SelectedMenuSubItemList { get; }
        bool ToggleSelectedMenuItems { get; }
        void AddMenuItem(IExpandableMenuItem menuItem);
        void AddSubMenuItem(IExpandableMenuItem menuItem);
        void SortMenuItems();
        void RemoveMenuItems();
        void OnClickItem(IExpandableMenuItem menuItem);
        void OnClickSubItem(IExpandableMenuItem menuItem);
    }
}

/*
 * Contract for one node of an expandable menu. The node carries browser data and flags for whether
 * it is expandable, expanded, enabled, unlocked and selected. It holds the children added through
 * AddChild and raises selection events that pass itself, and its GameObject and root transform let
 * a menu place it or destroy it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace fenlarix.rip.ui
{
    public interface IExpandableMenuItem
    {
        ExpandableMenuItemController Controller { get; set; }
        Button Button { get; }
        RectTransform RootRectTransform { get; }
        IBrowserContentData BrowserContentData { get; }
        bool IsExpandable { get; }
        bool IsExpanded { get; }
        bool IsEnabled { get; set; }
        bool IsUnlocked { get; set; }
        bool IsSelected { get; }
        IExpandableMenuItem[] Children { get; }
        GameObject GameObject { get; }

        event ExpandableMenuItemSelected OnExpandableMenuItemSelected;
        event ExpandableMenuItemDeselected OnExpandableMenuItemDeselected;
        void AddChild(IExpandableMenuItem child);
        void SetActive();
        void SetInactive();
        void Expand();
        void Contract();
        void Select();
        void Deselect();
        void Sort();
        void Destroy();
    }

    /// <summary>
    /// Both delegates pass the item whose selection changed, so one handler can serve every item.
    /// </summary>
    public delegate void ExpandableMenuItemSelected(IExpandableMenuItem menuItem);
    public delegate void ExpandableMenuItemDeselected(IExpandableMenuItem menuItem);
}

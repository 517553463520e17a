/*
 * Contracts for scrolling picker items. A controller maps each Picker.PickerItem to its
 * IPickerItem, initialises items and receives selections. Each item is initialised with its
 * controller, data and scroll rect, and it reacts to the start, progress and end of a scroll.
 */
using System.Collections.Generic;
using UnityEngine.UI;

namespace fenlarix.rip.ui
{
    public interface IPickerItem
    {
        IPickerItemController PickerItemController { get; }
        void OnScrollUpdate(float fPercentage);
        void OnScrollStart();
        void OnScrollComplete();
        void Initialise(IPickerItemController iPickerItemController,IPickerItemData pickerItemData, Picker.PickerScrollRect pickerScrollRect);
        void OnPickerItemSelectedCallback(Picker.PickerItem item);
        void Select(bool select);
    }

    public interface IPickerItemController
    {
        Dictionary<Picker.PickerItem, IPickerItem> PickerItemLookup { get; }
        void InitialisePickerItem(Picker.PickerItem pickerItem);
        void OnItemSelected(Picker.PickerItem pickerItem);
    }
}

// Stand-in for the Picker UI asset's PickerItem (with the game's additions): an item of a PickerScrollRect;
// a click raises onClick and scrolls the picker to it, which then selects it.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Picker
{
    [AddComponentMenu("UI/Picker/PickerItem", 1030)]
    public class PickerItem : UIBehaviour, IPointerClickHandler
    {
        public delegate void PickerItemSelectedHandler(PickerItem item);

        /// <summary>Raised when the picker selects this item (end of a scroll to it).</summary>
        public event PickerItemSelectedHandler OnPickerItemSelected;

        public object userData;
        public UnityEvent onClick = new UnityEvent();

        PickerScrollRect m_ScrollRect;

        /// <summary>The picker this item belongs to (found in the parents).</summary>
        public PickerScrollRect scrollRect
        {
            get { if (m_ScrollRect == null) m_ScrollRect = GetComponentInParent<PickerScrollRect>(); return m_ScrollRect; }
        }

        /// <summary>Finds the item's picker again (after it was parented under one).</summary>
        public void Initialise() => m_ScrollRect = GetComponentInParent<PickerScrollRect>();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsActive()) return;
            onClick.Invoke();
            ScrollToSelf();
        }

        public void ScrollToSelf()
        {
            if (scrollRect != null) scrollRect.ScrollTo(this);
            else RaiseSelected();
        }

        public void ScrollToSelfImmediately(bool callback)
        {
            if (scrollRect != null) scrollRect.ScrollToImmediately(this, callback);
            else if (callback) RaiseSelected();
        }

        public void ScrollToSelfImmediatelyWithoutCallback() => ScrollToSelfImmediately(false);

        internal void RaiseSelected() => OnPickerItemSelected?.Invoke(this);
    }
}

/*
 * Extends the UI Button with three content objects for the normal, hover and selected looks,
 * activating exactly one at a time. Select latches a selected flag that blocks the hover and
 * normal looks until Deselect clears it, so a selected button keeps its look when the pointer
 * moves over or away.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace fenlarix.rip.ui
{
    [System.Serializable]
    public class MenuButtonController : Button
    {
        [SerializeField] public GameObject HoverButtonContent;
        [SerializeField] public GameObject SelectedButtonContent;
        [SerializeField] public GameObject NormalButtonContent;

        private bool _isSelected;

        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; }
        }

        public override void OnPointerEnter(PointerEventData eventData)
        {
            // Hover itself ignores the pointer while the button is selected.
            Hover();
        }

        public override void OnPointerExit(PointerEventData eventData)
        {
            if (_isSelected)
            {
                return;
            }

            Normal();
        }

        /// <summary>
        /// Overrides Button.Select without calling the base, so only the flag and visuals change.
        /// </summary>
        public override void Select()
        {
            _isSelected = true;
            HoverButtonContent.SetActive(false);
            SelectedButtonContent.SetActive(true);
            NormalButtonContent.SetActive(false);
        }

        public void Deselect()
        {
            // The flag must be cleared before Normal, which returns early while selected.
            _isSelected = false;
            Normal();
        }

        private void Normal()
        {
            if (IsSelected)
            {
                return;
            }

            HoverButtonContent.SetActive(false);
            SelectedButtonContent.SetActive(false);
            NormalButtonContent.SetActive(true);
        }

        public void Hover()
        {
            if (IsSelected)
            {
                return;
            }

            HoverButtonContent.SetActive(true);
            SelectedButtonContent.SetActive(false);
            NormalButtonContent.SetActive(false);
        }
    }
}

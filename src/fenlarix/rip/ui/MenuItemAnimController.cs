/*
 * Caches the Text under the MenuButtonController's selected button content for the menu item
 * animations. Awake finds the controller among the children, inactive ones included, and creates
 * the holder. Start then reads through the controller, so both steps must have run before the
 * holder's Text is set.
 */
using UnityEngine;
using UnityEngine.UI;

namespace fenlarix.rip.ui
{
    /// <summary>
    /// Responsible for displaying the animations on the chosen MenuItem GUI.
    /// </summary>
    public sealed class MenuItemAnimController : MonoBehaviour
    {
        private MenuButtonController _menuButtonController;
        private MenuItemData _selectedMenuItemData;

        /// <summary>
        /// Holds references to the selected item's line image, two diamond images and text; Start
        /// fills in Text.
        /// </summary>
        private sealed class MenuItemData
        {
            private Image _lineImage;
            private Image _leftDiamondImage;
            private Image _rightDiamondImage;
            private Text _text;

            public Image LineImage { get => _lineImage; set => _lineImage = value; }
            public Image LeftDiamondImage { get => _leftDiamondImage; set => _leftDiamondImage = value; }
            public Image RightDiamondImage { get => _rightDiamondImage; set => _rightDiamondImage = value; }
            public Text Text { get => _text; set => _text = value; }
        }

        private void Awake()
        {
            _menuButtonController = GetComponentInChildren<MenuButtonController>(true);

            _selectedMenuItemData = new MenuItemData();
        }

        private void Start()
        {
            // Requires a MenuButtonController under this object. Without one, Awake leaves the
            // field null and this line throws.
            _selectedMenuItemData.Text = _menuButtonController.SelectedButtonContent.GetComponentInChildren<Text>(true);
        }

        public void OnHoverEnter()
        {

        }

        public void OnHoverExit()
        {

        }

        public void OnSelect()
        {

        }

        public void OnDeselect()
        {

        }
    }
}

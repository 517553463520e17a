/*
 * Keeps one button of a menu selected. Pressing a button selects it and deselects all the others,
 * and showing the menu deselects every button.
 */
using UnityEngine;

namespace fenlarix.rip.ui
{
    public sealed class MenuController : MonoBehaviour
    {
        [SerializeField] private MenuButtonController[] _menuButtons;

        public void OnButtonPressed(MenuButtonController menuButtonController)
        {
            foreach (MenuButtonController buttonController in _menuButtons)
            {
                // Compared by reference, so a button not listed in _menuButtons leaves all of them
                // deselected.
                if (buttonController == menuButtonController)
                {
                    buttonController.Select();
                }
                else
                {
                    buttonController.Deselect();
                }
            }
        }

        public void OnVisible()
        {
            Reset();
        }

        private void Reset()
        {
            for (int i = 0; i < _menuButtons.Length; ++i)
            {
                _menuButtons[i].Deselect();
            }
        }
    }
}

/*
 * Builds the front-end menu at runtime by instantiating the button prefab once per entry under a
 * panel, with labels from localisation. When a save exists and the game is not complete, it offers
 * Continue and New Game, otherwise one Start entry, then Settings and Quit. Each button's
 * press-complete event leads to a handler that logs and raises the matching public event.
 * Initialise can be called again to rebuild, and it blocks pausing until this object is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace fenlarix.rip.ui
{
    public sealed class MainMenu : MonoBehaviour, IMenu
    {
        [SerializeField] private GameObject buttonPrefab;

        [SerializeField] private RectTransform buttonPanel;

        /// <summary>
        /// START_GAME and NEW_GAME share the same label but raise different events; DEBUG_LOAD_MENU
        /// gets no button here.
        /// </summary>
        private enum ButtonId
        {
            START_GAME,
            NEW_GAME,
            CONTINUE_GAME,
            SETTINGS,
            QUIT_GAME,
            DEBUG_LOAD_MENU,
        }

        private IButton selectedButton;

        private List<IButton> buttons = new List<IButton>();

        /// <summary>
        /// Maps each id to its button for teardown; buttons keeps insertion order for selection.
        /// </summary>
        private Dictionary<ButtonId, IButton> button_LUT = new Dictionary<ButtonId, IButton>();

        public List<IButton> Buttons => buttons;

        public delegate void OnButtonPressed();

        public event OnButtonPressed OnStartGameCallback;
        public event OnButtonPressed OnNewGameCallback;
        public event OnButtonPressed OnContinueGameCallback;
        public event OnButtonPressed OnSettingsCallback;
        public event OnButtonPressed OnQuitGameCallback;
        public event OnButtonPressed OnDebugLoadChapterCallback;

        public void Initialise(bool savedGameExists)
        {
            // Tearing down first keeps a repeated call from adding a second set of buttons.
            DestroyAllButtons();

            InitialiseButtons(savedGameExists);

            GameState.BlockPausing(this, true);
        }

        private void OnDestroy()
        {
            GameState.BlockPausing(this, false);
        }

        private void InitialiseButtons(bool savedGameExists)
        {
            if (savedGameExists && !GameState.GameComplete)
            {
                InitialiseButton(ButtonId.CONTINUE_GAME, I2.Loc.ScriptLocalization.FrontEnd_Menu.CONTINUE, OnContinueGameButtonPressed);
                InitialiseButton(ButtonId.NEW_GAME, I2.Loc.ScriptLocalization.FrontEnd_Menu.NEW_GAME, OnNewGameButtonPressed);
            }
            else
            {
                InitialiseButton(ButtonId.START_GAME, I2.Loc.ScriptLocalization.FrontEnd_Menu.NEW_GAME, OnStartGameButtonPressed);
            }

            InitialiseButton(ButtonId.SETTINGS, I2.Loc.ScriptLocalization.FrontEnd_Menu.SETTINGS, OnSettingsButtonPressed);
            
            InitialiseButton(ButtonId.QUIT_GAME, I2.Loc.ScriptLocalization.InGame_PauseMenu.QUIT_GAME, OnQuitGameButtonPressed);

            // The prefab root's RectTransform is found first, so the panel height becomes one
            // button's height whatever the count, and its width is kept.
            buttonPanel.sizeDelta = new Vector2(buttonPanel.sizeDelta.x, buttonPrefab.GetComponentInChildren<RectTransform>(true).sizeDelta.y);
         }

        private void InitialiseButton(ButtonId buttonId, string buttonText, OnButtonPressComplete callback)
        {
            var buttonGO = Instantiate(buttonPrefab);
            var iButton = buttonGO.GetComponentInChildren<IButton>(true);

            iButton.DisabledTextString = buttonText;
            // All three labels get the same text, so the states differ only by which Text object
            // is active.
            iButton.SelectedTextString = iButton.UnselectedTextString = buttonText;
            iButton.onButtonPressComplete += callback;

            AddButton(buttonId, iButton);

            var buttonRect = buttonGO.GetComponentInChildren<RectTransform>(true);
            // SetParent keeps world scale by default, which can alter local scale, so it is reset
            // to one afterwards.
            buttonRect.SetParent(buttonPanel);
            buttonRect.localScale = Vector3.one;
        }

        private void DestroyAllButtons()
        {
            foreach (var buttonPair in button_LUT)
            {
                RemoveButton(buttonPair.Value);
                var slideButtonGO = buttonPair.Value.Button.gameObject;
                // Unity's overloaded equality makes an already destroyed GameObject compare equal
                // to null.
                if (null == slideButtonGO)
                {
                    return;
                }
                Destroy(slideButtonGO);
            }
            button_LUT.Clear();
            buttons.Clear();
            // Cleared so the next AddButton autoselects the first new button.
            selectedButton = null;
        }

        public void AddButton(IButton button)
        {
        }

        private void AddButton(ButtonId buttonId, IButton button)
        {
            // A button already listed is ignored; button_LUT.Add would throw if an id were added
            // twice.
            if (buttons.Contains(button)) return;

            buttons.Add(button);
            button_LUT.Add(buttonId, button);

            // If this is the only button selected, autoselect it.
            if (selectedButton == null)
            {
                SelectButton(button);
            }
            else
            {
                // Later buttons are set to show their unselected label.
                button.OnDeselected();
            }
        }

        public void RemoveButton(IButton button)
        {
            if (!buttons.Contains(button)) return;

            // If the removed button was selected and others remain, the first remaining one is
            // selected; button_LUT is not changed here.
            buttons.Remove(button);

            // If we were the selected button, automatically select another if possible
            if (selectedButton == button && buttons.Count > 0)
            {
                // Select the first button
                SelectButton(buttons[0]);
            }
        }

        private void SelectButton(IButton button)
        {
            this.selectedButton = button;
            // For FrontEndMenuButton, OnSelected does nothing, so this only records the choice.
            button.OnSelected();
        }

        public void DeselectAllButtons()
        {
            foreach (var button in Buttons)
            {
                button.OnDeselected();
            }
        }

        public void OnStartGameButtonPressed(IButton button)
        {
            Debug.Log("<<START GAME>>");

            // Does nothing when no one has subscribed; the same holds for the other handlers.
            OnStartGameCallback?.Invoke();
        }

        public void OnNewGameButtonPressed(IButton button)
        {
            Debug.Log("<<NEW GAME>>");

            OnNewGameCallback?.Invoke();
        }

        public void OnContinueGameButtonPressed(IButton button)
        {
            Debug.Log("<<CONTINUE GAME>>");

            OnContinueGameCallback?.Invoke();
        }

        public void OnQuitGameButtonPressed(IButton button)
        {
            Debug.Log("<<QUIT GAME>>");

            OnQuitGameCallback?.Invoke();
        }

        public void OnSettingsButtonPressed(IButton button)
        {
            Debug.Log("<<SETTINGS>>");
            
            OnSettingsCallback?.Invoke();
        }

        public void OnDebugLoadChapterPressed(IButton button)
        {
        }
     }
}

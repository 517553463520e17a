/*
 * Builds the pause menu's three buttons from a prefab and relays their presses as events.
 * Initialise must be called first: it creates the button list that AddButton and RemoveButton use.
 * It then adds Resume, Quit and Settings in that order, so Resume ends up selected. Each press
 * handler raises its event if anything has subscribed, then deselects every button.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;

namespace fenlarix.rip.ui
{
    public sealed class PauseMenu : MonoBehaviour, IMenu
    {
        public delegate void OnButtonPressed();
        public event OnButtonPressed OnResumeGameCallback;
        public event OnButtonPressed OnQuitGameCallback;
        public event OnButtonPressed OnSettingsCallback;
        [SerializeField] GameObject buttonPrefab = null;
        [SerializeField] RectTransform buttonPanel = null;

        List<IButton> buttons;
        IButton selectedButton;

        public List<IButton> Buttons { get { return buttons; } }

        public void Initialise()
        {
            buttons = new List<IButton>();
            InitialiseButtons();
        }

        private void InitialiseButtons()
        {
            InitialiseButton(ScriptLocalization.InGame_PauseMenu.RESUME_GAME, OnResumeGameButtonPressed);
            InitialiseButton(ScriptLocalization.InGame_PauseMenu.QUIT_GAME, OnQuitGameButtonPressed);
            InitialiseButton(ScriptLocalization.FrontEnd_Menu.SETTINGS, OnSettingsButtonPressed);
            // Sets the panel's height to the prefab RectTransform's height and keeps its width.
            buttonPanel.sizeDelta = new Vector2(buttonPanel.sizeDelta.x, buttonPrefab.GetComponentInChildren<RectTransform>(true).sizeDelta.y);
        }

        private void InitialiseButton(string buttonText, OnButtonPressComplete callback)
        {
            GameObject newButton = Instantiate(buttonPrefab);
            IButton button = newButton.GetComponentInChildren<IButton>(true);
            // The same localized text is used for the disabled, selected and unselected looks.
            button.DisabledTextString = button.SelectedTextString = button.UnselectedTextString = buttonText;
            button.onButtonPressComplete += callback;
            AddButton(button);
            RectTransform buttonTransform = newButton.GetComponentInChildren<RectTransform>(true);
            buttonTransform.SetParent(buttonPanel);
            // SetParent keeps the world transform by default, which can change the local scale
            // under a scaled panel, so the scale is reset to one.
            buttonTransform.localScale = Vector3.one;
        }

        public void AddButton(IButton button)
        {
            if (buttons.Contains(button))
                return;

            buttons.Add(button);

            // The first button added becomes selected; every later one is put in its deselected
            // look.
            if (selectedButton == null)
                SelectButton(button);
            else
                button.OnDeselected();
        }

        public void RemoveButton(IButton button)
        {
            if (!buttons.Contains(button))
                return;

            buttons.Remove(button);

            // Removing the selected button moves selection to the first remaining button, if there
            // is one.
            if (selectedButton == button && buttons.Count > 0)
                SelectButton(buttons[0]);
        }

        private void SelectButton(IButton button)
        {
            selectedButton = button;
            button.OnSelected();
        }

        public void DeselectAllButtons()
        {
            // selectedButton keeps its value here, so a button added later is still shown
            // deselected.
            foreach (IButton button in Buttons)
                button.OnDeselected();
        }

        public void OnResumeGameButtonPressed(IButton button)
        {
            Debug.Log("<<RESUME GAME>>");

            if (OnResumeGameCallback != null)
                OnResumeGameCallback();

            DeselectAllButtons();
        }

        public void OnQuitGameButtonPressed(IButton button)
        {
            Debug.Log("<<QUIT GAME>>");

            if (OnQuitGameCallback != null)
                OnQuitGameCallback();

            DeselectAllButtons();
        }

        public void OnSettingsButtonPressed(IButton button)
        {
            Debug.Log("<<SETTINGS>>");

            if (OnSettingsCallback != null)
                OnSettingsCallback();

            DeselectAllButtons();
        }
    }
}

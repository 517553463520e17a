/*
 * Decides which GUI elements are visible in each GUI view state, using one bit per EGuiViewElement
 * value. GuiViewConfigData holds a Visible, Hidden or Inherit option for each element.
 * GuiViewConfig turns the configs it is built with into a current and a default bit mask per
 * state, and lets callers derive a new mask by laying a config over a base mask. FireEvents then
 * compares an old mask with a new one and raises a visible or hidden event for each element whose
 * bit differs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace fenlarix.rip.ui
{
    [Serializable]
    public struct GuiViewConfigData
    {
        [SerializeField] private GuiViewStateIdSO _state;
        [SerializeField] private EGuiViewOption _hud;
        [SerializeField] private EGuiViewOption _mousePointer;
        [SerializeField] private EGuiViewOption _interactionIcons;
        [SerializeField] private EGuiViewOption _subtitles;
        [SerializeField] private EGuiViewOption _dialogueOptions;
        [SerializeField] private EGuiViewOption _notifications;

        public EGuiViewOption GetElementOption(EGuiViewElement element)
        {
            switch (element)
            {
                case EGuiViewElement.Hud:
                    return _hud;
                case EGuiViewElement.Cursor:
                    return _mousePointer;
                case EGuiViewElement.InteractionIcons:
                    return _interactionIcons;
                case EGuiViewElement.Subtitles:
                    return _subtitles;
                case EGuiViewElement.Dialogue:
                    return _dialogueOptions;
                case EGuiViewElement.Notifications:
                    return _notifications;
                // Any element value not matched above counts as Inherit, which
                // GetNewFlagFromConfigData resolves from the base mask.
                default:
                    return EGuiViewOption.Inherit;
            }
        }

        public uint Flags
        {
            get
            {
                // Only Visible sets a bit; Hidden and Inherit both leave it clear, so this mask
                // ignores inheritance. For example, Hud Visible, Cursor Hidden and the rest
                // Inherit give just the Hud bit.
                uint flag = 0;
                if (_hud == EGuiViewOption.Visible)
                    flag |= (uint)EGuiViewElement.Hud;

                if (_mousePointer == EGuiViewOption.Visible)
                    flag |= (uint)EGuiViewElement.Cursor;

                if (_interactionIcons == EGuiViewOption.Visible)
                    flag |= (uint)EGuiViewElement.InteractionIcons;

                if (_subtitles == EGuiViewOption.Visible)
                    flag |= (uint)EGuiViewElement.Subtitles;

                if (_dialogueOptions == EGuiViewOption.Visible)
                    flag |= (uint)EGuiViewElement.Dialogue;

                if (_notifications == EGuiViewOption.Visible)
                    flag |= (uint)EGuiViewElement.Notifications;

                return flag;
            }
        }

        public EGuiViewState State { get { return _state.State; } }

        public EGuiViewOption Hud { get { return _hud; } }
        public EGuiViewOption MousePointer { get { return _mousePointer; } }
        public EGuiViewOption InteractionIcons { get { return _interactionIcons; } }
        public EGuiViewOption Subtitles { get { return _subtitles; } }
        public EGuiViewOption DialogueOptions { get { return _dialogueOptions; } }
        public EGuiViewOption Notifications { get { return _notifications; } }

        private EGuiViewOption Flip(EGuiViewOption original)
        {
            // Inherit, or any other value, stays Inherit; only Visible and Hidden swap.
            EGuiViewOption flippedOption = EGuiViewOption.Inherit;
            switch (original)
            {
                case EGuiViewOption.Visible:
                    flippedOption = EGuiViewOption.Hidden;
                    break;
                case EGuiViewOption.Hidden:
                    flippedOption = EGuiViewOption.Visible;
                    break;
            }

            return flippedOption;
        }

        public GuiViewConfigData Inverse()
        {
            // The state and every option other than the HUD are copied as they are; the HUD option
            // goes through Flip.
            return new GuiViewConfigData()
            {
                _state = _state,
                _hud = Flip(_hud),
                _mousePointer = _mousePointer,
                _interactionIcons = _interactionIcons,
                _subtitles = _subtitles,
                _dialogueOptions = _dialogueOptions,
                _notifications = _notifications
            };
        }
    }

    public sealed class GuiViewConfig
    {
        public delegate void GuiViewElementVisibilityChanged(EGuiViewState state, EGuiViewElement element);

        public event GuiViewElementVisibilityChanged OnGuiViewElementVisible;
        public event GuiViewElementVisibilityChanged OnGuiViewElementHidden;

        private EGuiViewState[] guiViewStates;
        private EGuiViewElement[] guiViewElements;

        /// <summary>
        /// _flags holds the current mask per state and is changed through SetFlag. _defaultFlags
        /// keeps the mask built from the configs at construction and is read only by DefaultFlags.
        /// </summary>
        private readonly Dictionary<EGuiViewState, uint> _flags = new Dictionary<EGuiViewState, uint>();
        private readonly Dictionary<EGuiViewState, uint> _defaultFlags = new Dictionary<EGuiViewState, uint>();

        private EGuiViewState tempState;

        private GuiViewStack _guiViewStack;

        public GuiViewConfig(Dictionary<EGuiViewState, GuiViewConfigDataSO> configs, GuiViewStack guiViewStack)
        {
            _guiViewStack = guiViewStack;
            guiViewStates = (EGuiViewState[])Enum.GetValues(typeof(EGuiViewState));
            guiViewElements = (EGuiViewElement[])Enum.GetValues(typeof(EGuiViewElement));

            uint tempDefaultFlags = 0;

            bool guiViewStatesContainUndefined = false;
            int guiViewStatesCount = guiViewStates.Length;
            for(int i = 0; i < guiViewStatesCount;++i)
            {
                if(guiViewStates[i].Equals(EGuiViewState.None))
                {
                    guiViewStatesContainUndefined = true;
                }
            }

            // None is left out of the count, so the check below expects one config for each of the
            // other states.
            if (guiViewStatesContainUndefined)
            {
                guiViewStatesCount--;
            }

            // Populate Flags
            if (configs.Count < guiViewStatesCount)
            {
                UnityEngine.Debug.LogError("Missing default configs for some Gui View States, check setup!");
            }

            foreach (EGuiViewState state in guiViewStates)
            {
                // Every enum value, None included, gets a zero mask. This lets GetFlag and SetFlag
                // find any declared state, and a state without a config starts with every element
                // hidden.
                _defaultFlags.Add(state, 0);
                _flags.Add(state, 0);
            }

            // Apply config files
            foreach (KeyValuePair<EGuiViewState, GuiViewConfigDataSO> pair in configs)
            {
                GuiViewConfigDataSO config = pair.Value;
                // The mask is stored under the config's own State, not under the dictionary key.
                // If two configs share a State, the later one's mask is kept.
                tempState = config.State;
                tempDefaultFlags = 0;

                foreach (EGuiViewElement element in guiViewElements)
                {
                    // tempDefaultFlags starts at 0 for each config, so Hidden and Inherit both
                    // leave the bit off here and the result is just the set of Visible elements.
                    switch (config.GetElementOption(element))
                    {
                        case EGuiViewOption.Hidden:
                            tempDefaultFlags &= ~(uint)element;
                            break;
                        case EGuiViewOption.Visible:
                            tempDefaultFlags |= (uint)element;
                            break;
                        default:
                            break;
                    }
                }

                _flags[tempState] = _defaultFlags[tempState] = tempDefaultFlags;
            }
        }

        public uint GetFlag(EGuiViewState state)
        {
            // An unknown state logs an error and reads as 0, which ElementHidden treats as every
            // element hidden.
            if (_flags.ContainsKey(state))
                return _flags[state];

            UnityEngine.Debug.LogError("Unexpected GuiViewState " + state.ToString() + " found!");
            return 0;
        }

        public void SetFlag(EGuiViewState state, uint value)
        {
            if (_flags.ContainsKey(state))
                _flags[state] = value;
            else
                UnityEngine.Debug.LogError("Unexpected GuiViewState " + state.ToString() + " found!");
        }

        public uint DefaultFlags(EGuiViewState state)
        {
            if (_defaultFlags.ContainsKey(state))
                return _defaultFlags[state];

            UnityEngine.Debug.LogError("Unexpected GuiViewState " + state.ToString() + " found!");
            return 0;
        }

        public void ShowGuiViewElement(EGuiViewState state, EGuiViewElement element, IInteraction interaction)
        {
        }

        public void HideGuiViewElement(EGuiViewState state, EGuiViewElement element, IInteraction interaction)
        {
        }

        public uint GetNewFlagFromConfigData(GuiViewConfigData configData, uint baseFlag)
        {
            // The result is built up from 0, so base bits that belong to no element are dropped.
            // For example, base Hud|Cursor with Hud Hidden, Subtitles Visible and Cursor Inherit
            // gives Cursor|Subtitles.
            uint newFlag = 0;
            foreach (EGuiViewElement element in guiViewElements)
            {
                switch (configData.GetElementOption(element))
                {
                    case EGuiViewOption.Hidden:
                        continue;
                    case EGuiViewOption.Visible:
                        newFlag |= (uint)element;
                        break;
                    case EGuiViewOption.Inherit:
                        newFlag |= ((uint)element & baseFlag);
                        break;
                    default:
                        throw new System.Exception("Invalid GuiViewOption");
                }
            }
            return newFlag;
        }

        private bool ElementChanged(EGuiViewElement element, uint cachedFlag, uint newFlag)
        {
            uint elementFlag = (uint)element;
            // Compares only this element's bit in the two masks.
            return ((newFlag & elementFlag) != (cachedFlag & elementFlag));
        }

        public bool ElementHidden(EGuiViewElement element, uint flag)
        {
            uint elementFlag = (uint)element;
            return ((flag & elementFlag) == 0);
        }

        public void FireEvents(EGuiViewState state, uint newFlag, uint cachedFlag)
        {
            foreach (EGuiViewElement element in guiViewElements)
            {
                // Unchanged elements raise nothing, so listeners hear only about real transitions.
                // The events carry the state passed in, not the state the masks came from.
                if (!ElementChanged(element, cachedFlag, newFlag))
                    continue;

                if (ElementHidden(element, newFlag))
                {
                    // The null-conditional invoke means no listener needs to be registered.
                    OnGuiViewElementHidden?.Invoke(state, element);
                }
                else
                {
                    OnGuiViewElementVisible?.Invoke(state, element);
                }
            }
        }
    }
}

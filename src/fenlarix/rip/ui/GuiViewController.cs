/*
 * Drives GUI element visibility from a stack of GUI view states. The controller owns a
 * GuiViewStack and a GuiViewConfig built from HUD.Instance.GuiViewConfigs. Pushing, popping or
 * applying a config changes which state is on top or what mask a state holds. Each such change
 * compares the top state's mask before and after, and GuiViewConfig fires visible and hidden
 * events for the elements that differ. UI code subscribes to those events through the Register and
 * Unregister methods.
 */
using UnityEngine;

namespace fenlarix.rip.ui
{
    public sealed class GuiViewController : Singleton<GuiViewController>
    {
        private GuiViewConfig _guiViewConfig;
        private GuiViewStack _guiViewStack;

        public EGuiViewState CurrentState { get { return _guiViewStack.CurrentState; } }

        protected override void AwakeSingleton()
        {
            base.AwakeSingleton();
            _guiViewStack = gameObject.AddComponent<GuiViewStack>();
            Persist = true;
            // HUD.Instance must already exist, with its configs set, when this singleton wakes.
            // The stack is added to this same GameObject first so it can be passed in.
            _guiViewConfig = new GuiViewConfig(HUD.Instance.GuiViewConfigs, _guiViewStack);
        }

        public void Initialise()
        {
            _guiViewStack.ResetStateStack();
            // InGame goes on first so that the loop below can derive every other state's mask from
            // InGame's mask.
            PushGuiViewState(EGuiViewState.InGame, null);

            EGuiViewState state;
            foreach (var pair in HUD.Instance.GuiViewConfigs)
            {
                GuiViewConfigDataSO configDataSO = pair.Value;
                state = configDataSO.State;

                if (state == EGuiViewState.InGame || state == EGuiViewState.None)
                    continue;

                // With setState false, this only stores the state's mask: its config laid over the
                // current top (InGame) mask. Nothing is pushed and no events fire.
                ApplyGuiViewConfig(configDataSO, null, false);
            }
        }

        public bool PushGuiViewState(EGuiViewState state, IInteraction interaction)
        {
            // The old top's mask is read before the push, so FireEvents can report only the
            // elements that differ in the new top's mask.
            uint cachedState = _guiViewConfig.GetFlag(_guiViewStack.CurrentState);
            bool pushSuccess = _guiViewStack.Push(state, interaction);

            if (!pushSuccess)
                return false;

            uint flag = _guiViewConfig.GetFlag(_guiViewStack.CurrentState);
            _guiViewConfig.FireEvents(state, flag, cachedState);
            return true;
        }

        public void ApplyGuiViewConfig(GuiViewConfigDataSO configDataSO, IInteraction interaction, bool setState)
        {
            ApplyGuiViewConfig(configDataSO.Data, interaction, setState);
        }

        public void ApplyGuiViewConfig(GuiViewConfigData configData, IInteraction interaction, bool setState)
        {
            EGuiViewState state = configData.State;
            uint newFlag = 0;
            uint cachedState = _guiViewConfig.GetFlag(state);

            if (_guiViewStack.Contains(state))
            {
                // For a state already on the stack, the config is laid over that state's own
                // current mask. Events fire only if that state is on top.
                newFlag = _guiViewConfig.GetNewFlagFromConfigData(configData, _guiViewConfig.GetFlag(state));
                _guiViewConfig.SetFlag(state, newFlag);

                if (_guiViewStack.CurrentState.Equals(state))
                    _guiViewConfig.FireEvents(state, newFlag, cachedState);
            }
            else
            {
                // A state with no entry makes this indexer throw KeyNotFoundException; the check
                // below covers an entry whose value is null.
                var defaultConfigDataSO = HUD.Instance.GuiViewConfigs[state];
                if(defaultConfigDataSO == null)
                {
                    throw new System.Exception("No Gui View Config found for state " + state + " - Check setup!");
                }

                // Currently to new state have not pushed then we need to set our defaults to follow the old state
                uint baseState = _guiViewConfig.GetFlag(_guiViewStack.CurrentState);

                // Apply Config Default First so that the state follows logically
                uint defaultNewFlag = _guiViewConfig.GetNewFlagFromConfigData(defaultConfigDataSO.Data, baseState);
                _guiViewConfig.SetFlag(state, defaultNewFlag);

                // Apply delta Config Data to state
                newFlag = _guiViewConfig.GetNewFlagFromConfigData(configData, defaultNewFlag);
                // For example, a top mask of Hud|Cursor with a default of Cursor Hidden and the
                // rest Inherit gives Hud. A delta with Subtitles Visible then gives Hud|Subtitles.
                _guiViewConfig.SetFlag(state, newFlag);

                // Without setState the mask is stored but the state is not pushed, so no events
                // fire here.
                if(setState)
                    PushGuiViewState(state, interaction);
            }
        }

        public void RemoveGuiViewConfig(GuiViewConfigDataSO configDataSO, IInteraction interaction)
        {
            RemoveGuiViewConfig(configDataSO.Data, interaction);
        }

        public void RemoveGuiViewConfig(GuiViewConfigData configData, IInteraction interaction)
        {
            EGuiViewState state = configData.State;
            // Only the config's state is used; its options play no part in removal.
            PopGuiViewState(state, interaction);
        }

        public bool PopGuiViewState(EGuiViewState state, IInteraction interaction)
        {
            EGuiViewState currentState = _guiViewStack.CurrentState;
            uint cachedState = _guiViewConfig.GetFlag(_guiViewStack.CurrentState);

            bool popSuccess = _guiViewStack.Pop(state, interaction);

            if (!popSuccess)
                return false;

            EGuiViewState newState = _guiViewStack.CurrentState;

            // If the top state is the same after the pop, the visible mask did not change, so no
            // events fire.
            if (newState == currentState)
                return true;

            uint newFlags = _guiViewConfig.GetFlag(newState);
            _guiViewConfig.FireEvents(newState, newFlags, cachedState);
            return true;
        }

        public void ShowGuiViewElement(EGuiViewState state, EGuiViewElement element, IInteraction interaction)
        {
            _guiViewConfig.ShowGuiViewElement(state, element, interaction);
        }

        public void HideGuiViewElement(EGuiViewState state, EGuiViewElement element, IInteraction interaction)
        {
            _guiViewConfig.HideGuiViewElement(state, element, interaction);
        }

        public void RegisterOnVisibleCallback(GuiViewConfig.GuiViewElementVisibilityChanged del)
        {
            _guiViewConfig.OnGuiViewElementVisible += del;
        }

        public void RegisterOnHiddenCallback(GuiViewConfig.GuiViewElementVisibilityChanged del)
        {
            _guiViewConfig.OnGuiViewElementHidden += del;
        }

        public void UnregisterOnVisibleCallback(GuiViewConfig.GuiViewElementVisibilityChanged del)
        {
            _guiViewConfig.OnGuiViewElementVisible -= del;
        }

        public void UnregisterOnHiddenCallback(GuiViewConfig.GuiViewElementVisibilityChanged del)
        {
            _guiViewConfig.OnGuiViewElementHidden -= del;
        }
        public bool UIElementIsHidden(EGuiViewElement element)
        {
            bool hidden = false;
            uint flag = _guiViewConfig.GetFlag(_guiViewStack.CurrentState);
            // Reads the top state's mask; an element whose bit is 0 counts as hidden.
            hidden = _guiViewConfig.ElementHidden(element, flag);

            return hidden;
        }
    }
}

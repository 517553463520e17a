using System;

namespace fenlarix.rip.ui
{
    /// <summary>
    /// Values are distinct powers of two, so views can be combined with bitwise OR; a new element
    /// needs the next power, 64.
    /// </summary>
    [Flags]
    public enum EGuiViewElement
    {
        Hud              = 1,
        Cursor           = 2,
        InteractionIcons = 4,
        Subtitles        = 8,
        Dialogue         = 16,
        [UnityEngine.TooltipAttribute("Whether visible on screen, not whether they're active")]        
        Notifications    = 32,
    }

    public enum EGuiViewState
    {
        None,
        InGame,               // HUD, cursor, interactions, subtitles, notifications

        DialogueChoice,       // Choice screen in a conversation where the player has to select something
        Tutorial,

        PauseMenu,

        MiniGame,
        CutScene,

        Investigation,           // Clue rifling interaction
        Clue,
        
        Movie,
        
        Inventory,

        Journal,

        ObjectViewer,

        StandaloneConversation,  // Conversation that's not embedded in gameplay
    }

    public enum EGuiViewOption
    {
        Hidden,
        Visible,
        Inherit,
    }
}

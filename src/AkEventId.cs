/// <summary>
/// Holds Wwise event names as string fields. Each field's value is spelled exactly like the field
/// itself, so callers can name an event through a member the compiler checks instead of a bare
/// literal. Every name except the last six begins with PLAY_, and each of those six STOP_ names
/// pairs with a PLAY_ field of the same suffix. The fields are static readonly rather than const,
/// so their values are read at run time and not copied into other assemblies at compile time. For
/// the same reason they cannot be used as switch case labels or attribute arguments.
/// </summary>
public static class AkEventId
{
    // Wwise Events

    public static readonly string PLAY_UI_JOURNAL_CLOSE = "PLAY_UI_JOURNAL_CLOSE";
    /// <summary>
    /// The UI_ journal names here and PLAY_UI_MENU_SELECT are different strings from
    /// PLAY_JOURNAL_OPEN, PLAY_JOURNAL_CLOSE, PLAY_JOURNAL_TURN_PAGE and PLAY_MENU_SELECT further
    /// down. The extra prefix makes them separate events, so pick the one the caller really means.
    /// </summary>
    public static readonly string PLAY_UI_JOURNAL_OPEN = "PLAY_UI_JOURNAL_OPEN";
    public static readonly string PLAY_UI_JOURNAL_PAGETURN = "PLAY_UI_JOURNAL_PAGETURN";
    public static readonly string PLAY_UI_JOURNAL_PAGETURN_LOOPTEST = "PLAY_UI_JOURNAL_PAGETURN_LOOPTEST";
    public static readonly string PLAY_UI_MENU_CLICK_ARROW = "PLAY_UI_MENU_CLICK_ARROW";
    public static readonly string PLAY_UI_MENU_NAVIGATE_VERTICAL = "PLAY_UI_MENU_NAVIGATE_VERTICAL";
    public static readonly string PLAY_UI_MENU_SELECT = "PLAY_UI_MENU_SELECT";
	/// <summary>
	/// Over and off are two distinct names, one for the pointer entering a clue and one for leaving
	/// it.
	/// </summary>
	public static readonly string PLAY_UI_HOVER_OFF_CLUE = "PLAY_UI_HOVER_OFF_CLUE";
    public static readonly string PLAY_UI_HOVER_OVER_CLUE = "PLAY_UI_HOVER_OVER_CLUE";

    /// <summary>
    /// Only the first of these cameo names carries the UI_ prefix, and PLAY_CAMEO_ROLLON is
    /// declared further down, away from this block.
    /// </summary>
    public static readonly string PLAY_UI_CAMEO_SWITCH_01 = "PLAY_UI_CAMEO_SWITCH_01";
    public static readonly string PLAY_CAMEO_SWITCH_CHARACTER = "PLAY_CAMEO_SWITCH_CHARACTER";
    public static readonly string PLAY_CAMEO_SWITCH_FAIL = "PLAY_CAMEO_SWITCH_FAIL";

    public static readonly string PLAY_CODEX_MENU_EXPAND = "PLAY_CODEX_MENU_EXPAND";
    public static readonly string PLAY_CODEX_MENU_CONRACT = "PLAY_CODEX_MENU_CONRACT";
    public static readonly string PLAY_CODEX_OPEN = "PLAY_CODEX_OPEN";
    public static readonly string PLAY_CODEX_SCREEN_TAB = "PLAY_CODEX_SCREEN_TAB";
    public static readonly string PLAY_CODEX_SUB_MENU_ROLLON = "PLAY_CODEX_SUB_MENU_ROLLON";
    public static readonly string PLAY_CODEX_SUB_MENU_SELECT = "PLAY_CODEX_SUB_MENU_SELECT";

    /// <summary>
    /// Zoom out and zoom in, declared a few blocks apart, each have a STOP_ field with the same
    /// suffix at the end of the class.
    /// </summary>
    public static readonly string PLAY_OBJECT_VIEWER_ZOOM_OUT = "PLAY_OBJECT_VIEWER_ZOOM_OUT";

    /// <summary>
    /// Potion events are scattered over several blocks below (icon, close, stage loops), so find
    /// them by the PLAY_POTIONS_ prefix rather than by this block.
    /// </summary>
    public static readonly string PLAY_POTIONS_APPEAR = "PLAY_POTIONS_APPEAR";
    public static readonly string PLAY_POTIONS_ICON_FINISHED = "PLAY_POTIONS_ICON_FINISHED";

    public static readonly string PLAY_OBJECT_VIEWER_ZOOM_IN = "PLAY_OBJECT_VIEWER_ZOOM_IN";
    public static readonly string PLAY_POTIONS_ICON_MIX = "PLAY_POTIONS_ICON_MIX";

    public static readonly string PLAY_POTIONS_CLOSE = "PLAY_POTIONS_CLOSE";
    public static readonly string PLAY_JOURNAL_TURN_PAGE = "PLAY_JOURNAL_TURN_PAGE";

    public static readonly string PLAY_OBJECT_VIEWER_FOOTER_OPEN = "PLAY_OBJECT_VIEWER_FOOTER_OPEN";
    /// <summary>
    /// The spin loop also has a matching STOP_ field at the end of the class.
    /// </summary>
    public static readonly string PLAY_OBJECT_VIEWER_SPIN_LOOP = "PLAY_OBJECT_VIEWER_SPIN_LOOP";
    public static readonly string PLAY_OBJECT_VIEWER_TEXT_SCROLL = "PLAY_OBJECT_VIEWER_TEXT_SCROLL";
    public static readonly string PLAY_JOURNAL_TURN_PAGE_FAIL = "PLAY_JOURNAL_TURN_PAGE_FAIL";

    public static readonly string PLAY_MENU_SELECT = "PLAY_MENU_SELECT";

    public static readonly string PLAY_NAV_ICON_ROLLON = "PLAY_NAV_ICON_ROLLON";
    public static readonly string PLAY_NAV_ICON_SELECT = "PLAY_NAV_ICON_SELECT";

    public static readonly string PLAY_OBJECT_VIEW_OPEN = "PLAY_OBJECT_VIEW_OPEN";
    public static readonly string PLAY_OBJECT_VIEWER_CLOSE = "PLAY_OBJECT_VIEWER_CLOSE";
    public static readonly string PLAY_MENU_ROLLON = "PLAY_MENU_ROLLON";
    public static readonly string PLAY_OBJECT_VIEWER_FOOTER_CLOSE = "PLAY_OBJECT_VIEWER_FOOTER_CLOSE";

    public static readonly string PLAY_BRANCHING_OPTION_ROLLON = "PLAY_BRANCHING_OPTION_ROLLON";
    public static readonly string PLAY_BRANCHING_OPTION_SELECT = "PLAY_BRANCHING_OPTION_SELECT";

    public static readonly string PLAY_CAMEO_ROLLON = "PLAY_CAMEO_ROLLON";
    public static readonly string PLAY_HUD_NOTIFICATION_HIDE = "PLAY_HUD_NOTIFICATION_HIDE";

    public static readonly string PLAY_COMBAT_BAR_CLOSE = "PLAY_COMBAT_BAR_CLOSE";
    public static readonly string PLAY_COMBAT_BAR_HIT_FAIL = "PLAY_COMBAT_BAR_HIT_FAIL";
    public static readonly string PLAY_INTERACTION_CHILD_APPEAR = "PLAY_INTERACTION_CHILD_APPEAR";
    public static readonly string PLAY_INTERACTION_CHILD_ROLLON = "PLAY_INTERACTION_CHILD_ROLLON";

    public static readonly string PLAY_COMBAT_BAR_HIT_DODGE = "PLAY_COMBAT_BAR_HIT_DODGE";
    public static readonly string PLAY_HUD_NOTIFICATION_SHOW = "PLAY_HUD_NOTIFICATION_SHOW";
    public static readonly string PLAY_INTERACTION_CHILD_SELECT = "PLAY_INTERACTION_CHILD_SELECT";
    public static readonly string PLAY_HUD_NOTIFICATION_SELECT = "PLAY_HUD_NOTIFICATION_SELECT";
    public static readonly string PLAY_COMBAT_BAR_HIT_SUCESS = "PLAY_COMBAT_BAR_HIT_SUCESS";
    public static readonly string PLAY_INTERACTION_BACK = "PLAY_INTERACTION_BACK";
    public static readonly string PLAY_COMBAT_BAR_APPEAR = "PLAY_COMBAT_BAR_APPEAR";

    /// <summary>
    /// Stage loops 1 to 3 each have a STOP_ field with the same suffix, but stage 1 is declared a
    /// few lines below, out of numeric order.
    /// </summary>
    public static readonly string PLAY_POTIONS_STAGE_LOOP_STAGE_2 = "PLAY_POTIONS_STAGE_LOOP_STAGE_2";
    public static readonly string PLAY_POTIONS_STAGE_LOOP_STAGE_3 = "PLAY_POTIONS_STAGE_LOOP_STAGE_3";
    public static readonly string PLAY_SCREEN_CLOSE = "PLAY_SCREEN_CLOSE";

    /// <summary>
    /// Settings, locked, inventory, journal and interaction-parent events share this last PLAY_
    /// block with no further grouping.
    /// </summary>
    public static readonly string PLAY_SETTINGS_TOGGLE_ADJUST = "PLAY_SETTINGS_TOGGLE_ADJUST";
    public static readonly string PLAY_SETTINGS_SLIDER_ADJUST = "PLAY_SETTINGS_SLIDER_ADJUST";
    public static readonly string PLAY_POTIONS_STAGE_LOOP_STAGE_1 = "PLAY_POTIONS_STAGE_LOOP_STAGE_1";
    public static readonly string PLAY_UI_GENERIC_LOCKED = "PLAY_UI_GENERIC_LOCKED";
    public static readonly string PLAY_POTIONS_ICON_RESET = "PLAY_POTIONS_ICON_RESET";
    public static readonly string PLAY_POTIONS_ICON_ROLLON = "PLAY_POTIONS_ICON_ROLLON";
    public static readonly string PLAY_POTIONS_ICON_SELECT = "PLAY_POTIONS_ICON_SELECT";
    public static readonly string PLAY_INTERACTION_PARENT_APPEAR = "PLAY_INTERACTION_PARENT_APPEAR";
    public static readonly string PLAY_INVENTORY_ICON_ROLLON = "PLAY_INVENTORY_ICON_ROLLON";
    public static readonly string PLAY_INVENTORY_ICON_SELECT = "PLAY_INVENTORY_ICON_SELECT";
    public static readonly string PLAY_JOURNAL_CLOSE = "PLAY_JOURNAL_CLOSE";
    public static readonly string PLAY_INTERACTION_PARENT_ROLLON = "PLAY_INTERACTION_PARENT_ROLLON";
    public static readonly string PLAY_JOURNAL_FOOTER_OPEN = "PLAY_JOURNAL_FOOTER_OPEN";
    public static readonly string PLAY_JOURNAL_ROLL_ON = "PLAY_JOURNAL_ROLL_ON";
    public static readonly string PLAY_JOURNAL_OPEN = "PLAY_JOURNAL_OPEN";
    public static readonly string PLAY_JOURNAL_FOOTER_CLOSE = "PLAY_JOURNAL_FOOTER_CLOSE";
    public static readonly string PLAY_JOURNAL_SELECT = "PLAY_JOURNAL_SELECT";
    public static readonly string PLAY_JOURNAL_TEXT_SCROLL = "PLAY_JOURNAL_TEXT_SCROLL";
    public static readonly string PLAY_INTERACTION_PARENT_SELECT = "PLAY_INTERACTION_PARENT_SELECT";

    /// <summary>
    /// Each STOP_ name mirrors a PLAY_ field above with the same suffix: three potion stage loops
    /// plus the object viewer zoom out, spin loop and zoom in.
    /// </summary>
    public static readonly string STOP_POTIONS_STAGE_LOOP_STAGE_3 = "STOP_POTIONS_STAGE_LOOP_STAGE_3";
    public static readonly string STOP_POTIONS_STAGE_LOOP_STAGE_2 = "STOP_POTIONS_STAGE_LOOP_STAGE_2";
    public static readonly string STOP_POTIONS_STAGE_LOOP_STAGE_1 = "STOP_POTIONS_STAGE_LOOP_STAGE_1";
	public static readonly string STOP_OBJECT_VIEWER_ZOOM_OUT = "STOP_OBJECT_VIEWER_ZOOM_OUT";
	public static readonly string STOP_OBJECT_VIEWER_SPIN_LOOP = "STOP_OBJECT_VIEWER_SPIN_LOOP";
	public static readonly string STOP_OBJECT_VIEWER_ZOOM_IN = "STOP_OBJECT_VIEWER_ZOOM_IN";
}

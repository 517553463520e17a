namespace fenlarix.rip
{
    /// <summary>
    /// What starts an interaction.
    /// </summary>
    public enum InteractionTrigger
    {
        StartOnTargetReached,
        StartOnTouch,
        StartOnUI,
        AutoStart,
        StartOnStartOnly,
        CustomStart,
        /// <summary>Older names of StartOnUI.</summary>
        StartOnButtonInteraction = StartOnUI,
        StartOnPush = StartOnUI
    }
}

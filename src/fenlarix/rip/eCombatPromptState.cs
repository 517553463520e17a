namespace fenlarix.rip
{
    /// <summary>
    /// Lifecycle of a CombatPrompt: Inactive, Active, then Clicked or Completed (timed out).
    /// </summary>
    public enum eCombatPromptState
    {
        Inactive,
        Active,
        Clicked,
        Completed
    }
}

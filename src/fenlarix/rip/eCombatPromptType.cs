namespace fenlarix.rip
{
    /// <summary>
    /// What a QTE CombatPrompt asks for. The value indexes FightChoreographer's prompt array.
    /// </summary>
    public enum eCombatPromptType
    {
        Attack_Hit,
        Dodge_Left,
        Dodge_Right
    }
}

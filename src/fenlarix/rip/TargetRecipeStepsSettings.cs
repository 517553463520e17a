namespace fenlarix.rip
{
    /// <summary>
    /// How the recipe card lists the steps: not at all, with undiscovered mixers hidden, or in full.
    /// </summary>
    public enum TargetRecipeStepsSettings
    {
        Off,
        FillInBlanks,
        ShowAll
    }
}

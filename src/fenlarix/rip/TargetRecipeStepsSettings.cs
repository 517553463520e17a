namespace fenlarix.rip
{
    /// <summary>
    /// How the recipe card lists the steps: not at all, or with undiscovered mixers hidden.
    /// </summary>
    public enum TargetRecipeStepsSettings
    {
        Off,
        FillInBlanks
    }
}

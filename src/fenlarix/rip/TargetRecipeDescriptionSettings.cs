namespace fenlarix.rip
{
    /// <summary>
    /// Whether the recipe card shows the target compound's analysis.
    /// </summary>
    public enum TargetRecipeDescriptionSettings
    {
        Off,
        On
    }
}

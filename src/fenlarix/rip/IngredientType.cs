namespace fenlarix.rip
{
    /// <summary>
    /// Primers carry primary effects that decide what a mix makes; boosters only add potency.
    /// </summary>
    public enum IngredientType
    {
        Primer,
        Booster
    }
}

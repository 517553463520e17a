namespace fenlarix.rip
{
    /// <summary>
    /// A compound's rarity, lowest first. The values index the class label and colour tables,
    /// and mixing compares and steps them as numbers.
    /// </summary>
    public enum IngredientClass
    {
        Junk,
        Common,
        Uncommon,
        Rare,
        Legendary,
        Exotic
    }
}

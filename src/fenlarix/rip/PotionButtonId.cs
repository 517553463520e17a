namespace fenlarix.rip
{
    /// <summary>
    /// The potion panel's buttons. The four ingredient slots come first so that slot i is value i
    /// (PotionsUI casts slot indices to this enum); Invalid marks an index with no button.
    /// </summary>
    public enum PotionButtonId
    {
        IngredientOne,
        IngredientTwo,
        IngredientThree,
        IngredientFour,
        Reset,
        Mix,
        Throw,
        Prev,
        Next,
        Invalid
    }
}

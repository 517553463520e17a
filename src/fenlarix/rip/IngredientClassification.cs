namespace fenlarix.rip
{
    /// <summary>
    /// What a potion V2 ingredient does to the mix; read from the first potency effect value,
    /// in the kind order the V2 stage uses.
    /// </summary>
    public enum IngredientClassification
    {
        Acid,
        Alkaline,
        Activator,
        Suppressor,
        Invertor
    }
}

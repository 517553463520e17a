namespace fenlarix.rip
{
    /// <summary>
    /// Called when the pointer enters or leaves an ingredient button.
    /// </summary>
    public delegate void IngredientButtonCallback();
}

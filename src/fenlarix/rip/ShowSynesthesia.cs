namespace fenlarix.rip
{
    /// <summary>
    /// How synesthesia information is shown in the potion game.
    /// </summary>
    public enum ShowSynesthesia
    {
        Off,
        FloatOverIndividualCompound
    }
}

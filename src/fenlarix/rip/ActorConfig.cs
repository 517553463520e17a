namespace fenlarix.rip
{
    /// <summary>
    /// The configurations a character can take; the value indexes the per-config arrays.
    /// </summary>
    public enum ActorConfig
    {
        Player,
        Custom,
        Dormant,
        Pawn,
        SupportingActor,
        Combat,
        Cutscene
    }
}

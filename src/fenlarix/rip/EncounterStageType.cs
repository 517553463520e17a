namespace fenlarix.rip
{
    /// <summary>
    /// The kind of stage a StageSequenceSO runs; EncounterDirector builds the matching EncounterStage.
    /// </summary>
    public enum EncounterStageType
    {
        Narrative,
        Combat,
        Potion,
        Interaction,
        Tarot,
        PotionV2
    }
}

namespace fenlarix.rip
{
    /// <summary>
    /// Called by an EncounterStage when it finishes, with the sequence it ran and its result.
    /// </summary>
    public delegate void EncounterStageResultCallback(StageSequenceSO sequence, eEncounterStageResult result, bool isSecondary);
}

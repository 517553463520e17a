namespace fenlarix.rip
{
    /// <summary>
    /// Called by a FightChoreographer when the fight ends, with its result.
    /// </summary>
    public delegate void FightChoreographerDoneCallback(eEncounterStageResult result);
}

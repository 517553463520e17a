namespace fenlarix.rip
{
    /// <summary>
    /// The outcome a stage reports. Round results follow the stage's own links; EncounterEnd_*
    /// results follow the encounter's end table. INVALID means "no result".
    /// </summary>
    public enum eEncounterStageResult
    {
        INVALID,
        RoundWin,
        RoundDraw,
        RoundLose,
        RoundLose_RouteB,
        EncounterEnd_Best,
        EncounterEnd_Intermediate,
        EncounterEnd_Worst,
        EncounterEnd_Failure
    }
}

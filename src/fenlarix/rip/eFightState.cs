/*
 * Fight states run as consecutive integers, and marker aliases bound the combat and game-ending
 * ranges for comparisons.
 */
namespace fenlarix.rip
{
    public enum eFightState
    {
        Inactive,
        Active_Stage1,

        CombatStates_Start              = Active_Stage1,
        ActiveCombatStart               = Active_Stage1,

        /// <summary>
        /// An alias takes its target's value and numbering resumes after it: Active_Stage2 is 2,
        /// Lose is 5, Complete is 8 and Restart is 11, so the combat range 1 to 8 overlaps the
        /// game-ending range 5 to 11.
        /// </summary>
        Active_Stage2,
        Active_Stage3,
        Active_Stage4,
        
        ActiveCombatEnd                 = Active_Stage4,
        
        Lose,

        GameEndingStates_Start          = Lose,

        Draw,
        Win,

        Complete,
        
        CombatStates_End                = Complete,
        
        Ended,
        FadeOut,
        Restart,

        GameEndingStates_End            = Restart
    }
}

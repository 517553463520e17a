/*
 * Integer codes for the retro fight: sides, detected skip behaviour, potency effects, participant
 * roles including a referee, and prompt kinds.
 */
namespace fenlarix.rip
{
    public enum eParticipant
    {
        Hero = 0,
        Antagonist = 1
    }

    [System.Serializable]
    public enum eUserBehaviour
    {
        SkipsDetected,
        NoSkipsDetected
    }

    [System.Serializable]
    public enum ePotencyEffects
    {
        Mind = 0,
        Body = 1,
        Power = 2,
        Soul = 3,
        /// <summary>
        /// Equals the count of the four effects above, so it can serve as a loop bound or an array
        /// size.
        /// </summary>
        NumEffects = 4
    }

    public enum eParticipants
    {
        Hero = 0,
        Antagonist = 1,
        Referee = 2,
        numParticipants = 3
    }

    public enum ePromptType
    {
        QTE = 0,
        ActiveReload = 1
    }
}

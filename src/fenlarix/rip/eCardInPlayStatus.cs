namespace fenlarix.rip
{
    /// <summary>
    /// Where the card in play is in a tarot round: none yet, moving to and being picked, moving to
    /// and being examined, then moving to its place on the board.
    /// </summary>
    public enum eCardInPlayStatus
    {
        None,
        MoveToPick,
        Picking,
        MoveToExamination,
        Examinining,
        MoveToPlacing
    }
}

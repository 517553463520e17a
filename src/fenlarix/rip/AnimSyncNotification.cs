namespace fenlarix.rip
{
    /// <summary>
    /// An animation sync cue queued by the FightChoreographer and handled on its next update.
    /// </summary>
    public class AnimSyncNotification
    {
        public PairedAnim instigator;
        public string cue;
        public bool active;
    }
}

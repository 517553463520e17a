namespace fenlarix.rip
{
    /// <summary>
    /// Whatever sets subtitle text. Foreground sources hold the subtitles; background ones only
    /// show while no foreground source does.
    /// </summary>
    public interface ISubtitleSource
    {
        bool IsBackgroundConversation { get; }
    }
}

/// <summary>
/// Sound playing elsewhere (a Wwise voice line) as a lip-sync driver follows it: its play state and
/// position in milliseconds, and a way to stop it.
/// </summary>
public interface AudioProxy
{
    bool isPlaying { get; }
    /// <summary>Play position in milliseconds.</summary>
    int time { get; }
    string eventName { get; }
    string character { get; }
    void Stop();
}

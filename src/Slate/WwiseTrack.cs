namespace Slate
{
    /// <summary>
    /// A cutscene track holding Wwise event clips; they play on the track's actor.
    /// </summary>
    public abstract class WwiseTrack : CutsceneTrack
    {
    }
}

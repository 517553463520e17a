namespace Slate
{
    /// <summary>
    /// A cutscene track of ink script lines; their voice plays on the track's actor.
    /// </summary>
    public class InkTrack : CutsceneTrack
    {
    }
}

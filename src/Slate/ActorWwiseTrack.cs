namespace Slate
{
    /// <summary>
    /// Wwise track of an actor group: its clips play on the group's actor.
    /// </summary>
    public class ActorWwiseTrack : WwiseTrack
    {
    }
}

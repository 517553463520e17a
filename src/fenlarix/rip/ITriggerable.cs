namespace fenlarix.rip
{
    /// <summary>
    /// A component that does its one action when triggered; returns whether it did.
    /// </summary>
    public interface ITriggerable
    {
        bool OnTrigger();
    }
}

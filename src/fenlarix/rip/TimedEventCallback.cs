namespace fenlarix.rip
{
    /// <summary>
    /// Called by a TimedEventProcessor when one of its timed events fires.
    /// </summary>
    public delegate void TimedEventCallback(TimedEventData data);
}

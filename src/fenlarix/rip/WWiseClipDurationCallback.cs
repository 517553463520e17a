namespace fenlarix.rip
{
    /// <summary>
    /// Raised by a WwiseClip when its duration becomes known and when it ends.
    /// </summary>
    public delegate void WWiseClipDurationCallback();
}

namespace fenlarix.rip
{
    /// <summary>
    /// A character whose movement interactions can block.
    /// </summary>
    public interface IActor
    {
        bool MovementBlocked { get; set; }
    }
}

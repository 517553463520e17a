namespace fenlarix.rip
{
    /// <summary>
    /// How a row of buttons is laid out from its position: growing right, growing left, or centred on it.
    /// </summary>
    public enum Alignment
    {
        Left,
        Right,
        Centre
    }
}

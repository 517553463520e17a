namespace fenlarix.rip
{
    /// <summary>
    /// How a panning camera follows the character: not at all, turning on the spot, sliding on a
    /// dolly with its vanishing point shifted, or sliding on a dolly.
    /// </summary>
    public enum EPanCameraTracking
    {
        None,
        Normal,
        OffsetVanishingPoint,
        Dolly
    }
}

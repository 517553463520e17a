namespace fenlarix.rip
{
    /// <summary>
    /// The levels the old SceneLoader can load; a value is used as the level's build index, so
    /// the order must match the build settings (the front end is index 0).
    /// </summary>
    public enum ELevel
    {
        NorwayHutInterior = 1,
        NorwayHutExterior,
        NorwayExterior,
        NorwayChurchExterior,
        NorwayChurchInterior,
        Docks,
        TenBells
    }
}

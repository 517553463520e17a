namespace fenlarix.rip
{
    /// <summary>
    /// Where a scene is in SceneLoaderAdditive's load and unload steps; eSLS_NotFound for a scene
    /// it has never tracked.
    /// </summary>
    public enum SceneLoadStatus
    {
        eSLS_NotFound,
        eSLS_Pending,
        eSLS_Loading,
        eSLS_Loaded,
        eSLS_ToRemove,
        eSLS_Removing,
        eSLS_Removed,
        eSLS_Idle
    }
}

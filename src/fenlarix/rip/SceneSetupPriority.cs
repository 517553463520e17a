namespace fenlarix.rip
{
    /// <summary>
    /// Order of the scene setups: StageCoordinator runs each phase over them in ascending order.
    /// </summary>
    public enum SceneSetupPriority
    {
        ActorList,
        CharacterSetup,
        CharacterRoster,
        SpawnPoints,
        PreTimeOfDay,
        TimeOfDay,
        Default
    }
}

namespace fenlarix.rip
{
    /// <summary>
    /// A part of a scene that StageCoordinator sets up, phase by phase, in Priority order.
    /// </summary>
    public interface ISceneSetup
    {
        SceneSetupPriority Priority { get; }
        void Register();
        void Unregister();
        void OnSceneBeacon();
        void OnAwake();
        void OnInitialise();
        void OnStart();
        void OnSceneSetupComplete();
    }
}

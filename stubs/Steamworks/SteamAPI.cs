// Stand-in for Steamworks.NET's SteamAPI (Steamworks): the client always starts.
namespace Steamworks
{
    public static class SteamAPI
    {
        internal static bool Initialised;

        static SteamAPI() { UnityEngine.EngineLoop.Resetting += () => Initialised = false; }

        /// <summary>Always succeeds: the service is taken to be running and signed in.</summary>
        public static bool Init() { Initialised = true; return true; }
        public static bool IsSteamRunning() => true;
        public static void RunCallbacks() { }
        public static void Shutdown() { Initialised = false; }
    }
}

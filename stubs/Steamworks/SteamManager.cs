// Stand-in for the Steamworks.NET sample SteamManager (global namespace): reports the client as initialised.
using Steamworks;
using UnityEngine;

[DisallowMultipleComponent]
public class SteamManager : MonoBehaviour
{
    /// <summary>True: SteamAPI.Init always succeeds here (it is called on first use).</summary>
    public static bool Initialized => SteamAPI.Initialised || SteamAPI.Init();
}

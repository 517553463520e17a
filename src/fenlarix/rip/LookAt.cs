using UnityEngine;

namespace fenlarix.rip {
/// <summary>
/// Head-look component on an actor's rig. Actor behaviours (JohnWaldronController,
/// NorwegianVillagerBehaviour) fetch it lazily with GetComponent; nothing drives it from code yet.
/// </summary>
[DisallowMultipleComponent]
public sealed class LookAt : MonoBehaviour {
}
}

/*
 * Asset holding one flag that marks saving as disabled.
 */
using UnityEngine;

namespace fenlarix.rip.savedata
{
    [CreateAssetMenu(fileName = "SavesDisabled", menuName = "Scriptable Objects/Gameplay/SavesDisabled", order = 1)]
    public sealed class SavesDisabledSO : ScriptableObject
    {
        [SerializeField] public bool saveGamesDisabled;

    }
}

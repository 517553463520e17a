/*
 * A component exposing one inspector-editable flag, savesDisabled, which defaults to false.
 */
using UnityEngine;

namespace fenlarix.rip {
    public sealed class DisableSaves : MonoBehaviour {
        [SerializeField]
        public bool savesDisabled;
    }
}

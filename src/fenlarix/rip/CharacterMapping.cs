/*
 * A serializable entry that pairs a bound Unity object with an EntitySO, plus a
 * disableOutsideTimeline flag that defaults to false.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;

namespace fenlarix.rip {
    [Serializable]
    public sealed class CharacterMapping {
        public UnityEngine.Object boundObj;
        public EntitySO character;
        public bool disableOutsideTimeline = false;
    }
}

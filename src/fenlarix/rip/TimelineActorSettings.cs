/*
 * Serializable per-actor settings: an EntitySO, an actorName defaulting to "Unknown Actor", a
 * disableOutsideTimeline flag and a CharacterConfigSettingsSO reference.
 */
using System;
using UnityEngine;

namespace fenlarix.rip {
    [Serializable]
    public sealed class TimelineActorSettings
    {
        public EntitySO actor;
        public string actorName = "Unknown Actor";
        public bool disableOutsideTimeline = false;
        public CharacterConfigSettingsSO customConfig;
    }
}

/*
 * A serializable link between a timeline track and an EntitySO. boundObj is serialized but hidden
 * in the Inspector, and trackName defaults to "Unknown Track".
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace fenlarix.rip {
    [Serializable]
    public sealed class TrackMapping {
        public TrackAsset track;
        [HideInInspector]
        public UnityEngine.Object boundObj;
        public EntitySO entity;
        public string trackName = "Unknown Track";
    }
}

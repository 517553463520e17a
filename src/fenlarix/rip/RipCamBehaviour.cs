/*
 * An empty serializable behaviour that RipCamClip uses as its per-clip template.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;

namespace fenlarix.rip {
    [Serializable]
    public sealed class RipCamBehaviour : PlayableBehaviour
    {
    }
}

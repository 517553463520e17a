using System;
using UnityEngine;

[Serializable]
public sealed class NonAffectedJoints
{
    public Transform joint; // The specific joint that the effect will work on
    /// <summary>
    /// Weight in the range 0 to 1.
    /// </summary>
    public float effect; // The effect. 1 gives full weight to the joint effect, while 0 gives no effect
}

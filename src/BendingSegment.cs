using System;
using UnityEngine;

[Serializable]
public sealed class BendingSegment
{
    public Transform firstTransform;
    public Transform lastTransform;
    public float bendingMultiplier = 0.6f; // Determines the total bending
    public float maxAngleDifference = 30f; // Determines how much the chain will bend at a certain turn
    public float maxBendingAngle = 80f; // A clamp for the turn that comes from the above result
    public float responsiveness = 5f; // Determines the speed the chains responds to turning
    /// <summary>
    /// Angles at or below this threshold produce no bending.
    /// </summary>
    public float thresholdAngleDifference = 0.0f; // A threshold on the rotation angle that is accepted before bending will happen

    internal float angleH;

    internal float angleV;

    internal Vector3 dirUp;

    internal Vector3 referenceLookDir;

    internal Vector3 referenceUpDir;

    internal int chainLength;

    /// <summary>
    /// One rotation per joint in the chain, restored on reset.
    /// </summary>
    internal Quaternion[] origRotations; // Will be used for resetting the rotations
}

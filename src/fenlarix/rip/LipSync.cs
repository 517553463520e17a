/*
 * Requires FaceDriver, MouthRiggerBlends, AkGameObj and ConversationFace on the same object and
 * declares a FaceDriver field.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.Playables;
using Pool = System.Collections.Generic.Dictionary<System.String, System.Collections.Generic.List<UnityEngine.Pose>>;

namespace fenlarix.rip {
[RequireComponent(typeof(FaceDriver), typeof(MouthRiggerBlends), typeof(AkGameObj))]
[RequireComponent(typeof(ConversationFace))]
public sealed class LipSync : MonoBehaviour {
	FaceDriver faceDriver;
}
}

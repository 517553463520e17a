using UnityEngine;
using System;
using System.Collections.Generic;
using AK;
using UnityEngine.Playables;
using Pool = System.Collections.Generic.Dictionary<String, System.Collections.Generic.List<Pose>>;

namespace fenlarix.rip {
/// <summary>
/// Adding LipSync also adds FaceDriver, MouthRiggerBlends, AkGameObj and ConversationFace.
/// </summary>
[RequireComponent(typeof(FaceDriver), typeof(MouthRiggerBlends), typeof(AkGameObj))]
[RequireComponent(typeof(ConversationFace))]
public sealed class LipSync : MonoBehaviour {
	FaceDriver faceDriver;
}
}

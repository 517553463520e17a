/*
 * Drives humanoid look-at IK. Each IK pass eases a look point and weight toward lookAtTarget, or,
 * with no target, toward a point one unit ahead of the head while fading the weight to zero. That
 * weight is then split across body, head and eyes. Both hands are also given a 0.3-weight IK goal
 * at their current bone positions. Head and eye transforms are found in Awake, by humanoid bone or
 * by fallback name.
 */
using UnityEngine;
using System;

namespace fenlarix.rip
{
	[RequireComponent(typeof(Animator))]
	public sealed class ConversationFace : MonoBehaviour
	{
		struct Cache
		{
			public Animator animator;
		}
		Cache cached;

		Transform head;

		enum FacialFeatures { LeftEye = 0, RightEye };
		/// <summary>
		/// Sized from the enum's name count, so it has one slot per eye.
		/// </summary>
		Transform[] facialFeatures = new Transform[Enum.GetNames(typeof(FacialFeatures)).Length];

		[Tooltip("What kind of thing to look at is this object.")]
		[SerializeField]
		LookAtTargetType lookAtType = LookAtTargetType.Human;
		[Tooltip("What kind of things will this object want to look at.")]
		[SerializeField]
		LookAtTargetType lookAtTargetDefaults = LookAtTargetType.Human;

		[SerializeField]
		Transform lookAtTarget;
		float lookAtTargetWeight;
		float lookAtCurrentWeight;
		Vector3 lookAtCurrent = Vector3.zero;

		SkinnedMeshRenderer face;
		[SerializeField]
		float lookAtBodyWeight = 0.05f;                                 // deal of the body will rotate to face the look direction
		[SerializeField]
		float lookAtHeadWeight = 0.2f;                                  // a little of the head is enough to convey the idea of looking without them having to break their necks.
		[SerializeField]
		float lookAtEyeWeight = 0.25f;                                  // A LOT of the motion should be shared with the eyes.

		const float IN_FOCUS_MARGIN = 0.2f;

		const float LOOKAT_LERP_SPEED = 3.2f;
		const float LOOKAT_WEIGHT_LERP_SPEED = 3f;

		const float STOP_LOOKAT_LERP_SPEED = 1.0f;
		const float STOP_LOOKAT_WEIGHT_LERP_SPEED = 1.0f;

		[SerializeField]
		string HeadFallbackName = "Head_Mesh";
		[SerializeField]
		string LeftEyeFallbackName = "Human_LeftEye";
		[SerializeField]
		string RightEyeFallbackName = "Human_RightEye";

		public Animator animator
		{
			get
			{
				if (!cached.animator) { cached.animator = GetComponent<Animator>(); }
				return cached.animator;
			}
		}

		public GameObject Head
		{
			get { return face.gameObject; }
		}

		public Transform lookAt
		{
			get { return lookAtTarget; }
			set { lookAtTarget = value; }
		}

		public LookAtTargetType LookAtType { get { return lookAtType; } }
		public LookAtTargetType LookAtTargetDefaults { get { return lookAtTargetDefaults; } }

		/// <summary>
		/// Bit-flag test: true when validTargets shares any flag with this object's type.
		/// </summary>
		public bool IsValidLookAtTarget(LookAtTargetType validTargets)
		{
			return ((validTargets & lookAtType) != 0);
		}

		void Awake()
		{
			FindFacialFeatures();

			if (head) face = head.GetComponent<SkinnedMeshRenderer>();
		}

		void OnAnimatorIK()
		{
			if (null == animator) { return; }

			// Look At ///////////////
			if (lookAtTarget != null)
			{
				lookAtTargetWeight = 1f;
				// Lerping by speed × deltaTime closes a fixed fraction of the gap each frame. At
				// 60 fps that is about 5%, so the point approaches the target gradually and never
				// lands exactly on it.
				lookAtCurrent = Vector3.Lerp(lookAtCurrent, lookAtTarget.position, LOOKAT_LERP_SPEED * Time.deltaTime);
				lookAtCurrentWeight = Mathf.Lerp(lookAtCurrentWeight, lookAtTargetWeight, LOOKAT_WEIGHT_LERP_SPEED * Time.deltaTime);
			}
			else
			{
				lookAtTargetWeight = 0;
				// Uses this transform when no transform matches HeadFallbackName.
				Transform lookFrom = head ? head : transform;
				lookAtCurrent = Vector3.Lerp(lookAtCurrent, lookFrom.position + lookFrom.forward, STOP_LOOKAT_LERP_SPEED * Time.deltaTime);
				lookAtCurrentWeight = Mathf.Lerp(lookAtCurrentWeight, lookAtTargetWeight, STOP_LOOKAT_WEIGHT_LERP_SPEED * Time.deltaTime);
			}

			animator.SetLookAtPosition(lookAtCurrent);
			// Every part weight is scaled by the current blend. At a blend of 0.5: body 0.025,
			// head 0.1, eyes 0.125.
			animator.SetLookAtWeight(1.0f*lookAtCurrentWeight, lookAtBodyWeight*lookAtCurrentWeight, lookAtHeadWeight*lookAtCurrentWeight, lookAtEyeWeight*lookAtCurrentWeight);
			// Look At ///////////////

			// partial ik!
			Transform rightHand = animator.GetBoneTransform(HumanBodyBones.RightHand);
			animator.SetIKPositionWeight(AvatarIKGoal.RightHand, 0.3f);
			// The goal is set at the bone's animated position, so the hands are held near their
			// current pose at 30% weight.
			animator.SetIKPosition(AvatarIKGoal.RightHand, rightHand.position);

			Transform leftHand = animator.GetBoneTransform(HumanBodyBones.LeftHand);
			animator.SetIKPositionWeight(AvatarIKGoal.LeftHand, 0.3f);
			animator.SetIKPosition(AvatarIKGoal.LeftHand, leftHand.position);
		}

		/// <summary>
		/// Squared distances compare the same way as real distances without a square root. On a tie
		/// the right eye is returned. Both eye slots must have been found.
		/// </summary>
		public Transform ClosesetEyeToPoint(Vector3 point)
		{
			float leftDist = (facialFeatures[(int)FacialFeatures.LeftEye].position - point).sqrMagnitude;
			float rightDist = (facialFeatures[(int)FacialFeatures.RightEye].position - point).sqrMagnitude;
			return leftDist < rightDist ? facialFeatures[(int)FacialFeatures.LeftEye] : facialFeatures[(int)FacialFeatures.RightEye];
		}

		void FindFacialFeatures()
		{
			if (!string.IsNullOrEmpty(HeadFallbackName)) head = animator.transform.FindRecursive(HeadFallbackName);

			facialFeatures[(int)FacialFeatures.LeftEye] = AnimUtils.FindBone(animator, HumanBodyBones.LeftEye, LeftEyeFallbackName);
			facialFeatures[(int)FacialFeatures.RightEye] = AnimUtils.FindBone(animator, HumanBodyBones.RightEye, RightEyeFallbackName);
		}

		/// <summary>
		/// The dot product of forward with the unit direction is the cosine of the angle between
		/// them. The default margin of 0.2 accepts focus points within about 78° of forward. A
		/// focus at the same position gives 0 and returns false.
		/// </summary>
		public static bool IsFocusInView(Transform obj, Transform focus, float margin = IN_FOCUS_MARGIN)
		{
			float d = Vector3.Dot(obj.forward, (focus.position - obj.position).normalized);
			return (d > margin);
		}
	}
}

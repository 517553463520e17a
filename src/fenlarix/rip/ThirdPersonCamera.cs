/*
 * Smoothly trails a camera behind and above a target transform each LateUpdate. When no target is
 * assigned, when followLeader is set, or when the followed object is missing or inactive, it looks
 * up the actor list's leader instead.
 */
namespace fenlarix.rip
{
	using UnityEngine;

	public sealed class ThirdPersonCamera : MonoBehaviour
	{
		[SerializeField] private GameObject target;
		[SerializeField] private float distanceAway = -5f;
		[SerializeField] private float distanceUp = 2f;
		[SerializeField] private float smooth = 1f;
		[SerializeField] private bool followLeader = true;

		private Vector3 targetPosition;
		private Vector3 followPosition;

		private Transform follow;

		private void Start()
		{
			if(target)
			{
				follow = target.transform;
			}
			else
			{
				FindTarget(ref follow);
			}
		}

		/// <summary>
		/// Leaves follow unchanged when there is no leader, so a previously found target is kept.
		/// </summary>
		private static void FindTarget(ref Transform follow)
		{
			var actor = ActorList.Instance.Leader;

			if(actor)
			{
				follow = actor.transform;
			}
		}

		private void LateUpdate()
		{
			if(followLeader)
			{
				FindTarget(ref follow);
			}

			// For a missing or inactive target, this frame only looks up a new target; the camera
			// holds still until a later frame.
			if(!follow || !follow.gameObject.activeInHierarchy)
			{
				FindTarget(ref follow);

				return;
			}

			// distanceAway defaults to -5, so adding forward scaled by it places the camera 5 units behind
			// the target, then 2 up.
			targetPosition = follow.position + Vector3.up * distanceUp + follow.forward * distanceAway;

			transform.position = Vector3.Lerp(transform.position, targetPosition, Time.deltaTime * smooth);

			// The look point lerps at twice the position rate, so the aim catches up faster than
			// the camera body.
			followPosition = Vector3.Lerp(followPosition, follow.position, Time.deltaTime * smooth * 2f);

			transform.LookAt(followPosition);
		}
	}
}

/*
 * Each LateUpdate copies the EntitySO Instance's world position and rotation onto this transform,
 * when both exist.
 */
using UnityEngine;

namespace fenlarix.rip {
	public sealed class FollowEntity : MonoBehaviour
	{
		[SerializeField]
		EntitySO entity;

		void LateUpdate()
		{
			if(entity&&entity.Instance){
				transform.SetPositionAndRotation(entity.Instance.transform.position, entity.Instance.transform.rotation);
			}
		}
	}
}

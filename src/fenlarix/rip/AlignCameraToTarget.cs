using UnityEngine;

namespace fenlarix.rip
{
	/// <summary>
	/// Places a camera at a location and points it at a target.
	/// </summary>
	public sealed class AlignCameraToTarget : MonoBehaviour 
	{

		/// <summary>
		/// This camera inside the scene.
		/// </summary>
		public GameObject cameraToAlign;

		/// <summary>
		/// Where the camera is to be placed
		/// </summary>
		public GameObject cameraLocation;

		/// <summary>
		/// The position that the camera is to be looking at
		/// </summary>
		public GameObject cameraTarget;
		/// <summary>
		/// Runs once; if any of the three references is missing the camera is left where it is.
		/// </summary>
		private void Start ()
		{

			if (cameraToAlign != null && cameraLocation != null && cameraTarget != null)
			{
				// Align camera position with contraint position object
				cameraToAlign.transform.position = cameraLocation.transform.position; 
				// Align camera rotuation angle to look at target
				cameraToAlign.transform.LookAt(cameraTarget.transform);
			}
		}
	}
}

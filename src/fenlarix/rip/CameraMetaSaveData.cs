/*
 * Captures a camera's transform, aspect and half field-of-view angles in a serializable form. It
 * also captures FollowCamera tracking and pan settings when that component is present.
 */
using System;
using UnityEngine;

namespace fenlarix.rip
{
	[Serializable]
	public sealed class CameraMetaSaveData 
	{
		public Vector3 rotation;
		public Vector3 position;
		public float aspect;
		public float fovv;
		public float fovh;
		public EPanCameraTracking PanCameraTracking;

		//DollyCameraOptions
		public Vector3 DollyCameraImmobileZoneInOneDirection;
		public Vector3 DollyCameraImmobileZoneInOtherDirection;
		public Vector3 DollyCameraLimitInOneDirection;
		public Vector3 DollyCameraLimitInOtherDirection;

		//FreeMouseCameraOptions
		public float CameraPanSpeed;
		public float CameraPanLimit;
		public float CameraEdgeScrollPoint;

		public CameraMetaSaveData(Camera camera)
		{

			this.position = camera.transform.position;
			this.rotation = camera.transform.rotation.eulerAngles;
			this.aspect = camera.aspect;
			// Stores half of the vertical field of view, matching CameraMeta. For example, with
			// fieldOfView 60 and aspect 16/9, fovv is 30 and FovH gives about 45.7 degrees.
			this.fovv = camera.fieldOfView * 0.5f;
			this.fovh = CameraMeta.FovH (this.aspect, this.fovv);

			var fc = camera.gameObject.GetComponent<FollowCamera>();
			// Without a FollowCamera, the tracking and pan fields keep their defaults: zero
			// vectors, zero floats and the enum's zero value.
			if (fc)
			{
				//DollyCameraOptions
				PanCameraTracking = fc.PanCameraTracking;
				DollyCameraImmobileZoneInOneDirection = fc.DollyCameraImmobileZoneInOneDirection;
				DollyCameraImmobileZoneInOtherDirection = fc.DollyCameraImmobileZoneInOtherDirection;
				DollyCameraLimitInOneDirection = fc.DollyCameraLimitInOneDirection;
				DollyCameraLimitInOtherDirection = fc.DollyCameraLimitInOtherDirection;
				

				//FreeMouseCameraOptions
				CameraPanSpeed = fc.CameraPanSpeed;
				CameraPanLimit = fc.CameraPanLimit;
				CameraEdgeScrollPoint = fc.CameraEdgeScrollPoint;
				
			}

			
		}
	}
}

/*
 * Gathers every Camera under this GameObject, including those on inactive children, and hands the
 * list to the CameraDirector when the StageCoordinator runs its initialise step. During play the
 * component registers with the coordinator in Awake and unregisters in OnDestroy, unless the
 * application is quitting. Disabling the component removes the same list from the director.
 */
using System.Collections.Generic;
using UnityEngine;

namespace fenlarix.rip
{
	/// <summary>
	/// Represents a collection of camera resources that can be set and set a priority on by the camera director.
	/// </summary>
	[DisallowMultipleComponent]
	public sealed class CameraCollection : MonoBehaviour, ISceneSetup, ICollectionHandler<CameraCollectionSO, CameraData>
	{
		#region fields

		private CameraCollectionSO cameraCollectionSO;
		//internal storage of cameras in this collection
		private List<Camera> cameras = new List<Camera>();

		/// <summary>
		/// Reference to the camera collection scriptable object.
		/// </summary>
		/// <inheritdoc />
		public CameraCollectionSO Collection
		{
			get { return cameraCollectionSO; }
			set { cameraCollectionSO = value; }
		}

		#endregion

		bool applicationQuitting;

		#region implementation of ISceneSetup

		SceneSetupPriority ISceneSetup.Priority
		{
			get { return SceneSetupPriority.Default; }
		}

		void ISceneSetup.Register()
		{
			Singleton<StageCoordinator>.Instance.RegisterSceneSetupInterface (this);
		}

		void ISceneSetup.Unregister()
		{
			if (Singleton<StageCoordinator>.Instance)
			{
				Singleton<StageCoordinator>.Instance.UnregisterSceneSetupInterface(this);
			}
		}

		void ISceneSetup.OnSceneBeacon()
		{
		}

		void ISceneSetup.OnAwake()
		{
		}

		void ISceneSetup.OnInitialise()
		{
			AddCamerasToCameraDirector();
		}

		void ISceneSetup.OnStart()
		{
		}

		void ISceneSetup.OnSceneSetupComplete()
		{
		}

		#endregion

		private void Awake()
		{
			if (Application.isPlaying)
			{
				((ISceneSetup)this).Register();
			}
		}

	    private void OnDestroy()
	    {
			if (!applicationQuitting && Application.isPlaying)
			{
				((ISceneSetup)this).Unregister();
			}
		}

	    private void OnApplicationQuit()
	    {
			applicationQuitting = true;
		}

		/// <summary>
		/// The list is replaced rather than appended to, so repeated initialisation never holds a
		/// camera twice. The true argument includes cameras on inactive children. When
		/// CameraDirector.director is missing, the cameras are still gathered but are not handed
		/// over.
		/// </summary>
		private void AddCamerasToCameraDirector()
		{
			if(!isActiveAndEnabled)
			{
				return;
			}

			cameras = new List<Camera>(GetComponentsInChildren<Camera>(true));
			var director = CameraDirector.director;
			if (director)
			{
				director.AddCameraCollection(cameras);
			}
		}

	    private void AddCameras()
	    {
	        if(null == Collection)
	        {   
	            return;
	        }

	        cameras.Clear();
	        cameras.Capacity = Collection.Items.Count;
	        foreach (CameraData cd in Collection.Items)
	        {
		        cd.Instantiate(transform);
				cameras.Add(cd.Camera);
	        }
	    }

	    /// <summary>
	    /// This passes the list built by AddCamerasToCameraDirector. If it runs before
	    /// initialisation, the list is still the empty one created with the field.
	    /// </summary>
	    private void RemoveCamerasFromCameraDirector()
	    {
	        var director = CameraDirector.director;
	        if (director)
	        {   
	            director.RemoveCameraCollection(cameras);
	        }
	    }

	    private void OnDisable()
		{
			// Unlike registration, this removal is not guarded by Application.isPlaying.
			RemoveCamerasFromCameraDirector();
		}
	}
}

/*
 * Shows its direct child objects only while the stage coordinator's time of day matches the
 * assigned asset. The check runs once, when scene setup calls OnInitialise. The component
 * registers with the coordinator in Awake during play and unregisters in OnDestroy unless the
 * application is quitting.
 */
namespace fenlarix.rip
{
	using UnityEngine;

	public sealed class TimeOfDaySpecific : MonoBehaviour, ISceneSetup
	{
		[SerializeField] private TimeOfDaySO timeOfDay;
		private bool sceneSetupDone;
		private bool applicationQuitting;

		#region Lifetime Functions

		private void Awake()
		{
			if(!sceneSetupDone && Application.isPlaying)
			{
				((ISceneSetup)this).Register();
			}
		}

		private void OnDestroy()
		{
			if(!applicationQuitting && Application.isPlaying)
			{
				((ISceneSetup)this).Unregister();
			}
		}

		private void OnApplicationQuit()
		{
			applicationQuitting = true;
		}

		#endregion

		private void CheckTimeOfDay()
		{
			// With no coordinator, every child is deactivated. With timeOfDay unassigned, children
			// show only when the coordinator's value is also null.
			var isActive = null != StageCoordinator.Instance && (StageCoordinator.Instance.TimeOfDay == timeOfDay);

			for(var i = 0; i < transform.childCount; i++)
			{
				// Only direct children are toggled; deeper descendants follow through the
				// hierarchy.
				transform.GetChild(i).gameObject.SetActive(isActive);
			}
		}

		#region ISceneSetup

		SceneSetupPriority ISceneSetup.Priority => SceneSetupPriority.TimeOfDay;

		void ISceneSetup.Register()
		{
			StageCoordinator.Instance?.RegisterSceneSetupInterface(this);
		}

		void ISceneSetup.Unregister()
		{
			StageCoordinator.Instance?.UnregisterSceneSetupInterface(this);
		}

		void ISceneSetup.OnSceneBeacon() { }
		void ISceneSetup.OnAwake() { }

		void ISceneSetup.OnInitialise()
		{
			CheckTimeOfDay();
		}

		void ISceneSetup.OnStart() { }

		void ISceneSetup.OnSceneSetupComplete()
		{
			sceneSetupDone = true;
		}

		#endregion
	}
}

/*
 * Pushes background and shadow textures onto a follow camera and its CameraSettings, either when
 * triggered or once during scene setup. The follow camera comes from cameraSettingsSO, falling
 * back to CameraDirector's followCam. The settings come from the SO or from the follow camera's
 * own component. The component registers with StageCoordinator in Awake and unregisters after
 * OnSceneSetupComplete or on destroy.
 */
using UnityEngine;

namespace fenlarix.rip {
	using Object = UnityEngine.Object;

	public sealed class ApplyBackdropTriggerable : MonoBehaviour, ITriggerable, ISceneSetup {

		[SerializeField]
		private CameraSettingsSO cameraSettingsSO;

		[SerializeField]
		private Texture backgroundImage;

		[SerializeField]
		private Texture backgroundShadowImage;

		[SerializeField]
		private bool triggerUpdateAtLevelLoad;

		bool ITriggerable.OnTrigger() {
			return UpdateBackdrop();
		}

		private bool UpdateBackdrop() {
			FollowCamera followCamera = cameraSettingsSO?.Instance?.FollowCamera;
			if (!followCamera) {
				followCamera = CameraDirector.director.followCam;
			}

			CameraSettings cameraSettings = cameraSettingsSO?.Instance?.Instance;
			if (!cameraSettings && followCamera) {
				cameraSettings = followCamera.GetComponent<CameraSettings>();
			}

			// A texture left unset is skipped, so the existing background stays in place; the
			// result is true even if no camera was found.
			if (backgroundImage) {
				if (followCamera) {
					followCamera.BackgroundImage = backgroundImage;
				}
				if (cameraSettings) {
					cameraSettings.BackgroundImage = backgroundImage;
				}
			}

			if (backgroundShadowImage) {
				if (followCamera) {
					followCamera.BackgroundShadowImage = backgroundShadowImage;
				}
				if (cameraSettings) {
					cameraSettings.BackgroundShadowImage = backgroundShadowImage;
				}
			}
			return true;
		}

		#region -- ISceneSetup Management --

		/// <summary>
		/// Set once OnSceneSetupComplete runs, after which every setup callback returns early and
		/// the component is no longer registered.
		/// </summary>
		private bool sceneSetupDone;
		private bool applicationQuitting;

		SceneSetupPriority ISceneSetup.Priority {
			get { return SceneSetupPriority.CharacterRoster; }
		}

		void ISceneSetup.Register() {
			Singleton<StageCoordinator>.Instance.RegisterSceneSetupInterface(this);
		}
		void ISceneSetup.Unregister() {
			if (Singleton<StageCoordinator>.Instance) {
				Singleton<StageCoordinator>.Instance.UnregisterSceneSetupInterface(this);
			}
		}

		void ISceneSetup.OnSceneBeacon() {
		}

		void ISceneSetup.OnAwake() {
			if (sceneSetupDone) {
				return;
			}
		}

		/// <summary>
		/// Runs the backdrop update at level load only when triggerUpdateAtLevelLoad is set; the
		/// log line follows its true result.
		/// </summary>
		void ISceneSetup.OnInitialise() {
			if (sceneSetupDone) {
				return;
			}

			// Perform any initial work now.
			if (triggerUpdateAtLevelLoad) {
				if (UpdateBackdrop()) {
					Debug.Log("HUD configured during a level load.");
				}
			}
		}

		void ISceneSetup.OnStart() {
			if (sceneSetupDone) {
				return;
			}
		}

		void ISceneSetup.OnSceneSetupComplete() {
			if (sceneSetupDone) {
				return;
			}
			sceneSetupDone = true;
			((ISceneSetup)this).Unregister();
		}

		private void Awake() {
			if (!sceneSetupDone && Application.isPlaying) {
				((ISceneSetup)this).Register();
			}
		}

		/// <summary>
		/// Skipped once OnApplicationQuit has set applicationQuitting, and outside play mode,
		/// mirroring the guard on registration in Awake.
		/// </summary>
		private void OnDestroy() {
			if (!applicationQuitting && Application.isPlaying) {
				((ISceneSetup)this).Unregister();
			}
		}

		private void OnApplicationQuit() {
			applicationQuitting = true;
		}

		#endregion -- ISceneSetup Management --

	}
}

/*
 * Enables or disables the ConversationFace under an entity's instance, either when triggered or
 * once at level load during scene setup. UpdateScripts fails only when the entity or its instance
 * is missing; a missing face still counts as success. Registration with StageCoordinator follows
 * the same Awake, setup-complete and OnDestroy pattern as the other scene setup components, with
 * OnInitialise doing the level-load work.
 */
using UnityEngine;

namespace fenlarix.rip {
	public sealed class DisableScripts : MonoBehaviour, ITriggerable, ISceneSetup {

		[SerializeField]
		private bool triggerUpdateAtLevelLoad;

		[SerializeField]
		private EntitySO entity;

		[SerializeField]
		private bool disableConversationFace = true;

		bool ITriggerable.OnTrigger() {
			return UpdateScripts();
		}

		private bool UpdateScripts() {
			if(!entity || !entity.Instance) {
				return false;
			}

			GameObject instance = entity.Instance.gameObject;

			// Includes inactive children, so a face on a disabled object is still found. The flag
			// is inverted: disableConversationFace set to true makes enabled false.
			ConversationFace face = instance.GetComponentInChildren<ConversationFace>(true);
			if(null != face) {
				face.enabled = !disableConversationFace;
			}

			return true;
		}

		#region -- ISceneSetup Management --

		/// <summary>
		/// Once true, all setup callbacks return early.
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

		void ISceneSetup.OnInitialise() {
			if (sceneSetupDone) {
				return;
			}

			// Perform any initial work now.
			if (triggerUpdateAtLevelLoad) {
				if (UpdateScripts()) {
					Debug.Log("Scripts enabled/disabled during a level load.");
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

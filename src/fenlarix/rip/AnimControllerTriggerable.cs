/*
 * Drives an actor's Animator from a trigger: it finds the actor or optionally instantiates it,
 * moves it to a marker, swaps in a controller, and fires the next trigger name from a looping
 * sequence. Start seeds triggerIndex from startTriggerIndex, and each trigger that finds an
 * Animator advances it, so repeated triggers step through triggerSequence. The teleport, the
 * controller swap and the camera switch happen only when an Animator was found.
 */
using UnityEngine;

namespace fenlarix.rip {
	using Random = System.Random;

	public sealed class AnimControllerTriggerable : MonoBehaviour, ITriggerable {
		[SerializeField]
		private EntitySO actor;

		[SerializeField]
		private bool instantiateActorIfRequired;

		[SerializeField]
		private MarkerSO marker;

		[SerializeField]
		private CameraSettingsSO camera;

		[SerializeField]
		private RuntimeAnimatorController controller;

		[SerializeField]
		private bool resetControllerOnStart;

		[SerializeField]
		private AnimTriggerInfo[] triggerSequence;

		[SerializeField]
		private int startTriggerIndex = -1;

		private int triggerIndex = -1;

		private void Start() {
			triggerIndex = startTriggerIndex;
		}

		private  void Update() {
		}

		private bool FireAnimTrigger() {
			bool triggerFired = false;

			GameObject instance = actor?.Root;
			if(instance == null && instantiateActorIfRequired) {
				instance = actor?.Instantiate();
			}
			Animator animator = instance?.GetComponentInChildren<Animator>();
			if (animator) {
				Teleport();

				if (animator.runtimeAnimatorController != controller) {
					animator.runtimeAnimatorController = controller;
				}

				if(resetControllerOnStart) {
					animator.Rebind();
				}

				if(null != triggerSequence) {
					// Wraps the index back to the start once it runs past the end; for a 3-entry
					// sequence, index 3 becomes 0. A negative index fires nothing but still
					// advances, so a startTriggerIndex of -1 makes the first trigger fire no
					// animation and the second fire entry 0.
					if(triggerSequence.Length > 0 && triggerIndex >= triggerSequence.Length) {
						triggerIndex = 0;
					}

					if(triggerIndex >= 0) {
						if(triggerIndex < (triggerSequence?.Length)) {
							animator.SetTrigger(triggerSequence[triggerIndex].triggerName);
						}
					}
				}
				triggerIndex++;

				triggerFired = true;
			}

			Camera cam = camera?.Instance?.Camera;
			CameraDirector cd = CameraDirector.director;
			if(triggerFired && null != cam && null != cd) {
				cd.AddCamera(cam, false);
				cd.SetActiveCamera(cam);
			}

			return triggerFired;
		}

		/// <summary>
		/// Moves the actor's root transform to the marker. It then teleports the matching Character
		/// through its locomotion, or through the static fallback when it has none, so that its
		/// movement state matches the new pose.
		/// </summary>
		private void Teleport() {
			if(marker == null) {
				return;
			}

			Transform foundTransform = actor?.Root?.transform;
			if(foundTransform) {
				foundTransform.position = marker.position;
				foundTransform.rotation = marker.rotation;
			}

			// Update the Character state
			ActorList list = Singleton<ActorList>.Instance;
			Character character = list.GetCharacterOfType(actor);
			if(character) {
				Vector3 charPos = marker.position;
				Quaternion charRot = marker.rotation;

				character.CharacterMovement?.InteractionTargetReached();

				LocomotionSimpleAgent locomotion = character.Locomotion;
				if(locomotion) {
					locomotion.Teleport(charPos, charRot);
				} else {
					LocomotionSimpleAgent.Teleport(charPos, charRot, character.transform);
				}
			}
		}

		bool ITriggerable.OnTrigger() {
			return FireAnimTrigger();
		}
	}
}

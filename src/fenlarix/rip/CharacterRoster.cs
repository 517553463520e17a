/*
 * Applies a list of per-character traits to the party held by ActorList: config, animator
 * controller, controllability, leadership and a teleport position. The update runs when triggered,
 * and optionally during scene setup, either in OnAwake before spawning or in OnInitialise. The
 * component registers with StageCoordinator in Awake and unregisters itself when scene setup
 * completes.
 */
using System.Collections.Generic;
using UnityEngine;

using Object = UnityEngine.Object;
using System;

namespace fenlarix.rip {
	public sealed class CharacterRoster : MonoBehaviour, ITriggerable, ISceneSetup {
		/// <summary>
		/// Settings for one party member: entity selects the actor, and customConfig, when set,
		/// takes precedence over actorConfig.
		/// </summary>
		[Serializable]
		public struct CharacterTraitData {
			public EntitySO entity;
			public CharacterConfigSettingsSO customConfig;
			[ShowIf("customConfig", null)]
			public ActorConfig actorConfig;
			public RuntimeAnimatorController controller;

			public MarkerSO teleportMarker;
			public bool controllable;
			public bool isLeader;
		}

		[Serializable]
		public class TestStruct {
			public bool one;
			public CharacterConfigSettingsSO customConfig;
			public bool two;
		}

		[SerializeField]
		private List<CharacterTraitData> characterTraits;

		[SerializeField]
		private bool triggerUpdateAtLevelLoadPreSpawn;

		[SerializeField]
		private bool triggerUpdateAtLevelLoad;

		private int timesFired;

		public List<CharacterTraitData> CharacterTraits {
			get {
				return characterTraits;
			}
		}

		bool ITriggerable.OnTrigger() {
			return UpdateTraits();
		}

		#region -- ISceneSetup Management --

		private bool sceneSetupDone;
		private bool applicationQuitting;

		/// <summary>
		/// Priority depends on triggerUpdateAtLevelLoadPreSpawn: CharacterSetup when it is set,
		/// CharacterRoster otherwise.
		/// </summary>
		SceneSetupPriority ISceneSetup.Priority {
			get { return triggerUpdateAtLevelLoadPreSpawn? SceneSetupPriority.CharacterSetup : SceneSetupPriority.CharacterRoster; }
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

			// Perform any initial work now.
			if (triggerUpdateAtLevelLoadPreSpawn) {
				UpdateTraits();
			}
		}

		/// <summary>
		/// If both level-load flags are set, UpdateTraits runs twice, once in OnAwake and again
		/// here.
		/// </summary>
		void ISceneSetup.OnInitialise() {
			if (sceneSetupDone) {
				return;
			}

			// Perform any initial work now.
			if (triggerUpdateAtLevelLoad) {
				UpdateTraits();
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

		/// <summary>
		/// Cleans dead actors from ActorList, then applies each trait entry in order, each step
		/// running only while the earlier steps succeeded for that entry. Entries without an entity
		/// skip every step. After the loop EstablishLeader is called to settle the leader, and
		/// timesFired counts completed runs.
		/// </summary>
		private bool UpdateTraits() {
			ActorList aList = Singleton<ActorList>.Instance;

			// Clean corpses from party
			aList.CleanActorLists();

			// Bank the current leader by EntitySO
			Character currentLeader = aList.Leader;

			// Replace current characters with new party
			foreach (CharacterTraitData traitData in characterTraits) {
				// valid carries a failure through the later steps of this entry only; it starts
				// over as true for the next entry.
				bool valid = true; 

				if(valid && traitData.entity) {
					if (traitData.customConfig != null) {
						valid = aList.UpdateActorCharacterConfig(traitData.entity, traitData.customConfig, CharacterConfig.Action.Set);
					} else { 
						valid = aList.UpdateActorCharacterConfig(traitData.entity, traitData.actorConfig, CharacterConfig.Action.Set);
					}
				}

				if(valid && traitData.entity && traitData.controller) {
					valid = SetAnimator.SetRuntimeController(new AnimatorData {Entity = traitData.entity, Controller = traitData.controller }, this.gameObject);
				}

				if(valid && traitData.entity) {
					valid = aList.SetCharacterControllableStatus(traitData.entity, traitData.controllable);
				}

				// Whenever a custom config asset is set, leadership is checked against
				// ActorConfig.Custom, since actorConfig is ignored in that case.
				if(valid && traitData.isLeader && ActorList.IsValidLeaderConfig(traitData.customConfig != null ? ActorConfig.Custom : traitData.actorConfig) && traitData.entity) {
					valid = aList.SetLeader(traitData.entity);
				}

				// Teleport the character to the right spot
				if (valid && traitData.entity && traitData.teleportMarker) {
					Character character = aList.GetCharacterOfType(traitData.entity);
					if (character) {
						Vector3 charPos = traitData.teleportMarker.position;
						Quaternion charRot = traitData.teleportMarker.rotation;

						character.CharacterMovement?.InteractionTargetReached();
						LocomotionSimpleAgent locomotion = character.Locomotion;
						if(locomotion) {
							locomotion.Teleport(charPos, charRot);
						} else {
							LocomotionSimpleAgent.Teleport(charPos, charRot, character.transform);
						}
					}
				}

				// A failed entry ends the whole update only when it used a custom config asset and
				// actorConfig is not Custom; the loop then stops, EstablishLeader is skipped and
				// timesFired is not incremented. Other failed entries are passed over.
				if(!valid && ActorConfig.Custom != traitData.actorConfig && null != traitData.customConfig) {
					return false;
				}
			}
			
			// Restore leader if applicable
			aList.EstablishLeader();

			timesFired += 1;
			return true;
		}
    }
}

/*
 * Turns a trigger collider into enter and exit callbacks for entities, filtered by an optional
 * list of EntitySO and optionally by whether the entity is the lead character. In play mode the
 * component registers with StageCoordinator as an ISceneSetup. Its setup calls cache the transform
 * and force the collider into trigger mode, then subscribe to ActorList updates and optionally
 * snap the trigger onto a target's floor height. Physics enter and exit keep
 * _entitiesInTriggerSpace current. CheckForPlayerInTriggerSpace re-fires callbacks from that list
 * when the actor list changes or an interaction becomes active, so listeners also hear about
 * entities that were already inside.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;


namespace fenlarix.rip
{
	[ExecuteInEditMode]
	public sealed class InteractionProximityTrigger : MonoBehaviour, ISceneSetup
	{
		[SerializeField] private List<EntitySO>	targetFilter;
		[SerializeField]	private bool			_snapToFloor = true;
		
		[SerializeField] private MarkerSO			_targetMarker;
		[SerializeField] private Transform			_targetTransform;
		           private Collider					_collider;

		[SerializeField] private EntitySO			_targetEntity;
		
		[SerializeField]
		[Tooltip ("If set, only the lead character will fire the trigger callbacks")]
		private bool								_leadCharacterOnly = true;

		[SerializeField]
		[Tooltip ("If set, you MUST provide at least one target filter item")]
		private bool								_useTargetFilters = true;


		/// <summary>
		/// Holds each filtered entity at most once (AddUnique). EntityActivatesCallback requires
		/// membership here, so the order of add, remove and callback checks in the trigger handlers
		/// matters.
		/// </summary>
		[Tooltip("List of entities that are in the trigger space AND in the targetFilter list")]
		private List<EntitySO>				_entitiesInTriggerSpace			= new List<EntitySO>();

		public List<EntitySO> TargetFilter => targetFilter;
		public bool UseTargetFilters => _useTargetFilters;
		public MarkerSO	 TargetMarker => _targetMarker;
		public EntitySO Entity => _targetEntity;
		
		private Transform _cachedTransform;
		

		/// <summary>
		/// Resolved lazily and cached. A serialized transform wins, then the target entity's root,
		/// then the marker's live instance; it stays null until one of them exists.
		/// </summary>
		public Transform TargetTransform
		{
			get
			{
				if (null == _targetTransform && _targetEntity != null && _targetEntity.Root != null) {
					_targetTransform = _targetEntity.Root.transform;
				}

				if (null == _targetTransform && null != _targetMarker && null != _targetMarker.Instance) {
					_targetTransform = _targetMarker.Instance.transform;	
				}
				
				return _targetTransform;
			}
		}

		SceneSetupPriority ISceneSetup.Priority => SceneSetupPriority.Default;

		void ISceneSetup.Register() {
			 Singleton<StageCoordinator>.Instance.RegisterSceneSetupInterface(this);
		}

		void ISceneSetup.Unregister() {
			// Skipped when the coordinator singleton is already gone, as during teardown.
			if(Singleton<StageCoordinator>.Instance)
				Singleton<StageCoordinator>.Instance.UnregisterSceneSetupInterface(this);
		}
		
		void ISceneSetup.OnSceneBeacon() {}
		
		void ISceneSetup.OnAwake() {
			_cachedTransform = transform;
			_collider		 = gameObject.GetComponent<Collider>();
		
			// Forced on so Unity delivers OnTriggerEnter and OnTriggerExit for this collider; a
			// missing Collider throws here.
			_collider.isTrigger = true;
		}
		
		void ISceneSetup.OnInitialise() {}
		
		void ISceneSetup.OnStart() {
			ActorList.OnListUpdated += OnCharacterListUpdated;
			
			// Copies the target's position, then replaces only the height with that of the nearest
			// NavMesh point within 10 units across all areas (mask -1). If no point is found, the
			// target's full position is kept.
			if (_snapToFloor && _cachedTransform && TargetTransform) {
				_cachedTransform.position = TargetTransform.position;

				if (NavMesh.SamplePosition(TargetTransform.position, out NavMeshHit hit, 10, -1)) {
					_cachedTransform.position = new Vector3(_cachedTransform.position.x, hit.position.y,_cachedTransform.position.z);
				}
			}
		}

		void ISceneSetup.OnSceneSetupComplete() {
			(this as ISceneSetup).Unregister();
		}

		private void Awake() {
			// [ExecuteInEditMode] also runs Awake in the editor, so registration is limited to
			// play mode.
			if (Application.isPlaying) {
				(this as ISceneSetup).Register();
			}
		}
		
		
		private void OnDestroy() {
			ActorList.OnListUpdated -= OnCharacterListUpdated;
			
			// Unregistering is skipped while the application quits, when the coordinator may
			// already have been destroyed.
			if (! applicationQuitting && Application.isPlaying) {
				(this as ISceneSetup).Unregister();
			}
		}

		private bool applicationQuitting;
		
		private void OnApplicationQuit() {
			applicationQuitting = true;
		}

		public void DisableCollider() {
			_collider.enabled = false;
		}

		public delegate void OnInteractionTriggerEnter(Collider other);

		public delegate void OnInteractionTriggerExit(Collider other);

		public event OnInteractionTriggerEnter OnInteractionTriggerEnterCallback;

		public event OnInteractionTriggerExit OnInteractionTriggerExitCallback;
		
		private void OnTriggerEnter(Collider other) {
			Entity entityComponent = other.GetComponent<Entity>();
			if (entityComponent == null)
				return;

			if (entityComponent.so == null)
				return;

			// Ignores any Entity that is not the live instance its EntitySO points at, such as
			// another object sharing the same asset.
			if (entityComponent.so.Instance != entityComponent)
				return;
			
			if (! EntityActivatesTrigger(entityComponent))
				return;
			
			// Added before the callback check, because EntityActivatesCallback returns false for
			// entities not in the list.
			_entitiesInTriggerSpace.AddUnique(entityComponent.so);

			if (EntityActivatesCallback(entityComponent.so)) {
				OnInteractionTriggerEnterCallback?.Invoke(other);
			}
		}

		private void OnTriggerExit(Collider other) {
			Entity entityComponent = other.GetComponent<Entity>();
			if (entityComponent == null)
				return;
			
			if (entityComponent.so == null)
				return;

			if (entityComponent.so.Instance != entityComponent)
				return;
			
			if (! EntityActivatesTrigger(entityComponent))
				return;

			// The callback check runs before removal for the same reason; both branches drop the
			// entity, so an exited entity is not kept.
			if (EntityActivatesCallback(entityComponent.so)) {
				OnInteractionTriggerExitCallback?.Invoke(other);
				
				_entitiesInTriggerSpace.Remove(entityComponent.so);
			}
			else {
				_entitiesInTriggerSpace.Remove(entityComponent.so);
			}
		}

		public void OnInteractionBecameActive() {
			CheckForPlayerInTriggerSpace();
		}

		public void OnCharacterListUpdated() {
			CheckForPlayerInTriggerSpace();
		}

		/// <summary>
		/// Walks the tracked entities in insertion order. The first one that passes
		/// EntityActivatesCallback re-fires Enter with its Character's collider and stops the
		/// search. If none qualifies, Exit fires with a collider found under the first tracked
		/// entity. Example with lead-only set: for the list [A, B] where B leads, Enter fires for
		/// B; if the lead moves to a character outside the list, Exit fires with A's collider.
		/// </summary>
		private void CheckForPlayerInTriggerSpace() {
			if (_entitiesInTriggerSpace.Count == 0)
				return;

			// In list?
			foreach (EntitySO entitySO in _entitiesInTriggerSpace) {
				if (EntityActivatesCallback(entitySO)) {
					Character characterComponent = Singleton<ActorList>.Instance.GetCharacterOfType(entitySO);

					if (characterComponent)
						OnInteractionTriggerEnterCallback?.Invoke(characterComponent.Collider);
					
					return;
				}
			}

			Entity firstEntity = _entitiesInTriggerSpace[0]?.Instance;
			Collider triggeredCollider = null;

			if (firstEntity != null && firstEntity.gameObject != null)
				triggeredCollider = firstEntity.gameObject.GetComponentInChildren<Collider>();

			if (triggeredCollider)
				OnInteractionTriggerExitCallback?.Invoke(triggeredCollider);
		}
		
		/// <summary>
		/// With filters off every entity passes; with them on, only entities whose EntitySO is in
		/// targetFilter pass.
		/// </summary>
		private bool EntityActivatesTrigger(Entity entity) {
			return !_useTargetFilters || targetFilter.Contains(entity.so);
		}
		
		/// <summary>
		/// True only for a non-null entity already in _entitiesInTriggerSpace, and, when
		/// _leadCharacterOnly is set, only if ActorList reports it as the leader.
		/// </summary>
		private bool EntityActivatesCallback(EntitySO entity) {
			if (null == entity)
				return false;
			
			if (!_entitiesInTriggerSpace.Contains(entity))
				return false;

			if (_leadCharacterOnly)
				return Singleton<ActorList>.Instance.IsLeader(entity);
			
			return true;
		}

	}
}

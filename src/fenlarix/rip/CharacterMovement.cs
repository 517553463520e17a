/*
 * Moves a character each physics step using one of four schemes chosen by movementMethod. Update
 * reads the raw input axes and, on a left click, raycasts the floor layers into routeToInfo.
 * FixedUpdate then either moves the Rigidbody directly or hands a destination to the NavMeshAgent
 * in RouteTo. A non-null leader takes priority over clicked or assigned points, and the agent
 * chases it at the seperation distance. The component registers with StageCoordinator in Awake. In
 * OnStart, a Player-config character picks up the ActorList leader. InteractionTargetReached and
 * SetTargetPoint clear or replace the shared route state.
 */
using UnityEngine;
using UnityEngine.AI;
using fenlarix.rip;
using fenlarix.rip.ui;

namespace fenlarix.rip
{
	/// <summary>
	/// Character Movement adds functionality to NavMeshAgent to help user controlled player movement, NPC routing via
	/// <see cref="RouteToInfo"/> or controlling a follower to a leader specified via the `Leader` property
	/// </summary>
	[DisallowMultipleComponent, RequireComponent(typeof(NavMeshAgent), typeof(Rigidbody), typeof(LocomotionSimpleAgent))]
	public sealed class CharacterMovement : MonoBehaviour, ISceneSetup, IInitialisable<CharacterMovement, CharacterMovementInitData>
	{
		/// <summary>
		/// Filled lazily by the properties below. Because each `!cached.x` test uses Unity's
		/// destroyed-object check, a destroyed component gets looked up again.
		/// </summary>
		private struct Cache
		{
			public Character character;
			public LocomotionSimpleAgent loco;
			public NavMeshAgent agent;
			public NavMeshObstacle obstacle;
			public Rigidbody physbody;
		}
		private Cache cached;

		[SerializeField, HideInInspector]
		Transform leader;

		/// <summary>
		/// Raw axis values are written in Update and consumed by the FixedUpdate movement methods.
		/// </summary>
		float horizontal, vertical;
		/// <summary>granted to us via the editor</summary>
		[SerializeField] float speed = 1f;
		[SerializeField] float rotateAroundTargetTurnSpeed = 10f;
		[SerializeField] float camRayLength = 1000f;
		[SerializeField] float tankingMaxMagnitudeDelta = 1000f;
		[SerializeField] float tankingMaxDegreesDelta = 200f;
		[SerializeField]
		bool debugDestination = false;
		[SerializeField]
		bool debugLeader = false;
		[SerializeField]
		bool debugRaycast = false;
		[SerializeField]
		GameObject destinationDebug;
		Vector3 moveDirection = Vector3.zero;
		[SerializeField]
		GameObject leaderDebug;
		[SerializeField]
		public float seperation = 3f;
		[SerializeField]
		float defaultStoppingDistance = 0.5f;
		[SerializeField]
		MovementMethod movementMethod = MovementMethod.RouteTo;
		int floorMask;
		Interaction InteractionTarget;
		/// <summary>
		/// Holds the current destination. isValid gates RouteTo, and walkOnly is passed to the
		/// locomotion speed controller.
		/// </summary>
		RouteToInfo routeToInfo = new RouteToInfo
		{
			position = Vector3.zero,
			isValid = false,
			walkOnly = true
		};
		DoubleClick doubleClick = new DoubleClick { doubleClickSpeed = 0.5f };
		bool sit, crouch;
		bool createBody = false;
		Character character
		{
			get
			{
				if (!cached.character) { cached.character = GetComponentInParent<Character>(); }
				return cached.character;
			}
		}
		NavMeshAgent agent
		{
			get
			{
				if (!cached.agent) { cached.agent = GetComponent<NavMeshAgent>(); }
				return cached.agent;
			}
		}

		LocomotionSimpleAgent loco
		{
			get
			{
				if (!cached.loco) { cached.loco = GetComponent<LocomotionSimpleAgent>(); }
				return cached.loco;
			}
		}

		Rigidbody physbody
		{
			get
			{
				if (!cached.physbody) { cached.physbody = GetComponent<Rigidbody>(); }
				return cached.physbody;
			}
		}

		/// <summary>
		/// A blocking HUD is checked first, then the locomotion agent's own flag. With neither
		/// present, movement is allowed.
		/// </summary>
		bool MovementBlocked
		{
			get
			{
				if (Singleton<HUD>.Instance && Singleton<HUD>.Instance.IsHUDBlockingCharacterMovement()) return true;

				if (loco)
					return loco.MovementBlocked;
				return false;
			}
		}

		/// <summary>
		/// The director lookup is cached after the first success. Until CameraDirector.director
		/// exists, Camera.main is used.
		/// </summary>
		Camera activeCamera
		{
			get
			{
				if (cameraDirector == null)
					cameraDirector = CameraDirector.director;
				if (cameraDirector == null)
					return Camera.main;
				return cameraDirector.activeCamera;
			}
		}

		CameraDirector cameraDirector;

		public Transform Leader
		{
			get { return leader; }
			// Assigning a different leader stops the current path and clears the route. Assigning
			// the same leader again leaves the route alone.
			set
			{
				if (leader != value)
				{
					InteractionTargetReached();
				}
				leader = value;
			}
		}

		public bool CreateBody
		{
			set { createBody = value; }
		}

		#region ISceneSetup
		SceneSetupPriority ISceneSetup.Priority { get { return SceneSetupPriority.Default; } }
		void ISceneSetup.Register() { if (Application.isPlaying) Singleton<StageCoordinator>.Instance.RegisterSceneSetupInterface(this); }
		void ISceneSetup.Unregister() { if (Singleton<StageCoordinator>.Instance) Singleton<StageCoordinator>.Instance.UnregisterSceneSetupInterface(this); }
		void ISceneSetup.OnSceneBeacon() { }
		void ISceneSetup.OnInitialise() { }
		void ISceneSetup.OnSceneSetupComplete() { }
		#endregion

		void Awake()
		{
			ISceneSetup setup = this;
			setup.Register();

			floorMask = LayerMask.GetMask("Floor", "Locomotion", "NavSelect", "NPCCharacter");

			gameObject.AddComponent<SoundEffects>();
		}

		bool applicationQuitting;
		/// <summary>
		/// Unregistering is skipped once OnApplicationQuit has run, so quitting does not call into
		/// StageCoordinator.
		/// </summary>
		void OnDestroy()
		{
			if (!applicationQuitting)
			{
				ISceneSetup setup = this;
				setup.Unregister();
			}
		}

		void OnApplicationQuit()
		{
			applicationQuitting = true;
		}

		void ISceneSetup.OnAwake() { }

		/// <summary>
		/// For a Player-config character, follows the ActorList leader's CharacterMovement
		/// transform, or the leader character's transform when it has none. If this component is
		/// the leader, leader is cleared so it takes click input. With no ActorList leader, leader
		/// is left unchanged.
		/// </summary>
		void ISceneSetup.OnStart()
		{
			if (character && character.CharacterConfig.Config == ActorConfig.Player)
			{
				var leader_character = Singleton<ActorList>.Instance.Leader;
				if (leader_character)
				{
					var leader_cm = leader_character.CharacterMovement;

					if (leader_cm != this)
					{
						leader = leader_cm ? leader_cm.transform : leader_character.transform;
					}
					else
					{
						leader = null;
					}
				}
			}
		}

		void Update()
		{
			horizontal = Input.GetAxisRaw("Horizontal");
			vertical = Input.GetAxisRaw("Vertical");

			GetRouteToLocation();
		}


		public CharacterMovement Init(CharacterMovementInitData data)
		{
			this.seperation = data.seperation;
			this.defaultStoppingDistance = data.defaultStoppingDistance;
			return this;
		}

		void FixedUpdate()
		{
			switch (movementMethod)
			{
				case MovementMethod.RotateAroundTarget:
					RotateAroundTarget();
					break;
				case MovementMethod.Tanking:
					Tanking();
					break;
				case MovementMethod.MoveRelativeToCamera:
					MoveRelativeToCamera();
					break;
				case MovementMethod.RouteTo:
					RouteTo();
					break;
				default:
					Debug.LogWarning("MOVE: Unsupported MovementMethod!");
					break;
			}
		}


		/// <summary>
		/// While following a leader, clicks are ignored entirely, because RouteTo would prefer the
		/// leader anyway.
		/// </summary>
		void GetRouteToLocation()
		{
			if (leader != null)         //  move by previous item in marshal or other leader
				return;

			Character character = this.character;
			if (character == null || !character.controllable)
				return;

			if (!InputManager.IsInputEnabled)
				return;
			if (!Input.GetMouseButtonDown(0))
				return;

			// This runs before the blocked check, so every click updates the double-click state. A
			// single click gives walkOnly true; a double click gives false.
			routeToInfo.walkOnly = !doubleClick.IsDoubleClick();

			if (MovementBlocked)
				return;

			if (activeCamera == null) return;

			Ray ray = activeCamera.ScreenPointToRay(Input.mousePosition);
			/* work out raycast information */
			RaycastHit hit;
			bool hitByNavmeshSample = false;

			// A click that misses the floor mask leaves isValid false. RouteTo then stops issuing
			// destinations, but the agent's existing path is not reset here.
			routeToInfo.isValid = false;

			if (debugRaycast)
			{
				bool hitFloor = Physics.Raycast(ray, out hit, camRayLength);
				if (hitFloor) Debug.LogFormat("Raycast hit: {0} {1}", hit.transform?.name, this.name);
				else Debug.LogErrorFormat("Raycast missed! {0}", this.name);
			}

			/* do a raycast from screen position through floormask */
			if ((!hitByNavmeshSample && Physics.Raycast(ray, out hit, camRayLength, floorMask)))
			{
				Vector3 location = hit.point;
				if (hit.collider)
				{
					// ClosestPoint needs a primitive or convex collider, so non-convex meshes keep
					// the raw hit point. For other colliders, such as a clicked character capsule,
					// the destination snaps to the collider's edge nearest the agent.
					if (hit.collider.GetType() != typeof(MeshCollider) || ((MeshCollider)hit.collider).convex)
					{
						location = hit.collider.ClosestPoint(agent.transform.position);
					}
				}

				routeToInfo.position = location;
				routeToInfo.isValid = true;
				InteractionTarget = null;
			}
		}


		/// <summary>
		/// Horizontal input turns moveDirection toward transform.right, and vertical input moves
		/// along it. The turn limit is converted to radians per step: 200 × 0.01745 × 0.02 ≈ 0.07
		/// rad, about 4° per 0.02 s step.
		/// </summary>
		void Tanking()
		{
			// get hori rotation from camera facing
			var tar = horizontal * transform.right;
			var moveDelta = Vector3.zero;

			if (tar != Vector3.zero)
			{
				moveDirection = Vector3.RotateTowards(moveDirection, tar, tankingMaxDegreesDelta * Mathf.Deg2Rad * Time.deltaTime, tankingMaxMagnitudeDelta);
			}
			moveDelta = moveDirection * vertical * speed * Time.deltaTime;

			physbody.MovePosition(transform.position + moveDelta);
			physbody.MoveRotation(Quaternion.LookRotation(moveDirection));
		}

		void RotateAroundTarget()
		{
			RotateAroundTargetMove();
			RotateAroundTargetTurning();
		}

		void RotateAroundTargetMove()
		{
			moveDirection = transform.right * horizontal + transform.forward * vertical;

			// Normalizing keeps diagonal input at the same speed: (1,1) has length √2 but moves at
			// speed.
			Vector3 moveDelta = moveDirection.normalized * speed * Time.deltaTime;

			physbody.MovePosition(transform.position + moveDelta);
		}

		void RotateAroundTargetTurning()
		{
			if (routeToInfo.isValid)
			{
				// Zeroing y limits the turn to yaw. With turn speed 10 and a 0.02 s step, each
				// step covers 20% of the remaining rotation.
				var guessMeReach = routeToInfo.position - transform.position;
				guessMeReach.y = 0;
				var lookRot = Quaternion.LookRotation(guessMeReach);
				physbody.MoveRotation(Quaternion.Slerp(transform.localRotation, lookRot, rotateAroundTargetTurnSpeed * Time.deltaTime));
			}
		}

		/// <summary>
		/// Converts camera-relative input into a point one step ahead and routes to it, so this
		/// mode still moves through the NavMeshAgent.
		/// </summary>
		void MoveRelativeToCamera()
		{
			if (activeCamera == null) return;
			var camForward = activeCamera.transform.forward;
			var camRight = activeCamera.transform.right;

			Vector3 world_position = transform.position;
			moveDirection = camRight * horizontal + camForward * vertical;
			world_position += moveDirection * speed * Time.deltaTime;
			routeToInfo.position = world_position;
			routeToInfo.isValid = true;
			RouteTo();
		}

		void RouteTo()
		{
			/* get agent and validate it can navigate... */
			NavMeshAgent agent = this.agent;
			// Destinations can only be set on an active agent placed on a NavMesh, so anything
			// else returns before touching it.
			if (agent == null || !agent.isActiveAndEnabled || !agent.isOnNavMesh) return;

			LocomotionSimpleAgent loco = this.loco;
			// While blocked, the path and route are discarded, so movement does not resume on its
			// own after unblocking.
			if (loco == null || loco.MovementBlocked)
			{
				agent.ResetPath();
				routeToInfo.isValid = false;
				return;
			}

			// The destination is refreshed every physics step to track a moving leader.
			// stoppingDistance seperation keeps that gap between them.
			if ((leader != null))
			{
				agent.destination = leader.transform.position;
				agent.stoppingDistance = seperation;
				agent.isStopped = false;
			}
			else if (routeToInfo.isValid)
			{
				agent.destination = routeToInfo.position;
				agent.stoppingDistance = defaultStoppingDistance;
				agent.isStopped = false;
				loco.speedController.walkOnly = routeToInfo.walkOnly;
			}
		}

		public bool TouchedInteractableObject(GameObject testObject)
		{
			if (InteractionTarget && InteractionTarget.gameObject == testObject)
			{
				InteractionTargetReached();
				return true;
			}
			return false;
		}

		public void InteractionTargetReached()
		{
			// ResetPath needs an active agent on a NavMesh, hence the guard. The route is cleared
			// either way.
			if (agent && agent.isActiveAndEnabled && agent.isOnNavMesh)
			{
				agent.ResetPath();
			}
			routeToInfo.isValid = false;
			routeToInfo.position = transform.position;
			InteractionTarget = null;
		}

		/// <summary>
		/// Returns false with nothing changed when movement is blocked. Otherwise it clears leader
		/// directly, without going through the Leader setter, because RouteTo would otherwise
		/// ignore the point.
		/// </summary>
		public bool SetTargetPoint(Transform target, bool walkOnly = true)
		{
			if (MovementBlocked) return false;
			routeToInfo.position = target.position;
			routeToInfo.rotation = target.rotation;
			routeToInfo.walkOnly = walkOnly;
			routeToInfo.isValid = true;
			InteractionTarget = null;
			leader = null;
			return true;
		}


		/// <summary>
		/// A one-shot request: CreateBody runs during the first IK pass after CreateBody is set,
		/// and the flag is then cleared.
		/// </summary>
		void OnAnimatorIK(int layerIndex)
		{
			if (createBody)
			{
				character?.CharacterConfig?.CreateBody();
				createBody = false;
			}
		}
	}
}

/*
 * Moves a character steered by a NavMeshAgent through its Animator. Update turns the agent's next
 * position into a smoothed local velocity and pushes crouch, sit, move and remaining distance to
 * the Animator. It adds a small random drift to animator speed, then feeds Locomotion a speed from
 * LocomotionSpeedController and a heading angle. OnAnimatorMove either turns root motion into
 * agent velocity or snaps the transform to the agent. Teleport and turning cloth off disable Cloth
 * components, and the next FixedUpdate turns them back on while cloth simulation is enabled.
 */
using UnityEngine;
using UnityEngine.AI;
using System;
using System.Collections.Generic;
using System.Linq;
using Random=UnityEngine.Random;
using Pool = System.Collections.Generic.Dictionary<System.String, System.Collections.Generic.List<UnityEngine.Pose>>;

namespace fenlarix.rip {
[Serializable]
public sealed class LocomotionInitData : IData<LocomotionInitData> {
	public bool allowAnimSpeedVariance;
	public bool clothActive = true;
}

[DisallowMultipleComponent]
[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(NavMeshAgent))]
public sealed class LocomotionSimpleAgent : MonoBehaviour, IActor, IInitialisable<LocomotionSimpleAgent, LocomotionInitData> {
	struct Cache {
		public Cloth[] clothes;
		public Animator animator;
		public Locomotion locomotion;
		public LocomotionSpeedController speedController;
		public NavMeshAgent agent;
		public NavMeshObstacle obstacle;
	}
	Cache cached;

	public Animator animator {
		get {
			if(!cached.animator) {
				cached.animator = GetComponent<Animator>();
			}
			return cached.animator;
		}
	}
	public Locomotion locomotion {
		get {
			if(null == cached.locomotion) {
				cached.locomotion = new Locomotion(animator);
			}
			return cached.locomotion;
		}
	}
	public LocomotionSpeedController speedController {
		get {
			if(null == cached.speedController) {
				cached.speedController = new LocomotionSpeedController();
			}
			return cached.speedController;
		}
	}
	/// <summary>
	/// On first fetch the stopping distance is raised to at least minimumStoppingDistance: 0.2
	/// becomes 0.5, while 1.0 stays 1.0.
	/// </summary>
	public NavMeshAgent agent {
		get {
			if(!cached.agent) {
				cached.agent = GetComponent<NavMeshAgent>();
				if(cached.agent) {
					cached.agent.stoppingDistance = Mathf.Max(cached.agent.stoppingDistance, minimumStoppingDistance);
				}
			}
			return cached.agent;
		}
	}
	public NavMeshObstacle obstacle {
		get {
			if(!cached.obstacle) {
				cached.obstacle = GetComponent<NavMeshObstacle>();
			}
			return cached.obstacle;
		}
	}
	/// <summary>
	/// Includes inactive children but is gathered only once, so Cloth added after the first access
	/// is never seen.
	/// </summary>
	public Cloth[] clothes {
		get {
			if(null == cached.clothes) {
				cached.clothes = GetComponentsInChildren<Cloth>(true);
			}
			return cached.clothes;
		}
	}
	/// <summary>
	/// Each overload forwards to the ParameterSoup by parameter name.
	/// </summary>
	public void SetParam(string parameter, bool value) { param.SetBool(parameter, value); }
	public void SetParam(string parameter, float value) { param.SetFloat(parameter, value); }
	public void SetParam(string parameter, int value) { param.SetInt(parameter, value); }

	/// <summary>
	/// The agent's offset from the transform in local (right, forward) axes, smoothed over about
	/// 0.15 s. Velocity is that smoothed offset divided by the frame time.
	/// </summary>
	Vector2 smoothDeltaPosition = Vector2.zero;
	Vector2 velocity = Vector2.zero;
	public enum MotionMethod { manual, agent, rootMotion }
	[SerializeField]
	MotionMethod motionMethod = MotionMethod.rootMotion;

	public enum RotationMethod { manual, agent, rootMotion }
	[SerializeField]
	RotationMethod rotationMethod = RotationMethod.rootMotion;

	/// <summary>
	/// Filled in by ParameterSoup.AddBool in Awake; Update skips any that are zero.
	/// </summary>
	int crouchId, sitId, moveId;
	bool resetCloth = false;
	bool enableClothSimulation = true;
	bool debugLocomotion = true;
	public static readonly float minimumStoppingDistance = 0.5f;

	/// <summary>
	/// A random walk of the animator speed: each frame it moves by up to ±0.02 and is clamped to
	/// [0.9, 1.1].
	/// </summary>
	float animSpeedVariance = 1.0f;
	readonly float animSpeedVarianceMax = 1.1f;
	readonly float animSpeedVarianceMin = 0.9f;
	readonly float animSpeedVarianceStep = 0.02f;
	bool allowAnimSpeedVariance = true;

	[SerializeField]
	[HideInInspector]
	ParameterSoup param = new ParameterSoup();

	public bool Crouch {
		get { return param.GetBool(crouchId); }
		set { param.SetBool(crouchId, value); }
	}
	public bool Sit {
		get { return param.GetBool(sitId); }
		set { param.SetBool(sitId, value); }
	}

	/// <summary>
	/// Also reports blocked whenever the agent is inactive or disabled, whatever the counter says.
	/// </summary>
	int movementBlocked;
	public bool MovementBlocked {
		get { return 0 < movementBlocked || !agent.isActiveAndEnabled; }
		set {
			if(value) {
				++movementBlocked;
			}
			else {
				movementBlocked = Math.Max(0, movementBlocked - 1);
			}
		}
	}

	int remainingDistanceId;

	/// <summary>
	/// The agent turns the transform only under the agent rotation method, and never while sitting
	/// or crouching.
	/// </summary>
	public bool UpdateRotation { get { return RotationMethod.agent == rotationMethod && !Sit && !Crouch; } }

	bool AgentDone { get { return AgentDoneOptimal(agent); } }
	/// <summary>
	/// Because &amp;&amp; binds tighter than ||, the agent counts as done when it is inactive, or
	/// when it has no pending path and is stopping.
	/// </summary>
	static bool AgentDoneOptimal(NavMeshAgent agent) {
		return !agent.isActiveAndEnabled || !agent.pathPending && AgentStoppingOptimal(agent);
	}

	bool AgentStopping { get { return AgentStoppingOptimal(agent); } }
	/// <summary>
	/// The agent counts as stopping when it is off the NavMesh or within its stopping distance; for
	/// example, 0.4 remaining against a 0.5 stopping distance means it is stopping.
	/// </summary>
	static bool AgentStoppingOptimal(NavMeshAgent agent) {
		return !agent.isOnNavMesh || agent.remainingDistance <= agent.stoppingDistance;
	}

	void Awake() {
		var actor = gameObject.GetOrAddComponent<Actor>();
		actor.actor = this;

		var agent = this.agent;
		if(agent) {
			agent.updateRotation = UpdateRotation;
		}

		param.AddBool("crouch", out crouchId);
		param.AddBool("sit", out sitId);
		param.AddBool("move", out moveId);

		remainingDistanceId = Animator.StringToHash ("remainingDistance");
	}

	void Start() {
	}

	void RandomTeleporter() {
		var pos = transform.position;
		pos.x += Random.Range(-3f, 3f);
		Sit = !Sit;
		if(animator) {
			animator.SetBool(sitId, Sit);
		}
		Teleport(pos, transform.rotation);
	}

	/// <summary>
	/// Turns cloth back on at the first physics step after DampenCloth has switched it off.
	/// </summary>
	void FixedUpdate() {
		ResetCloth();
	}

	void Update() {
		var animator = this.animator;
		var agent = this.agent;

		if(!animator) { }
		if(!agent) { }

		agent.updateRotation = UpdateRotation;

		// An agent one unit straight ahead gives (0, 1); one unit to the right gives (1, 0).
		var offset = agent.nextPosition - transform.position;
		var dirX = Vector3.Dot(transform.right, offset);
		var dirZ = Vector3.Dot(transform.forward, offset);
		var worldDeltaPosition = new Vector2(dirX, dirZ);
		const float smoothing = 0.15f;
		// At a frame time of 0.015 s the smoothing factor is 0.1, so the smoothed value moves 10%
		// of the way toward the new offset. Frames of 0.15 s or longer jump all the way.
		float smooth = Mathf.Min(1.0f, Time.deltaTime / smoothing);
		smoothDeltaPosition = Vector2.Lerp(smoothDeltaPosition, worldDeltaPosition, smooth);
		// Frames this short are skipped so the velocity is not divided by a near-zero time.
		if(Time.deltaTime > 1e-5f) {
			velocity = smoothDeltaPosition / Time.deltaTime;
		}

		bool agentDone = AgentDoneOptimal(agent);

		if(animator && animator.runtimeAnimatorController) {
			if(crouchId != 0) {
				animator.SetBool(crouchId, Crouch);
			}

			if(sitId != 0) {
				animator.SetBool(sitId, Sit);
			}

			if(moveId != 0) {
				// Move is true only when the character is not blocked, the agent is not done and
				// the character is not sitting.
				animator.SetBool(moveId, !MovementBlocked && !agentDone && !Sit);
			}

			if(remainingDistanceId != 0) {
				// Reports zero once the agent is done, so the Animator sees it as arrived even if
				// some path length remains.
				animator.SetFloat(remainingDistanceId, agentDone ? 0.0f : agent.remainingDistance);
			}

			if(allowAnimSpeedVariance) {
				animSpeedVariance += UnityEngine.Random.Range(-animSpeedVarianceStep, animSpeedVarianceStep);
				animSpeedVariance = Mathf.Clamp(animSpeedVariance, animSpeedVarianceMin, animSpeedVarianceMax);
				animator.speed = animSpeedVariance;
			}
			else {
				animator.speed = animSpeedVariance = 1f;
			}
		}

		UpdateStationary(agent, obstacle, agentDone);
		SetupAgentLocomotion(animator, agent, agentDone);

		// Without root motion, a transform that lags more than the agent radius is pulled a tenth
		// of the way toward the agent. For a 2 m offset it moves 0.2 m, and the next line sets the
		// agent's next position back to where it was.
		if(MotionMethod.rootMotion != motionMethod && offset.magnitude > agent.radius) {
			transform.position = agent.nextPosition - 0.9f*offset;
			agent.nextPosition = transform.position + 0.9f*offset;
		}
	}

	void UpdateStationary(NavMeshAgent agent, NavMeshObstacle obstacle, bool agentDone) {
	}

	/// <summary>
	/// When the agent is done it zeros all inputs. Otherwise it passes the controller's ramped
	/// speed, the desired velocity magnitude, and the heading from Atan2(x, z) in local space: 0
	/// straight ahead, 90 to the right, ±180 behind.
	/// </summary>
	void SetupAgentLocomotion(Animator animator, NavMeshAgent agent, bool agentDone) {
		if(null == animator) {
			return;
		}

		if(null == locomotion) {
			return;
		}

		if(agentDone) {
			locomotion.Do(0.0f, 0.0f, 0.0f);
		}
		else {
			float maxSpeed = agent.desiredVelocity.magnitude;
			float speed = speedController.CalculateSpeed( agent );
			var relativeDirectionVec = Quaternion.Inverse(transform.rotation) * agent.desiredVelocity;
			var angle = Mathf.Atan2(relativeDirectionVec.x, relativeDirectionVec.z) * Mathf.Rad2Deg;
			locomotion.Do(speed, maxSpeed, angle);
		}
	}

	/// <summary>
	/// Clears accumulated transform motion so cloth does not swing after a jump, then disables it
	/// until ResetCloth runs.
	/// </summary>
	void DampenCloth() {
		foreach(var cloth in clothes) {
			cloth.ClearTransformMotion();
			cloth.enabled = false;
		}
		resetCloth = true;
	}

	void ResetCloth() {
		if(enableClothSimulation && resetCloth) {
			foreach(var cloth in clothes) {
				cloth.enabled = true;
			}
			resetCloth = false;
		}
	}

	/// <summary>
	/// Disabling turns cloth off at once. Enabling only clears the block, so cloth left waiting
	/// comes back on at the next FixedUpdate.
	/// </summary>
	public void EnableClothSimulation(bool enable) {
		this.enableClothSimulation = enable;
		if(!this.enableClothSimulation) {
			DampenCloth();
		}
	}

	/// <summary>
	/// When movement is blocked, neither position nor rotation is written this frame.
	/// </summary>
	void OnAnimatorMove() {
		if(MovementBlocked) {
			return;
		}

		var animator = this.animator;

		if(MotionMethod.rootMotion == motionMethod) {
			// Root motion of 0.02 m in a 0.02 s frame becomes an agent velocity of 1 m/s. A zero
			// frame time gives zero velocity.
			agent.velocity = Time.deltaTime > 0.0f ? animator.deltaPosition / Time.deltaTime : Vector3.zero;
		}
		else {
			transform.position	= agent.nextPosition;
		}

		if(RotationMethod.rootMotion == rotationMethod) {
			transform.rotation = animator.rootRotation;
		}
		else {
			transform.rotation = agent.transform.rotation;
		}
	}

	/// <summary>
	/// Moves both the transform and the Animator root. An active agent is warped there, its path
	/// cleared and its destination set to this spot, then it is stopped; a failed warp is logged.
	/// Cloth is dampened in every case.
	/// </summary>
	public void Teleport(Vector3 position, Quaternion rotation) {
		var animator = this.animator;
		if(!animator) { }

		transform.position = animator.rootPosition = position;
		transform.rotation = animator.rootRotation = rotation;

		var agent = this.agent;
		if(agent && agent.isActiveAndEnabled) {
			if(!agent.Warp(transform.position)) {
				Debug.LogErrorFormat("Failed to warp: {0}", name);
			}
			else {
				agent.ResetPath();
				agent.SetDestination(transform.position);
				agent.isStopped = true;
			}
		}

		DampenCloth();
	}

	// Workaround for animator playables incorrectly resettle target object
	public static void Teleport(Vector3 position, Quaternion rotation, Transform transform) {
		// Unlike the instance Teleport, this touches no agent and no cloth.
		transform.position = position;
		transform.rotation = rotation;
		var animator = transform.GetComponent<Animator>();
		if(animator) {
			animator.rootPosition = position;
			animator.rootRotation = rotation;
		}
	}

	/// <summary>
	/// Returns this so the call can be chained.
	/// </summary>
	public LocomotionSimpleAgent Init(LocomotionInitData data) {
		this.allowAnimSpeedVariance = data.allowAnimSpeedVariance;
		EnableClothSimulation(data.clothActive);
		return this;
	}
}
}

/*
 * Registers with the Actor on the same object and keeps force, crouch, sit, move, velx and vely
 * values in a ParameterSoup. Start turns force and crouch on. Each Update pushes force and crouch
 * into the Animator and always sets sit and move to false. Movement always reports blocked. The
 * cloth helpers disable cloth and set a flag, and a later EnableCloth call turns it back on only
 * while that flag is set.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Pool = System.Collections.Generic.Dictionary<System.String, System.Collections.Generic.List<UnityEngine.Pose>>;

namespace fenlarix.rip {
[RequireComponent(typeof(Animator))]
[DisallowMultipleComponent]
public sealed class NorwegianVillagerBehaviour : MonoBehaviour, IActor {
	struct Cache {
		public Animator animator;
		public LookAt lookAt;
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
	LookAt lookAt {
		get {
			if(null == cached.lookAt) {
				cached.lookAt = GetComponent<LookAt>();
			}
			return cached.lookAt;
		}
	}

	bool enableCloth;
	int forceId, crouchId, sitId, moveId;

	int velxId;
	int velyId;

	[SerializeField]
	[HideInInspector]
	ParameterSoup param = new ParameterSoup();

	public void SetParam(string parameter, bool value) { param.SetBool(parameter, value); }
	public void SetParam(string parameter, float value) { param.SetFloat(parameter, value); }
	public void SetParam(string parameter, int value) { param.SetInt(parameter, value); }

	public bool Force {
		get { return param.GetBool(forceId); }
		set { param.SetBool(forceId, value); }
	}

	public bool Crouch {
		get { return param.GetBool(crouchId); }
		set { param.SetBool(crouchId, value); }
	}

	/// <summary>
	/// Always true, and any value assigned is ignored.
	/// </summary>
	public bool MovementBlocked {
		get { return true; }
		set { }
	}

	void Awake() {
		var actor = gameObject.GetOrAddComponent<Actor>();
		actor.actor = this;

		param.AddBool("force", out forceId);
		param.AddBool("crouch", out crouchId);
		param.AddBool("sit", out sitId);
		param.AddBool("move", out moveId);

		param.AddFloat("velx", out velxId);
		param.AddFloat("vely", out velyId);
	}

	void Start() {
		Force = true;
		Crouch = true;
	}

	void Update() {
		// A zero id means the parameter was not registered, so that write is skipped.
		if(forceId != 0) {
			animator.SetBool(forceId, Force);
		}

		if(crouchId != 0) {
			animator.SetBool(crouchId, Crouch);
		}

		if(sitId != 0) {
			animator.SetBool(sitId, false);
		}

		if(moveId != 0) {
			animator.SetBool(moveId, false);
		}
	}

	void DampenCloth() {
		// Children are queried on every call, and only active ones are included.
		foreach(var cloth in GetComponentsInChildren<Cloth>()) {
			cloth.ClearTransformMotion();
			cloth.enabled = false;
		}
		enableCloth = true;
	}

	void EnableCloth() {
		if(enableCloth) {
			foreach(var cloth in GetComponentsInChildren<Cloth>()) {
				cloth.enabled = true;
			}
			enableCloth = false;
		}
	}
}
}

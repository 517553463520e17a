/*
 * Registers this component with the Actor on the same object and keeps an integer "variant" in a
 * ParameterSoup. Each LateUpdate copies that value into the Animator parameter with the same id,
 * but only once a controller is assigned. The Animator and LookAt components are looked up on
 * first use and then reused. Movement blocking is a counter, so every block request needs its own
 * matching unblock.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Pool = System.Collections.Generic.Dictionary<System.String, System.Collections.Generic.List<UnityEngine.Pose>>;

namespace fenlarix.rip {
[RequireComponent(typeof(Animator))]
public sealed class JohnWaldronController : MonoBehaviour, IActor {
	/// <summary>
	/// The StringToHash value is only a starting value, because Awake overwrites it with the id
	/// returned by ParameterSoup.AddInt.
	/// </summary>
	static int variantId = Animator.StringToHash("variant");
	static int talkId = Animator.StringToHash("talk");
	static int talkStopId = Animator.StringToHash("talk_stop");
	static int talkingId = Animator.StringToHash("talking");

	static int defaultToRightId = Animator.StringToHash("DefaultToRight");
	static int rightToDefaultId = Animator.StringToHash("RightToDefault");

	struct Cache {
		public Animator animator;
		public LookAt lookAt;
	}

	Cache cached;
	[SerializeField]
	VariantWeight[] variantWeights;

	public Animator animator {
		get {
			// The negated Unity object test also fails for a destroyed Animator, so a destroyed
			// one is fetched again instead of being returned.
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

	/// <summary>
	/// Reads and writes go through the ParameterSoup using whatever id AddInt gave back, not
	/// straight to the Animator.
	/// </summary>
	public int Variant {
		get { return param.GetInt(variantId); }
		set { param.SetInt(variantId, value); }
	}

	[SerializeField]
	[HideInInspector]
	ParameterSoup param = new ParameterSoup();

	/// <summary>
	/// Each true adds one and each false takes one away, never going below zero; after two blocks
	/// and one unblock the count is 1, so movement is still blocked.
	/// </summary>
	int movementBlocked;
	public bool MovementBlocked {
		get { return 0 < movementBlocked; }
		set {
			if(value) {
				++movementBlocked;
			}
			else {
				movementBlocked = Math.Max(0, movementBlocked - 1);
			}
		}
	}

	int cachedState;
	int currentState;
	void Awake() {
		var actor = gameObject.GetOrAddComponent<Actor>();
		actor.actor = this;

		// The id written here is the key for Variant and also the parameter id passed to
		// animator.SetInteger in LateUpdate.
		param.AddInt("variant", out variantId);
	}
	void Start() {
	}
	void LateUpdate() {
		currentState = animator.GetCurrentAnimatorStateInfo(0).fullPathHash;
		var currentShortStateHash = animator.GetCurrentAnimatorStateInfo(0).shortNameHash;
		var transition = animator.IsInTransition(0);
		var nextState = animator.GetNextAnimatorStateInfo(0);
		if(currentState != cachedState) {
		}
		cachedState = currentState;

		// Skips the write when no controller is assigned or the id is zero.
		if(animator && animator.runtimeAnimatorController && variantId != 0) {
			animator.SetInteger(variantId, Variant);
		}
	}
}
}

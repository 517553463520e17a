/*
 * Wraps an Animator and is called once per frame through Do with a speed, a desired speed and a
 * heading angle in degrees. It picks damping times from the current base-layer state and writes
 * four float parameters. A sudden heading jump lowers the response factor that scales angular
 * speed, and the factor then climbs back over directionResponseTime seconds.
 */
using UnityEngine;

namespace fenlarix.rip {
	public sealed class Locomotion {
		Animator animator;

		int speedId;
		int desiredSpeedId;
		int angularSpeedId;
		int directionId;
		int idleId;
		int walkRunId;
		int turnOnSpotId;
		int plantTurnLeftId;
		int plantTurnRightId;

		public float speedDampTime = 0.1f;
		public float anguarSpeedDampTime = 0.25f;
		public float directionResponse = 1.0f;
		public float directionResponseTime = 0.3f;
		public float directionResponseMin = 0.3f;
		public float directionResponseMax = 1.0f;
		public float directionChangeThreshold = 30.0f;

		public Locomotion(Animator animator) {
			this.animator = animator;

			speedId = Animator.StringToHash("speed");
			desiredSpeedId = Animator.StringToHash("desiredSpeed");
			angularSpeedId = Animator.StringToHash("angularSpeed");
			directionId = Animator.StringToHash("direction");
			// These are full-path hashes, so they only match states at exactly these paths under
			// Base Layer.locomotion.
			idleId = Animator.StringToHash("Base Layer.locomotion.idle");
			walkRunId = Animator.StringToHash("Base Layer.locomotion.walkRun");
			turnOnSpotId = Animator.StringToHash("Base Layer.locomotion.turnOnSpot");
			plantTurnLeftId = Animator.StringToHash("Base Layer.locomotion.plantTurnLeft");
			plantTurnRightId = Animator.StringToHash("Base Layer.locomotion.plantTurnRight");
		}

		void GetSpeed() {
			var clips = animator.GetCurrentAnimatorClipInfo(0);

			var clip = clips[0].clip;
			var velocity = clip.averageSpeed;
		}

		float lastDirection;
		/// <summary>
		/// Returns without doing anything when the Animator is missing or has no controller, so no
		/// parameters change that frame.
		/// </summary>
		public void Do(float speed, float desiredSpeed, float direction) {
			if(!animator || !animator.runtimeAnimatorController) {
				return;
			}

			var state = animator.GetCurrentAnimatorStateInfo(0);
			var transition = animator.IsInTransition(0);

			var isIdle = state.fullPathHash == idleId;
			var isTurnOnSpot = state.fullPathHash == turnOnSpotId || state.fullPathHash == plantTurnLeftId || state.fullPathHash == plantTurnRightId;
			var isWalkRun = state.fullPathHash == walkRunId;

			// In idle, speed is applied with no damping. Angular speed is damped only while
			// walking, running or in a transition.
			var speedSmoothTime = isIdle ? 0.0f : speedDampTime;
			var angularSpeedTime = (isWalkRun || transition) ? anguarSpeedDampTime : 0.0f;
			// A damping time of 1000000 makes the direction parameter barely move while turning on
			// the spot or during a transition, which in effect holds its value.
			float directionSmoothTime = (isTurnOnSpot || transition) ? 1000000 : 0;

			// If the last angle was 10 and the new one is 50, the jump of 40 is over 30, so the
			// response drops to 0.3. With the default values it then climbs at (1.0 - 0.3) / 0.3,
			// about 2.33 per second, and is back at 1.0 after 0.3 s.
			if(Mathf.Abs(lastDirection - direction) > directionChangeThreshold) {
				directionResponse = directionResponseMin;
			}
			lastDirection = direction;
			directionResponse = Mathf.MoveTowards(directionResponse, directionResponseMax, (directionResponseMax - directionResponseMin) / directionResponseTime * Time.deltaTime);
			// At a 90 degree heading and a response of 0.3, angular speed is 27.
			var angularSpeed = direction * directionResponse;

			animator.SetFloat(speedId, speed, speedSmoothTime, Time.deltaTime);
			animator.SetFloat(desiredSpeedId, desiredSpeed, 0.0f, Time.deltaTime);
			animator.SetFloat(angularSpeedId, angularSpeed, angularSpeedTime, Time.deltaTime);
			animator.SetFloat(directionId, direction, directionSmoothTime, Time.deltaTime);
		}
	}
}

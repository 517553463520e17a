/*
 * Ramps the speed toward a cap at 2 units per second. The cap is the desired velocity magnitude
 * limited to 1.062926 when walkOnly is set or less than 1.25 remains, and to 1.5 otherwise.
 * Starting from 0 with a 0.1 s frame, the speed reaches 0.2.
 */
using UnityEngine;
using UnityEngine.AI;
using System;
using System.Collections.Generic;
using System.Linq;
using Random=UnityEngine.Random;
using Pool = System.Collections.Generic.Dictionary<System.String, System.Collections.Generic.List<UnityEngine.Pose>>;

namespace fenlarix.rip {
public sealed class LocomotionSpeedController {
	public bool walkOnly;
	readonly float MaxWalkSpeed = 1.062926f;
	readonly float MaxStrideSpeed = 1.5f;
	readonly float InterpSpeed = 2.0f;
	readonly float SlowDownThreshold = 1.25f;
	/// <summary>
	/// Kept between calls so the ramp carries on from frame to frame.
	/// </summary>
	float speed;
	
	public float CalculateSpeed( NavMeshAgent agent ){
		float maxSpeed = agent.desiredVelocity.magnitude;
		float minSpeed = 5.0f;
		if( walkOnly || agent.remainingDistance < SlowDownThreshold){
			maxSpeed = Mathf.Min( maxSpeed, MaxWalkSpeed );
		}else{
			maxSpeed = Mathf.Min( maxSpeed, MaxStrideSpeed );
		}
		// Update speed
		speed = Mathf.MoveTowards( speed, maxSpeed,  Time.deltaTime * InterpSpeed);
		// Each call also sets the agent's own speed to 5.
		agent.speed = minSpeed;
		return speed;
	}
}
}

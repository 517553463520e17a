/*
 * Moves and turns its GameObject toward a target over a set time, either straight from the start
 * pose to a target pose or along a three-point quadratic Bezier curve. SetTarget or
 * SetTargetBezier stores the target and resets the timer; Update waits out an optional delay, then
 * advances one step each frame until Arrived is true.
 */
using UnityEngine;

namespace fenlarix.rip {
	/// <summary>
	/// Position and rotation pair for the start and target poses.
	/// </summary>
	public class LocationData
	{
	    public Vector3 position;
	    public Quaternion rotation;
	}

	public class Lerper : MonoBehaviour
	{
		[SerializeField]
		float moveSpeedUPS = 2.0f;    // units per second
		[SerializeField]
		float rotateSpeedDPS = 360.0f; // degrees per second

		/// <summary>
		/// Used whenever a caller passes a time of 0 or less; for example, -1 gives 1 second.
		/// </summary>
		[SerializeField]
		double defaultLerpTime = 1.0;
		/// <summary>
		/// Negative means no wait, since Update only counts down while the timer is above 0.
		/// </summary>
		[SerializeField]
		double defaultDelayTime = -1.0;

		MoveStyle style = MoveStyle.OverTime;
		

		/// <summary>
		/// Starts true, so nothing moves until a target is set.
		/// </summary>
		bool arrived = true;
		Material faceMaterial;
		double timer;
		double lerpTime = 1.0;
		double delayTimer = -1.0;

		LocationData start = new LocationData();
		LocationData target = new LocationData();


		public bool Arrived
		{
			get { return arrived; }
		}

		void Start()
		{
			
		}

		void Update ()
		{
			if( !arrived )
			{
				// The frame that takes the delay to 0 or below only counts down; movement starts
				// on the next frame.
				if( 0 < delayTimer )
				{
					delayTimer -= Time.deltaTime;
				}
				else
				{
					switch( style )
					{
					case MoveStyle.OverTime:
						LerpToTargetTime( );
						break;

					case MoveStyle.BezierLerp:
						FollowBezier();
						break;
					}
				}
			}
		}

		void SetPosition( Transform pos )
		{
			transform.position = pos.position;
			transform.rotation = pos.rotation;
		}

		public void SetTarget( MarkerSO inTarget, MoveStyle inStyle, double time = -1.0, double delay = -1.0 )
		{
			SetTarget( inTarget.position, inTarget.rotation, inStyle, time, delay );
		}

		/// <summary>
		/// Captures the current pose as the start, so calling again mid-move restarts from wherever
		/// the object is.
		/// </summary>
		public void SetTarget( Vector3 position, Quaternion rotation, MoveStyle inStyle, double time = -1.0, double delay = -1.0 )
		{
			style = inStyle;
			arrived = false;
			timer = 0.0f;
			lerpTime = time > 0.0 ? time : defaultLerpTime;
			delayTimer = delay > 0.0 ? delay : defaultDelayTime;

			// target
			target.position = position;
			target.rotation = rotation;

			// start
			start.position = transform.position;
			start.rotation = transform.rotation;
		}

		Vector3[] bezierCurvePoints;
		float bezierStart;
		float bezierEnd = 1.0f;

		/// <summary>
		/// Needs at least three points. startPoint and endPoint pick a stretch of the curve's 0 to
		/// 1 range; the current pose is not stored, so the object jumps onto the curve.
		/// </summary>
		public void SetTargetBezier( Vector3[] curvepoints, float startPoint, float endPoint, float time = -1.0f, double delay = -1.0 )
		{
			arrived = false;
			style = MoveStyle.BezierLerp;
			timer = 0.0f;
			lerpTime = time > 0.0f ? time : defaultLerpTime;
			delayTimer = delay > 0.0 ? delay : defaultDelayTime;

			// target
			bezierCurvePoints = curvepoints;
			bezierStart = startPoint;
			bezierEnd = endPoint;
		}

		/// <summary>
		/// On the frame the timer reaches lerpTime, arrived is set but the object is still placed
		/// at the end point. Example: range 0.2 to 0.8 at half time gives 0.5.
		/// </summary>
		void FollowBezier()
		{
			if( timer < lerpTime )
			{
				timer += Time.deltaTime;
			}
			else
			{
				arrived = true;
				timer = lerpTime;
			}

			float progression = (float)(timer/lerpTime);
			float realProgress = ( bezierEnd - bezierStart ) * progression + bezierStart;

			Vector3 targetPos = PointOnCurve( realProgress );
			
			Vector3 tangent = GetFirstDerivative( realProgress );

			transform.position = targetPos;

			// Faces along the curve's tangent, then turns 90 degrees about its own Y axis.
			Quaternion targetRot = Quaternion.LookRotation( tangent.normalized, transform.up );
			targetRot *= Quaternion.Euler( 0, 90, 0 );
			transform.rotation = targetRot;
		}

		Vector3 PointOnCurve( float progression )
		{
		    // Clamping places any out-of-range progress at the curve's ends.
		    progression = Mathf.Clamp01( progression );

		    float u = 1.0f - progression;
		    
			//B(t) = (1-t)^2*P0 + 2(1-t)*t*P1 + t^2*P2
			
		    Vector3 curvePoint = u * u * ( bezierCurvePoints[ 0 ] ) 
		        + ( 2.0f * u * progression * ( bezierCurvePoints[ 1 ] ) )
		        + ( progression * progression * ( bezierCurvePoints[ 2 ] ) ); 

		    return curvePoint;
		}

		Vector3 GetFirstDerivative( float progression )
		{
		    progression = Mathf.Clamp01( progression );

		    float u = 1 - progression;

			// B'(t) = 2*(1-t)*(P1-P0) + 2*t*(P2-P1)

			Vector3 derivative = 2 * u * ( bezierCurvePoints[ 1 ] - bezierCurvePoints[ 0 ] )  
		        + 2 * progression * ( bezierCurvePoints[ 2 ] - bezierCurvePoints[ 1 ] ); 

		    return derivative;
		}

		void LerpToTargetTime()
		{
			if( arrived )
			{
				return;
			}

			// The last step snaps exactly to the target, so no leftover error remains; for
			// example, at 0.5 of 1 second the progress is 0.5.
			if( timer < lerpTime )
			{
				timer += Time.deltaTime;
			}

			if( timer >= lerpTime )
			{
				timer = lerpTime;
				arrived = true;
			}

			if( arrived )
			{
				SnapToTarget( );
			}
			else
			{
				float progress = (float)timer/(float)lerpTime;

				// Lerp position
				transform.position = Vector3.Lerp( start.position, target.position, progress );

				// Lerp rotation
				transform.rotation = Quaternion.Slerp( start.rotation, target.rotation, progress );
			}
		}

		void SnapToTarget ( )
		{
			transform.position = target.position;
			transform.rotation = target.rotation;
		}
	}
}

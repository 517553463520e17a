using UnityEngine;
using fenlarix.rip;

namespace fenlarix.rip 
{

	/// <summary>
	/// Represents a camera's general metadata.
	/// </summary>
	public sealed class CameraMeta
	{
		// unit vectors defining frustrum axes
		public Vector3	top;
		public Vector3	bottom;
		public Vector3	left;
		public Vector3	right;
		public Vector3	topLeft;
		public Vector3	bottomLeft;
		public Vector3	topRight;
		public Vector3	bottomRight;

		// min max points on XZ plane at current height
		public Vector2 minima;
		public Vector2 maxima;
		
		/// <summary>
		/// Aspect (width / height) this camera.
		/// </summary>
		public float					aspect;
		/// <summary>
		/// Vertical half field-of-view (in degrees) of this camera.
		/// </summary>
		public float					fovv;

		/// <summary>
		/// Horizontal half field-of-view (in degrees) of this camera.
		/// </summary>
		public float					fovh;

		/// <summary>
		/// Sets focus of this camera to the given target
		/// </summary>
		public GameObject				focus;
		public float					focusSmoothTime;
		public Vector3 					focusVelocity;

		#region cacluations

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="fieldOfView">Vertical field-of-view (in degrees) of this camera.</param>
		/// <param name="aspect">Aspect (width / height) this camera.</param>
		public CameraMeta(float fieldOfView, float aspect)
		{
			this.aspect = aspect;
			fovv = fieldOfView * 0.5f;
			// Horizontal half angle from the vertical one: atan(aspect * tan(fovv)); e.g. vertical
			// 60 at aspect 2 gives fovv 30 and fovh about 49.1.
			fovh = Mathf.Atan(aspect * Mathf.Tan (Mathf.Deg2Rad * fovv)) * Mathf.Rad2Deg;

			// calculate basis
			Quaternion rotV = Quaternion.Euler (fovv, 0.0f, 0.0f);
			Quaternion rotH = Quaternion.Euler (0.0f, fovh, 0.0f);
			
			top					= rotV * Vector3.forward;
			bottom				= Quaternion.Inverse (rotV) * Vector3.forward;
			left				= Quaternion.Inverse (rotH) * Vector3.forward;
			right				= rotH * Vector3.forward;
			
			// Corners combine both rotations, with the horizontal one applied first, then the
			// vertical.
			topLeft				= rotV * Quaternion.Inverse (rotH) * Vector3.forward;
			bottomLeft			= Quaternion.Inverse (rotV) * Quaternion.Inverse (rotH) * Vector3.forward;
			topRight			= rotV * rotH * Vector3.forward;
			bottomRight			= Quaternion.Inverse (rotV) * rotH * Vector3.forward;

			minima = maxima = Vector2.zero;
			focus = null;
			focusSmoothTime = 0.165f;
			focusVelocity = Vector3.zero;
		}

		public static float FovH(float aspect, float fovv)
		{
			return Mathf.Atan(aspect * Mathf.Tan (Mathf.Deg2Rad * fovv)) * Mathf.Rad2Deg;
		}

		/// <summary>
		/// Raycasts the four frustum corners onto the plane and keeps the min and max offsets from
		/// referencePoint; corners that miss are left out.
		/// </summary>
		public void CalculatePlaneIntersects(Plane plane, Vector3 referencePoint, Ray ray, Vector3 position, Quaternion rotation) 
		{
			// for each corner of the camera frustrum raycast down to the XZ plane.
			
			Vector3 boundary = Vector3.zero;
			float hit = 0.0f;
			Vector2 offset = Vector2.zero;
			minima = new Vector2(float.PositiveInfinity, float.PositiveInfinity);
			maxima = new Vector2(float.NegativeInfinity, float.NegativeInfinity);
			
			// top left
			ray.origin = position;
			ray.direction = rotation * topLeft;
			if (plane.Raycast (ray, out hit))	
			{
				boundary = ray.GetPoint(hit);
						
				// project onto XZ plane
				UnityEngine.Debug.DrawLine(ray.origin, boundary, Color.yellow, 60);
				offset = MathsExtensionMethods.CartesianOffsetFromReferencePoint(plane, boundary, referencePoint);
				// Bounds start empty on each call; every corner that hits widens them.
				minima.x = Mathf.Min (minima.x, offset.x);
				maxima.x = Mathf.Max (maxima.x, offset.x);
				minima.y = Mathf.Min (minima.y, offset.y);
				maxima.y = Mathf.Max (maxima.y, offset.y);
			}
			
			// top right
			ray.direction = rotation * topRight;
			if (plane.Raycast (ray, out hit))	
			{
				boundary = ray.GetPoint(hit);
				
				// project onto XZ plane
				UnityEngine.Debug.DrawLine(ray.origin, boundary, Color.yellow, 60);
				offset = MathsExtensionMethods.CartesianOffsetFromReferencePoint(plane, boundary, referencePoint);
				minima.x = Mathf.Min (minima.x, offset.x);
				maxima.x = Mathf.Max (maxima.x, offset.x);
				minima.y = Mathf.Min (minima.y, offset.y);
				maxima.y = Mathf.Max (maxima.y, offset.y);
			}
			
			// bottom left
			ray.direction = rotation * bottomLeft;
			if (plane.Raycast (ray, out hit))	
			{
				boundary = ray.GetPoint(hit);
				
				// project onto XZ plane
				UnityEngine.Debug.DrawLine(ray.origin, boundary, Color.yellow, 60);
				offset = MathsExtensionMethods.CartesianOffsetFromReferencePoint(plane, boundary, referencePoint);
				minima.x = Mathf.Min (minima.x, offset.x);
				maxima.x = Mathf.Max (maxima.x, offset.x);
				minima.y = Mathf.Min (minima.y, offset.y);
				maxima.y = Mathf.Max (maxima.y, offset.y);
			}
			
			// bottom right
			ray.direction = rotation * bottomRight;
			if (plane.Raycast (ray, out hit))	
			{
				boundary = ray.GetPoint(hit);
				
				// project onto XZ plane
				UnityEngine.Debug.DrawLine(ray.origin, boundary, Color.yellow, 60);
				offset = MathsExtensionMethods.CartesianOffsetFromReferencePoint(plane, boundary, referencePoint);
				minima.x = Mathf.Min (minima.x, offset.x);
				maxima.x = Mathf.Max (maxima.x, offset.x);
				minima.y = Mathf.Min (minima.y, offset.y);
				maxima.y = Mathf.Max (maxima.y, offset.y);
			}
		}

		#endregion
	}
}

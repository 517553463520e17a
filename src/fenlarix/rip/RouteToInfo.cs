using UnityEngine;

namespace fenlarix.rip
{
	/// <summary>
	/// Where a routed character is heading: the target pose, whether it may only walk, and whether
	/// the route is set at all.
	/// </summary>
	public struct RouteToInfo
	{
		public Vector3 position;
		public Quaternion rotation;
		public bool walkOnly;
		public bool isValid;
	}
}

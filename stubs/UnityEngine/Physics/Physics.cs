// Stand-in for UnityEngine's Physics queries (Unity engine): there is no physics world, so a query hits nothing
// unless whoever plays Unity's part feeds a hit (EngineLoop.SetRaycastHit), which then answers every raycast.
namespace UnityEngine
{
    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Vector2 textureCoord;
        public Transform transform => collider ? collider.transform : null;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;

        /// <summary>The fed hit, if any (cleared by EngineLoop.Reset).</summary>
        internal static RaycastHit? s_Fed;
        static Physics() { EngineLoop.Resetting += () => s_Fed = null; }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) => Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers);
        /// <summary>The fed hit when its collider's layer is in the mask (a hit without collider always counts).</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = s_Fed ?? default(RaycastHit);
            bool hit = s_Fed.HasValue && (!hitInfo.collider || (layerMask & (1 << hitInfo.collider.gameObject.layer)) != 0);
            if (!hit) hitInfo = default(RaycastHit);
            return hit;
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) => Raycast(new Ray(origin, direction), out hitInfo);
        /// <summary>The fed hit, if Raycast would report it, as the only hit.</summary>
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => Raycast(ray, out var hit, maxDistance, layerMask) ? new[] { hit } : new RaycastHit[0];
    }
}

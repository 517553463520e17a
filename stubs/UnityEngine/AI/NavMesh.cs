// Stand-in for UnityEngine.AI's NavMesh queries (Unity engine): every point is on the navmesh.
namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position;
        public Vector3 normal;
        public float distance;
        public bool hit;
    }

    public static class NavMesh
    {
        /// <summary>The point itself is on the navmesh.</summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition, normal = Vector3.up, hit = true };
            return true;
        }
    }
}

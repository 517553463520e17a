// Stand-in for UnityEngine.AI's NavMeshAgent (Unity engine): walks its transform straight to the destination each frame.
namespace UnityEngine.AI
{
    /// <summary>
    /// A path-less agent: the whole navmesh is the open world, so a path is a straight line. Each frame
    /// (EngineLoop.FrameUpdate) every live, enabled agent with a path that is not stopped moves toward
    /// its destination at speed until within stoppingDistance, facing its motion if updateRotation.
    /// </summary>
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float stoppingDistance;
        public float radius = 0.5f;
        public bool updateRotation = true;
        public bool isStopped;
        public Vector3 velocity;
        Vector3 dest;
        bool path;

        static NavMeshAgent() { EngineLoop.FrameUpdate += Tick; }

        static void Tick()
        {
            float dt = Time.deltaTime;
            foreach (var a in FindObjectsOfType<NavMeshAgent>())
                if (a && a.isActiveAndEnabled) a.Step(dt);
        }

        void Step(float dt)
        {
            if (!path || isStopped || dt <= 0f) { if (dt > 0f) velocity = Vector3.zero; return; }
            var pos = nextPosition;
            var to = dest - pos;
            float left = to.magnitude - stoppingDistance;
            if (left <= 1e-4f) { velocity = Vector3.zero; return; }
            var dir = to.normalized;
            float step = Mathf.Min(speed * dt, left);
            nextPosition = pos + dir * step;
            velocity = dir * (step / dt);
            var flat = new Vector3(dir.x, 0f, dir.z);
            if (updateRotation && flat.sqrMagnitude > 1e-8f) transform.rotation = Quaternion.LookRotation(flat);
        }

        /// <summary>The agent's position, which is its transform's.</summary>
        public Vector3 nextPosition { get => transform.position; set => transform.position = value; }

        public Vector3 destination { get => path ? dest : nextPosition; set => SetDestination(value); }
        public bool SetDestination(Vector3 target) { dest = target; path = true; return true; }
        public bool pathPending => false;
        public bool isOnNavMesh => isActiveAndEnabled;
        public float remainingDistance => path ? Vector3.Distance(nextPosition, dest) : 0f;
        public Vector3 desiredVelocity => path && !isStopped && remainingDistance > stoppingDistance ? (dest - nextPosition).normalized * speed : Vector3.zero;

        public void ResetPath() { path = false; velocity = Vector3.zero; }
        public bool Warp(Vector3 newPosition) { transform.position = newPosition; path = false; return true; }
    }

    public enum NavMeshObstacleShape { Capsule, Box }

    /// <summary>An obstacle's settings (nothing is carved).</summary>
    public class NavMeshObstacle : Behaviour
    {
        public NavMeshObstacleShape shape = NavMeshObstacleShape.Capsule;
        public bool carving;
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }
}

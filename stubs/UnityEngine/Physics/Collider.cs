// Stand-in for UnityEngine's colliders and Rigidbody (Unity engine): shapes and settings are kept; no physics solver runs.
using System;

namespace UnityEngine
{
    public sealed class PhysicMaterial : Object
    {
        public PhysicMaterial() { }
        public PhysicMaterial(string name) { this.name = name; }
    }

    /// <summary>A collider: its shape gives its world bounds (raycasts hit nothing).</summary>
    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool isTrigger;
        public PhysicMaterial sharedMaterial;
        public PhysicMaterial material { get => sharedMaterial; set => sharedMaterial = value; }

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }

        /// <summary>The shape's local centre and size (a point at the pivot for the base).</summary>
        internal virtual Bounds LocalBounds => new Bounds(Vector3.zero, Vector3.zero);

        /// <summary>The local shape placed by the transform (axis-aligned; rotation is ignored).</summary>
        public Bounds bounds
        {
            get
            {
                var b = LocalBounds; var s = transform.lossyScale;
                return new Bounds(transform.TransformPoint(b.center), new Vector3(Math.Abs(b.size.x * s.x), Math.Abs(b.size.y * s.y), Math.Abs(b.size.z * s.z)));
            }
        }

        /// <summary>The point of the bounds closest to position.</summary>
        public Vector3 ClosestPoint(Vector3 position)
        {
            var b = bounds; Vector3 lo = b.min, hi = b.max;
            return new Vector3(Mathf.Clamp(position.x, lo.x, hi.x), Mathf.Clamp(position.y, lo.y, hi.y), Mathf.Clamp(position.z, lo.z, hi.z));
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override Bounds LocalBounds => new Bounds(center, size);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal override Bounds LocalBounds => new Bounds(center, Vector3.one * (radius * 2f));
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        /// <summary>The axis of the height: 0 = x, 1 = y, 2 = z.</summary>
        public int direction = 1;
        internal override Bounds LocalBounds
        {
            get
            {
                float d = radius * 2f, h = Math.Max(height, d);
                return new Bounds(center, new Vector3(direction == 0 ? h : d, direction == 1 ? h : d, direction == 2 ? h : d));
            }
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        public bool convex;
        internal override Bounds LocalBounds => sharedMesh ? sharedMesh.bounds : base.LocalBounds;
    }

    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezePosition = 14,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezeRotation = 112, FreezeAll = 126
    }

    /// <summary>
    /// A body's settings and velocity. A torque changes the angular velocity at once (by the frame's
    /// deltaTime for Force/Acceleration); nothing integrates it into motion. MovePosition/MoveRotation
    /// set the transform.
    /// </summary>
    public class Rigidbody : Component
    {
        Vector3 angular;
        public bool isKinematic;
        public bool useGravity = true;
        public RigidbodyConstraints constraints;
        public float mass = 1f;
        public float maxAngularVelocity = 7f;

        public Vector3 angularVelocity { get => angular; set => angular = value.magnitude > maxAngularVelocity ? value.normalized * maxAngularVelocity : value; }
        public bool freezeRotation
        {
            get => (constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation;
            set => constraints = value ? constraints | RigidbodyConstraints.FreezeRotation : constraints & ~RigidbodyConstraints.FreezeRotation;
        }

        public void MovePosition(Vector3 position) => transform.position = position;
        public void MoveRotation(Quaternion rot) => transform.rotation = rot;

        /// <summary>Torque in local axes.</summary>
        public void AddRelativeTorque(float x, float y, float z, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            var t = transform.rotation * new Vector3(x, y, z);
            float k = mode == ForceMode.Force ? Time.deltaTime / mass : mode == ForceMode.Acceleration ? Time.deltaTime : mode == ForceMode.Impulse ? 1f / mass : 1f;
            angularVelocity = angular + t * k;
        }
    }
}

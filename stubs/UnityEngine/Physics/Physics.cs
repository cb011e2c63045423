// Stand-in for the Unity engine's physics (Physics, RaycastHit, Collider and its shapes, Rigidbody and its enums): bodies and colliders keep their settings, collider bounds are computed from shape and transform, nothing is simulated and a cast or overlap query hits nothing.
namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2
    }

    public enum RigidbodyInterpolation
    {
        None = 0,
        Interpolate = 1
    }

    public enum RigidbodyConstraints
    {
        None = 0,
        FreezeAll = 126
    }

    public enum CollisionDetectionMode
    {
        Discrete = 0,
        ContinuousDynamic = 2
    }

    /// <summary>What a cast hit; with nothing ever hit it stays empty.</summary>
    public struct RaycastHit
    {
        private Collider m_Collider;

        public Vector3 point { get; }
        public Vector3 normal { get; }
        public float distance { get; }
        public Collider collider { get { return m_Collider; } }
        public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
    }

    /// <summary>Scene queries against the colliders; there is no physics scene, so they hit nothing.</summary>
    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            return false;
        }

        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return false;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            return false;
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return new RaycastHit[0];
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            return false;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1)
        {
            return new Collider[0];
        }
    }

    /// <summary>Base of all colliders: an enabled flag and world-space bounds (a point at the transform for a shapeless collider).</summary>
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        public Bounds bounds { get { return WorldBounds(); } }

        public Vector3 ClosestPointOnBounds(Vector3 position)
        {
            return bounds.ClosestPoint(position);
        }

        /// <summary>Casts against this collider alone; there is no physics scene, so it hits nothing.</summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            return false;
        }

        internal virtual Bounds WorldBounds()
        {
            return new Bounds(transform.position, Vector3.zero);
        }

        /// <summary>The world-space box around a local box placed by the transform.</summary>
        internal Bounds TransformBounds(Vector3 center, Vector3 size)
        {
            Matrix4x4 toWorld = transform.localToWorldMatrix;
            Vector3 min = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
            Vector3 max = new Vector3(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);
            for (int corner = 0; corner < 8; corner++)
            {
                Vector3 offset = new Vector3((corner & 1) == 0 ? -0.5f : 0.5f, (corner & 2) == 0 ? -0.5f : 0.5f, (corner & 4) == 0 ? -0.5f : 0.5f);
                Vector3 p = toWorld.MultiplyPoint3x4(center + Vector3.Scale(size, offset));
                min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
                max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
            }
            return new Bounds((min + max) * 0.5f, max - min);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;

        internal override Bounds WorldBounds()
        {
            return TransformBounds(Vector3.zero, size);
        }
    }

    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;

        /// <summary>The sphere scaled by the transform's largest axis scale, as Unity does.</summary>
        internal override Bounds WorldBounds()
        {
            Matrix4x4 toWorld = transform.localToWorldMatrix;
            float scale = Mathf.Max(((Vector3)toWorld.GetColumn(0)).magnitude, Mathf.Max(((Vector3)toWorld.GetColumn(1)).magnitude, ((Vector3)toWorld.GetColumn(2)).magnitude));
            float worldRadius = radius * scale;
            return new Bounds(toWorld.MultiplyPoint3x4(Vector3.zero), new Vector3(worldRadius, worldRadius, worldRadius) * 2f);
        }
    }

    /// <summary>A capsule along the local y axis.</summary>
    public class CapsuleCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;

        internal override Bounds WorldBounds()
        {
            return TransformBounds(Vector3.zero, new Vector3(radius * 2f, Mathf.Max(height, radius * 2f), radius * 2f));
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        public bool convex { get; set; }

        internal override Bounds WorldBounds()
        {
            if (sharedMesh == null)
            {
                return base.WorldBounds();
            }
            Bounds local = sharedMesh.bounds;
            return TransformBounds(local.center, local.size);
        }
    }

    /// <summary>A physics body: keeps its settings and velocities; nothing is simulated, so forces change nothing but wake it.</summary>
    public sealed class Rigidbody : Component
    {
        private bool m_Sleeping;

        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public bool detectCollisions { get; set; } = true;
        public bool freezeRotation { get; set; }
        public RigidbodyInterpolation interpolation { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }
        public RigidbodyConstraints constraints { get; set; }
        public float sleepThreshold { get; set; } = 0.005f;
        public int solverIterations { get; set; } = 6;

        /// <summary>The body's position: its transform's.</summary>
        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            m_Sleeping = false;
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            m_Sleeping = false;
        }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            m_Sleeping = false;
        }

        public void Sleep()
        {
            m_Sleeping = true;
        }

        public bool IsSleeping()
        {
            return m_Sleeping;
        }
    }
}

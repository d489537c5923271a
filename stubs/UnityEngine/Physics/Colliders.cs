// Stand-in for Unity's colliders and Rigidbody. A collider gives the physics queries its shape in world
// space: a box or a sphere as it is, a capsule by its bounds. A Rigidbody only keeps its settings: the
// stand-in moves nothing.
using System;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public PhysicMaterial sharedMaterial { get; set; }

        /// <summary>The Rigidbody of this object or of the nearest parent that has one.</summary>
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        public Bounds bounds => Shape().bounds;

        public Vector3 ClosestPointOnBounds(Vector3 position) => bounds.ClosestPoint(position);

        /// <summary>
        /// Where the ray enters the collider within the distance; from inside, where it leaves, but only
        /// while Physics.queriesHitBackfaces is set.
        /// </summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            if (!Shape().RayRange(ray, out float enter, out float exit) || exit < 0f) return false;
            float distance = enter >= 0f ? enter : Physics.queriesHitBackfaces ? exit : -1f;
            if (distance < 0f || distance > maxDistance) return false;
            hitInfo = new RaycastHit { point = ray.GetPoint(distance), distance = distance, collider = this };
            return true;
        }

        internal virtual Shape Shape() => new PointShape(transform.position, 0f);

        internal Vector3 AbsScale
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override Shape Shape() =>
            new BoxShape(transform.TransformPoint(center), transform.rotation, Vector3.Scale(size * 0.5f, AbsScale));
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override Shape Shape()
        {
            Vector3 s = AbsScale;
            return new PointShape(transform.TransformPoint(center), radius * Math.Max(s.x, Math.Max(s.y, s.z)));
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        /// <summary>The axis of the capsule: 0 is X, 1 is Y, 2 is Z.</summary>
        public int direction { get; set; } = 1;

        /// <summary>The box that bounds the capsule's two end spheres.</summary>
        internal override Shape Shape()
        {
            Vector3 s = AbsScale, axis = direction == 0 ? Vector3.right : direction == 2 ? Vector3.forward : Vector3.up;
            float r = radius * Math.Max(s.x, Math.Max(s.y, s.z));
            float half = Math.Max(height * 0.5f * Vector3.Dot(s, axis) - r, 0f);
            Vector3 c = transform.TransformPoint(center), tip = transform.rotation * axis * half;
            Bounds b = new Bounds(c, Vector3.zero);
            b.Encapsulate(new Bounds(c + tip, Vector3.one * (2f * r)));
            b.Encapsulate(new Bounds(c - tip, Vector3.one * (2f * r)));
            return new BoxShape(b.center, Quaternion.identity, b.extents);
        }
    }

    /// <summary>A collider of a mesh's shape; the stand-in's queries test it by its bounds.</summary>
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }

        internal override Shape Shape()
        {
            if (sharedMesh == null) return base.Shape();
            Bounds world = transform.TransformBounds(sharedMesh.bounds);
            return new BoxShape(world.center, Quaternion.identity, world.extents);
        }
    }

    public enum CollisionDetectionMode
    {
        Discrete,
        Continuous,
        ContinuousDynamic,
        ContinuousSpeculative,
    }

    public enum RigidbodyInterpolation
    {
        None,
        Interpolate,
        Extrapolate,
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezePosition = FreezePositionX | FreezePositionY | FreezePositionZ,
        FreezeRotation = FreezeRotationX | FreezeRotationY | FreezeRotationZ,
        FreezeAll = FreezePosition | FreezeRotation,
    }

    public class Rigidbody : Component
    {
        public float mass { get; set; } = 1f;
        [Obsolete("drag has been renamed to linearDamping.")]
        public float drag { get; set; }
        [Obsolete("angularDrag has been renamed to angularDamping.")]
        public float angularDrag { get; set; } = 0.05f;
        public float maxAngularVelocity { get; set; } = 7f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }
        public RigidbodyInterpolation interpolation { get; set; }
        public RigidbodyConstraints constraints { get; set; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
    }
}

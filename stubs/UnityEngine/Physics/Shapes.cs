// The geometry under the stand-in's physics queries. Every shape is convex: a core (a point, a
// segment or an oriented box) grown by a radius, so a sphere is a point with a radius and a capsule a
// segment with one.
using System;

namespace UnityEngine
{
    internal abstract class Shape
    {
        public readonly float radius;

        protected Shape(float radius) { this.radius = radius; }

        public abstract Vector3 center { get; }
        public abstract Bounds bounds { get; }

        /// <summary>The point of the core nearest p.</summary>
        public abstract Vector3 Nearest(Vector3 p);

        public abstract Shape Moved(Vector3 offset);

        /// <summary>The distances along the ray at which it enters and leaves the shape; false if it misses.</summary>
        public virtual bool RayRange(Ray ray, out float enter, out float exit)
        {
            enter = exit = 0f;
            return false;
        }

        /// <summary>The point of the shape nearest p: p itself when it lies inside.</summary>
        public Vector3 Surface(Vector3 p)
        {
            Vector3 core = Nearest(p), away = p - core;
            float length = away.magnitude;
            return length <= radius ? p : core + away * (radius / length);
        }

        public static bool Overlap(Shape a, Shape b) => CoreDistance(a, b) <= a.radius + b.radius + 1e-6f;

        /// <summary>The gap between two cores; for two boxes only whether they meet (0) or not (infinity).</summary>
        static float CoreDistance(Shape a, Shape b)
        {
            if (a is PointShape p) return Vector3.Distance(p.center, b.Nearest(p.center));
            if (b is PointShape) return CoreDistance(b, a);
            if (a is SegmentShape s) return s.DistanceTo(b);
            if (b is SegmentShape) return CoreDistance(b, a);
            return ((BoxShape)a).Separated((BoxShape)b) ? float.PositiveInfinity : 0f;
        }
    }

    internal sealed class PointShape : Shape
    {
        readonly Vector3 m_Point;

        public PointShape(Vector3 point, float radius) : base(radius) { m_Point = point; }

        public override Vector3 center => m_Point;
        public override Bounds bounds => new Bounds(m_Point, Vector3.one * (2f * radius));
        public override Vector3 Nearest(Vector3 p) => m_Point;
        public override Shape Moved(Vector3 offset) => new PointShape(m_Point + offset, radius);

        public override bool RayRange(Ray ray, out float enter, out float exit)
        {
            Vector3 toCenter = m_Point - ray.origin;
            float along = Vector3.Dot(toCenter, ray.direction);
            float squared = radius * radius - (toCenter - ray.direction * along).sqrMagnitude;
            float half = squared >= 0f ? Mathf.Sqrt(squared) : 0f;
            enter = along - half;
            exit = along + half;
            return squared >= 0f;
        }
    }

    internal sealed class SegmentShape : Shape
    {
        readonly Vector3 m_A, m_B;

        public SegmentShape(Vector3 a, Vector3 b, float radius) : base(radius) { m_A = a; m_B = b; }

        public override Vector3 center => (m_A + m_B) * 0.5f;

        public override Bounds bounds
        {
            get
            {
                var b = new Bounds(m_A, Vector3.one * (2f * radius));
                b.Encapsulate(new Bounds(m_B, Vector3.one * (2f * radius)));
                return b;
            }
        }

        Vector3 At(float t) => m_A + (m_B - m_A) * t;

        public override Vector3 Nearest(Vector3 p)
        {
            Vector3 ab = m_B - m_A;
            float length = ab.sqrMagnitude;
            return length == 0f ? m_A : At(Mathf.Clamp01(Vector3.Dot(p - m_A, ab) / length));
        }

        public override Shape Moved(Vector3 offset) => new SegmentShape(m_A + offset, m_B + offset, radius);

        /// <summary>
        /// The distance from a point of the segment to a convex core is convex along the segment, so a
        /// ternary search finds its least value.
        /// </summary>
        public float DistanceTo(Shape other)
        {
            float Gap(float t) => Vector3.Distance(At(t), other.Nearest(At(t)));
            float lo = 0f, hi = 1f;
            for (int i = 0; i < 60; i++)
            {
                float t1 = lo + (hi - lo) / 3f, t2 = hi - (hi - lo) / 3f;
                if (Gap(t1) <= Gap(t2)) hi = t2;
                else lo = t1;
            }
            return Gap((lo + hi) * 0.5f);
        }
    }

    internal sealed class BoxShape : Shape
    {
        readonly Vector3 m_Center, m_Half;
        readonly Quaternion m_Rotation;

        public BoxShape(Vector3 center, Quaternion rotation, Vector3 halfExtents) : base(0f)
        {
            m_Center = center;
            m_Rotation = rotation;
            m_Half = halfExtents;
        }

        public override Vector3 center => m_Center;

        public override Bounds bounds
        {
            get
            {
                var b = new Bounds(m_Center, Vector3.zero);
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(m_Center + m_Rotation * new Vector3(
                        (i & 1) == 0 ? -m_Half.x : m_Half.x, (i & 2) == 0 ? -m_Half.y : m_Half.y, (i & 4) == 0 ? -m_Half.z : m_Half.z));
                return b;
            }
        }

        public override Vector3 Nearest(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(m_Rotation) * (p - m_Center);
            local = new Vector3(Mathf.Clamp(local.x, -m_Half.x, m_Half.x), Mathf.Clamp(local.y, -m_Half.y, m_Half.y), Mathf.Clamp(local.z, -m_Half.z, m_Half.z));
            return m_Center + m_Rotation * local;
        }

        public override Shape Moved(Vector3 offset) => new BoxShape(m_Center + offset, m_Rotation, m_Half);

        /// <summary>The slab method, in the box's own axes.</summary>
        public override bool RayRange(Ray ray, out float enter, out float exit)
        {
            Quaternion inverse = Quaternion.Inverse(m_Rotation);
            Vector3 origin = inverse * (ray.origin - m_Center), direction = inverse * ray.direction;
            enter = float.NegativeInfinity;
            exit = float.PositiveInfinity;
            for (int axis = 0; axis < 3; axis++)
            {
                float o = axis == 0 ? origin.x : axis == 1 ? origin.y : origin.z;
                float d = axis == 0 ? direction.x : axis == 1 ? direction.y : direction.z;
                float h = axis == 0 ? m_Half.x : axis == 1 ? m_Half.y : m_Half.z;
                if (Math.Abs(d) < 1e-9f)
                {
                    if (Math.Abs(o) > h) return false;
                    continue;
                }
                float t1 = (-h - o) / d, t2 = (h - o) / d;
                enter = Math.Max(enter, Math.Min(t1, t2));
                exit = Math.Min(exit, Math.Max(t1, t2));
            }
            return enter <= exit;
        }

        Vector3[] Axes() => new[] { m_Rotation * Vector3.right, m_Rotation * Vector3.up, m_Rotation * Vector3.forward };

        float Reach(Vector3[] axes, Vector3 direction) =>
            m_Half.x * Math.Abs(Vector3.Dot(axes[0], direction)) + m_Half.y * Math.Abs(Vector3.Dot(axes[1], direction)) +
            m_Half.z * Math.Abs(Vector3.Dot(axes[2], direction));

        /// <summary>Separating-axis test over the 15 axes of two oriented boxes.</summary>
        public bool Separated(BoxShape other)
        {
            Vector3[] mine = Axes(), theirs = other.Axes();
            Vector3 between = other.m_Center - m_Center;
            foreach (Vector3 a in mine)
                foreach (Vector3 axis in new[] { a, theirs[0], theirs[1], theirs[2], Vector3.Cross(a, theirs[0]), Vector3.Cross(a, theirs[1]), Vector3.Cross(a, theirs[2]) })
                {
                    if (axis.sqrMagnitude < 1e-10f) continue;
                    Vector3 n = axis.normalized;
                    if (Math.Abs(Vector3.Dot(between, n)) > Reach(mine, n) + other.Reach(theirs, n) + 1e-6f) return true;
                }
            return false;
        }
    }
}

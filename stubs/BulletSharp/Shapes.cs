// Stand-in for BulletSharp's collision shapes (sphere, box, convex hull). A shape keeps its size and scaling;
// each body that takes it gets its own Jitter2 shape of that size, since a Jitter2 shape belongs to one body.
// Inertia is Jitter2's, at the asked mass.
using System;
using System.Collections.Generic;
using BulletSharp.Math;
using J = Jitter2.Collision.Shapes;
using JMath = Jitter2.LinearMath;

namespace BulletSharp
{
    public abstract class CollisionShape : IDisposable
    {
        /// <summary>Multiplies the shape's size on each axis; read when a body takes the shape.</summary>
        public Vector3 LocalScaling { get; set; } = new Vector3(1f, 1f, 1f);

        internal abstract J.RigidBodyShape ToJitter();

        /// <summary>The diagonal of the inertia of a solid of this shape at the given mass.</summary>
        public Vector3 CalculateLocalInertia(float mass)
        {
            ToJitter().CalculateMassInertia(out JMath.JSymmetricMatrix inertia, out _, out float unitMass);
            float k = unitMass > 0f ? mass / unitMass : 0f;
            return new Vector3(inertia.M11 * k, inertia.M22 * k, inertia.M33 * k);
        }

        public void CalculateLocalInertia(float mass, out Vector3 inertia)
        {
            inertia = CalculateLocalInertia(mass);
        }

        /// <summary>Nothing to free: the Jitter2 shapes go with their bodies.</summary>
        public void Dispose()
        {
        }

        internal Vector3 AbsScaling => new Vector3(
            System.Math.Abs(LocalScaling.X), System.Math.Abs(LocalScaling.Y), System.Math.Abs(LocalScaling.Z));

        internal static JMath.JVector Scaled(Vector3 v, Vector3 s) => new JMath.JVector(v.X * s.X, v.Y * s.Y, v.Z * s.Z);
    }

    public class SphereShape : CollisionShape
    {
        private readonly float m_Radius;

        public SphereShape(float radius)
        {
            m_Radius = radius;
        }

        /// <summary>A sphere stays round: it takes the largest scaling.</summary>
        internal override J.RigidBodyShape ToJitter()
        {
            Vector3 s = AbsScaling;
            return new J.SphereShape(m_Radius * System.Math.Max(s.X, System.Math.Max(s.Y, s.Z)));
        }
    }

    public class BoxShape : CollisionShape
    {
        private readonly Vector3 m_HalfExtents;

        public BoxShape(Vector3 halfExtents)
        {
            m_HalfExtents = halfExtents;
        }

        /// <summary>Jitter2 needs no extra data for its box contacts.</summary>
        public void InitializePolyhedralFeatures()
        {
        }

        internal override J.RigidBodyShape ToJitter() => new J.BoxShape(Scaled(m_HalfExtents * 2f, AbsScaling));
    }

    /// <summary>The convex hull of the added points, as Jitter2's point cloud shape.</summary>
    public class ConvexHullShape : CollisionShape
    {
        private readonly List<Vector3> m_Points = new List<Vector3>();

        public void AddPoint(Vector3 point)
        {
            m_Points.Add(point);
        }

        /// <summary>Jitter2 needs no extra data for its hull contacts.</summary>
        public void InitializePolyhedralFeatures()
        {
        }

        internal override J.RigidBodyShape ToJitter() => new J.PointCloudShape(m_Points.ConvertAll(p => Scaled(p, LocalScaling)));
    }
}

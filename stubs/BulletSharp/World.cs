// Stand-in for BulletSharp's dynamics world: the world, its set-up objects, collision objects and rigid bodies,
// and the ray test. The dynamics are handed on to a Jitter2 world: a body is a Jitter2 body while it is in a world
// (mass 0 makes it static), and keeps its last transform when taken out. The ray test asks each body's Jitter2
// shapes for the point where the segment enters them; a shape that holds the segment's start is not hit.
using System;
using System.Collections.Generic;
using BulletSharp.Math;
using J = Jitter2;
using JDyn = Jitter2.Dynamics;
using JMath = Jitter2.LinearMath;

namespace BulletSharp
{
    public enum ActivationState
    {
        ActiveTag = 1,
        IslandSleeping,
        DisableDeactivation,
    }

    [Flags]
    public enum CollisionFlags
    {
        None = 0,
        KinematicObject = 1,
    }

    /// <summary>The collision set-up objects: Jitter2 chooses its own, so these hold nothing.</summary>
    public class CollisionConfiguration : IDisposable
    {
        public void Dispose()
        {
        }
    }

    public class DefaultCollisionConfiguration : CollisionConfiguration
    {
    }

    public class CollisionDispatcher : IDisposable
    {
        public CollisionDispatcher(CollisionConfiguration configuration)
        {
        }

        public void Dispose()
        {
        }
    }

    public class BroadphaseInterface : IDisposable
    {
        public void Dispose()
        {
        }
    }

    public class DbvtBroadphase : BroadphaseInterface
    {
    }

    public class ConstraintSolver
    {
    }

    public class TypedConstraint : IDisposable
    {
        public void Dispose()
        {
        }
    }

    public abstract class MotionState : IDisposable
    {
        internal Matrix StartTransform;

        public void Dispose()
        {
        }
    }

    /// <summary>Gives a new body its start transform.</summary>
    public class DefaultMotionState : MotionState
    {
        public DefaultMotionState(Matrix startTransform)
        {
            StartTransform = startTransform;
        }
    }

    public class RigidBodyConstructionInfo : IDisposable
    {
        internal readonly float Mass;
        internal readonly CollisionShape Shape;
        internal readonly Vector3 LocalInertia;

        public RigidBodyConstructionInfo(float mass, MotionState motionState, CollisionShape shape, Vector3 localInertia)
        {
            Mass = mass;
            MotionState = motionState;
            Shape = shape;
            LocalInertia = localInertia;
        }

        public MotionState MotionState { get; set; }

        public void Dispose()
        {
        }
    }

    public class CollisionObject : IDisposable
    {
        internal JDyn.RigidBody m_Body;
        private Matrix m_Transform = Matrix.Identity;
        private ActivationState m_State = ActivationState.ActiveTag;
        private CollisionFlags m_Flags;
        private float m_Friction = 0.5f;

        public object UserObject { get; set; }

        /// <summary>The body's pose: Jitter2's while in a world, else the last one set or left.</summary>
        public Matrix WorldTransform
        {
            get
            {
                if (m_Body == null) return m_Transform;
                JMath.JVector p = m_Body.Position;
                JMath.JQuaternion q = m_Body.Orientation;
                return new Matrix { Origin = new Vector3(p.X, p.Y, p.Z), Rotation = new Quaternion(q.X, q.Y, q.Z, q.W) };
            }
            set
            {
                m_Transform = value;
                if (m_Body == null) return;
                m_Body.Position = ToJitter(value.Origin);
                m_Body.Orientation = new JMath.JQuaternion(value.Rotation.X, value.Rotation.Y, value.Rotation.Z, value.Rotation.W);
            }
        }

        /// <summary>A body that has come to rest in its world sleeps; setting ActiveTag wakes it.</summary>
        public ActivationState ActivationState
        {
            get { return m_Body != null && !m_Body.IsActive ? ActivationState.IslandSleeping : m_State; }
            set
            {
                m_State = value;
                if (m_Body != null && value != ActivationState.IslandSleeping) Wake();
            }
        }

        /// <summary>A kinematic object moves only as it is set; the simulation does not push it.</summary>
        public CollisionFlags CollisionFlags
        {
            get { return m_Flags; }
            set
            {
                m_Flags = value;
                if (m_Body != null && (value & CollisionFlags.KinematicObject) != 0) m_Body.MotionType = JDyn.MotionType.Kinematic;
            }
        }

        public float Friction
        {
            get { return m_Friction; }
            set
            {
                m_Friction = value;
                if (m_Body != null) m_Body.Friction = value;
            }
        }

        /// <summary>Wakes a moving body; DisableDeactivation keeps it from sleeping again.</summary>
        internal void Wake()
        {
            if (m_Body.MotionType == JDyn.MotionType.Static) return;
            if (m_State == ActivationState.DisableDeactivation) m_Body.DeactivationTime = TimeSpan.MaxValue;
            m_Body.SetActivationState(true);
        }

        internal virtual void Attach(J.World world)
        {
        }

        internal void Detach()
        {
            if (m_Body == null) return;
            m_Transform = WorldTransform;
            m_Body.World.Remove(m_Body);
            m_Body = null;
        }

        /// <summary>Nothing to free: the Jitter2 body goes when it leaves its world.</summary>
        public void Dispose()
        {
        }

        internal static JMath.JVector ToJitter(Vector3 v) => new JMath.JVector(v.X, v.Y, v.Z);
    }

    public class RigidBody : CollisionObject
    {
        private readonly float m_Mass;
        private readonly CollisionShape m_Shape;
        private readonly Vector3 m_Inertia;

        public RigidBody(RigidBodyConstructionInfo info)
        {
            m_Mass = info.Mass;
            m_Shape = info.Shape;
            m_Inertia = info.LocalInertia;
            MotionState = info.MotionState;
            WorldTransform = MotionState != null ? MotionState.StartTransform : Matrix.Identity;
        }

        public MotionState MotionState { get; }

        /// <summary>The shapes are centred on the body's origin, so this moves the body.</summary>
        public Matrix CenterOfMassTransform
        {
            set { WorldTransform = value; }
        }

        public Vector3 LinearVelocity
        {
            set { if (m_Body != null) m_Body.Velocity = ToJitter(value); }
        }

        public void ClearForces()
        {
            if (m_Body == null) return;
            m_Body.Force = JMath.JVector.Zero;
            m_Body.Torque = JMath.JVector.Zero;
        }

        public void ApplyCentralImpulse(Vector3 impulse)
        {
            if (m_Body == null) return;
            JMath.JVector j = ToJitter(impulse);
            m_Body.ApplyImpulse(in j, true);
        }

        /// <summary>
        /// Makes the Jitter2 body: static at mass 0, else dynamic with the given mass and inertia (an axis of
        /// zero inertia does not turn).
        /// </summary>
        internal override void Attach(J.World world)
        {
            Matrix pose = WorldTransform;
            m_Body = world.CreateRigidBody();
            m_Body.AddShape(m_Shape.ToJitter());
            if (m_Mass == 0f)
            {
                m_Body.MotionType = JDyn.MotionType.Static;
            }
            else
            {
                var inverse = new JMath.JSymmetricMatrix(Inv(m_Inertia.X), 0f, 0f, Inv(m_Inertia.Y), 0f, Inv(m_Inertia.Z));
                m_Body.SetMassInertia(in inverse, 1f / m_Mass, true);
            }
            WorldTransform = pose;
            Friction = Friction;
            CollisionFlags = CollisionFlags;
            Wake();
        }

        private static float Inv(float x) => x == 0f ? 0f : 1f / x;
    }

    public abstract class RayResultCallback
    {
        internal abstract void AddHit(CollisionObject obj, float fraction, Vector3 normal, Vector3 point);
    }

    /// <summary>Every hit along the ray, in the order the world's bodies were added.</summary>
    public class AllHitsRayResultCallback : RayResultCallback
    {
        public AllHitsRayResultCallback(Vector3 rayFromWorld, Vector3 rayToWorld)
        {
            RayFromWorld = rayFromWorld;
            RayToWorld = rayToWorld;
        }

        public Vector3 RayFromWorld { get; set; }
        public Vector3 RayToWorld { get; set; }
        public List<CollisionObject> CollisionObjects { get; } = new List<CollisionObject>();
        public List<float> HitFractions { get; } = new List<float>();
        public List<Vector3> HitNormalWorld { get; } = new List<Vector3>();
        public List<Vector3> HitPointWorld { get; } = new List<Vector3>();

        internal override void AddHit(CollisionObject obj, float fraction, Vector3 normal, Vector3 point)
        {
            CollisionObjects.Add(obj);
            HitFractions.Add(fraction);
            HitNormalWorld.Add(normal);
            HitPointWorld.Add(point);
        }
    }

    public abstract class DynamicsWorld : IDisposable
    {
        private readonly J.World m_World = new J.World();
        private readonly List<CollisionObject> m_Objects = new List<CollisionObject>();

        public int NumCollisionObjects => m_Objects.Count;
        public IReadOnlyList<CollisionObject> CollisionObjectArray => m_Objects;

        /// <summary>No caller adds a constraint, so the world holds none.</summary>
        public int NumConstraints => 0;

        public TypedConstraint GetConstraint(int index) => throw new ArgumentOutOfRangeException(nameof(index));

        public void RemoveConstraint(TypedConstraint constraint)
        {
        }

        public void SetGravity(ref Vector3 gravity)
        {
            m_World.Gravity = CollisionObject.ToJitter(gravity);
        }

        public void AddRigidBody(RigidBody body)
        {
            if (m_Objects.Contains(body)) return;
            body.Attach(m_World);
            m_Objects.Add(body);
        }

        public void RemoveCollisionObject(CollisionObject obj)
        {
            if (obj == null || !m_Objects.Remove(obj)) return;
            obj.Detach();
        }

        /// <summary>Advances the world by timeStep, in Jitter2 steps of at most 1/60 s.</summary>
        public int StepSimulation(float timeStep)
        {
            int steps = (int)System.Math.Ceiling(timeStep * 60f - 1e-4f);
            for (int i = 0; i < steps; i++) m_World.Step(timeStep / steps, false);
            return steps;
        }

        /// <summary>Reports where the segment from-to enters each body's shapes, as a fraction of the segment.</summary>
        public void RayTest(Vector3 rayFromWorld, Vector3 rayToWorld, RayResultCallback resultCallback)
        {
            JMath.JVector from = CollisionObject.ToJitter(rayFromWorld), dir = CollisionObject.ToJitter(rayToWorld - rayFromWorld);
            if (dir.X == 0f && dir.Y == 0f && dir.Z == 0f) return;
            foreach (CollisionObject obj in m_Objects)
            {
                foreach (var shape in obj.m_Body.Shapes)
                {
                    if (!shape.RayCast(in from, in dir, out JMath.JVector n, out float lambda) || lambda > 1f) continue;
                    if (n.X == 0f && n.Y == 0f && n.Z == 0f) continue;
                    Vector3 point = rayFromWorld + (rayToWorld - rayFromWorld) * lambda;
                    resultCallback.AddHit(obj, lambda, new Vector3(n.X, n.Y, n.Z), point);
                    break;
                }
            }
        }

        public void Dispose()
        {
            foreach (CollisionObject obj in m_Objects) obj.Detach();
            m_Objects.Clear();
            m_World.Dispose();
        }
    }

    public class DiscreteDynamicsWorld : DynamicsWorld
    {
        /// <summary>Jitter2 makes its own dispatcher, broadphase and solver, so the arguments are not used.</summary>
        public DiscreteDynamicsWorld(CollisionDispatcher dispatcher, BroadphaseInterface pairCache, ConstraintSolver constraintSolver,
            CollisionConfiguration collisionConfiguration)
        {
        }
    }
}

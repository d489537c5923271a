// Stand-in for UnityEngine.Physics: overlap and cast queries against the enabled colliders of active
// objects on the layers of the mask (triggers included), and the trigger messages that the player loop
// raises at each fixed step. It solves no dynamics.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Physics
    {
        static readonly HashSet<(Collider, Collider)> s_Touching = new HashSet<(Collider, Collider)>();

        public static bool queriesHitBackfaces { get; set; }

        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask) =>
            Overlap(new BoxShape(center, orientation, halfExtents), layerMask);

        public static int OverlapBoxNonAlloc(Vector3 center, Vector3 halfExtents, Collider[] results, Quaternion orientation, int layerMask) =>
            Fill(OverlapBox(center, halfExtents, orientation, layerMask), results);

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) =>
            Overlap(new PointShape(position, radius), layerMask);

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask) =>
            Fill(OverlapSphere(position, radius, layerMask), results);

        public static Collider[] OverlapCapsule(Vector3 point0, Vector3 point1, float radius, int layerMask) =>
            Overlap(new SegmentShape(point0, point1, radius), layerMask);

        public static int OverlapCapsuleNonAlloc(Vector3 point0, Vector3 point1, float radius, Collider[] results, int layerMask) =>
            Fill(OverlapCapsule(point0, point1, radius, layerMask), results);

        public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo, Quaternion orientation, float maxDistance, int layerMask) =>
            Cast(new BoxShape(center, orientation, halfExtents), direction, out hitInfo, maxDistance, layerMask);

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) =>
            Cast(new PointShape(origin, radius), direction, out hitInfo, maxDistance, layerMask);

        public static bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) =>
            Cast(new SegmentShape(point1, point2, radius), direction, out hitInfo, maxDistance, layerMask);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = ~0)
        {
            hitInfo = RaycastAll(new Ray(origin, direction), maxDistance, layerMask).OrderBy(h => h.distance).FirstOrDefault();
            return hitInfo.collider != null;
        }

        /// <summary>Every collider the ray enters within the distance, in no set order; one it starts inside is not hit.</summary>
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = ~0)
        {
            var hits = new List<RaycastHit>();
            foreach (Collider c in Colliders(layerMask))
                if (c.Shape().RayRange(ray, out float enter, out _) && enter >= 0f && enter <= maxDistance)
                    hits.Add(new RaycastHit { point = ray.GetPoint(enter), distance = enter, collider = c });
            return hits.ToArray();
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = ~0) =>
            RaycastAll(new Ray(origin, direction), maxDistance, layerMask);

        static IEnumerable<Collider> Colliders(int layerMask) =>
            PlayerLoop.SceneObjects().Where(go => go.activeInHierarchy && (layerMask & (1 << go.layer)) != 0)
                .SelectMany(go => go.m_Components.OfType<Collider>()).Where(c => c.enabled);

        static Collider[] Overlap(Shape shape, int layerMask) => Colliders(layerMask).Where(c => Shape.Overlap(shape, c.Shape())).ToArray();

        static int Fill(Collider[] found, Collider[] results)
        {
            int count = Math.Min(found.Length, results.Length);
            Array.Copy(found, results, count);
            return count;
        }

        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = ~0) =>
            CastAll(new PointShape(origin, radius), direction, maxDistance, layerMask);

        public static RaycastHit[] BoxCastAll(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation, float maxDistance = float.PositiveInfinity, int layerMask = ~0) =>
            CastAll(new BoxShape(center, orientation, halfExtents), direction, maxDistance, layerMask);

        /// <summary>Every collider that the swept shape meets; one it overlaps at the start is hit at distance 0.</summary>
        static RaycastHit[] CastAll(Shape shape, Vector3 direction, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            Vector3 dir = direction.normalized;
            foreach (Collider c in Colliders(layerMask))
            {
                Shape target = c.Shape();
                if (Shape.Overlap(shape, target)) hits.Add(new RaycastHit { point = Vector3.zero, distance = 0f, collider = c });
                else if (Sweep(shape, dir, maxDistance, c, target) is RaycastHit hit) hits.Add(hit);
            }
            return hits.ToArray();
        }

        /// <summary>The nearest collider that the shape meets when swept along the direction (see Sweep).</summary>
        static bool Cast(Shape shape, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            Vector3 dir = direction.normalized;
            foreach (Collider c in Colliders(layerMask))
            {
                Shape target = c.Shape();
                if (!Shape.Overlap(shape, target) && Sweep(shape, dir, maxDistance, c, target) is RaycastHit hit && (hitInfo.collider == null || hit.distance < hitInfo.distance))
                    hitInfo = hit;
            }
            return hitInfo.collider != null;
        }

        /// <summary>
        /// Where the shape, swept along the unit direction for 1 km at most, first meets the collider of the
        /// target shape: found in 64 steps and then by halving. As in Unity, casts leave out a collider that the shape overlaps
        /// at its start.
        /// </summary>
        static RaycastHit? Sweep(Shape shape, Vector3 dir, float maxDistance, Collider c, Shape target)
        {
            if (dir == Vector3.zero) return null;
            const int steps = 64;
            float reach = Math.Min(maxDistance, 1000f), clear = 0f, touch = -1f;
            for (int i = 1; i <= steps && touch < 0f; i++)
            {
                float t = reach * i / steps;
                if (Shape.Overlap(shape.Moved(dir * t), target)) touch = t;
                else clear = t;
            }
            if (touch < 0f) return null;
            for (int i = 0; i < 30; i++)
            {
                float mid = (clear + touch) * 0.5f;
                if (Shape.Overlap(shape.Moved(dir * mid), target)) touch = mid;
                else clear = mid;
            }
            Shape moved = shape.Moved(dir * touch);
            return new RaycastHit { point = target.Surface(moved.Nearest(target.center)), distance = touch, collider = c };
        }

        /// <summary>
        /// One fixed step's trigger messages, to both objects of each pair: OnTriggerEnter when a
        /// trigger starts to overlap another collider, OnTriggerStay while it goes on, OnTriggerExit when
        /// they move apart (as in Unity, not when one is disabled or destroyed). A pair counts only where
        /// the two colliders have different Rigidbodies: at least one has one, and they are not parts of
        /// one body.
        /// </summary>
        internal static void RaiseTriggers()
        {
            var colliders = Colliders(~0).ToList();
            var touching = new List<(Collider, Collider)>();
            var shapes = new Shape[colliders.Count];
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if ((a.isTrigger || b.isTrigger) && a.attachedRigidbody != b.attachedRigidbody && Shape.Overlap(shapes[i] ??= a.Shape(), shapes[j] ??= b.Shape()))
                        touching.Add(a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a));
                }
            foreach (var pair in touching)
                Message(pair, s_Touching.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
            foreach (var pair in s_Touching.Where(p => !touching.Contains(p) && colliders.Contains(p.Item1) && colliders.Contains(p.Item2)).ToList())
                Message(pair, "OnTriggerExit");
            s_Touching.Clear();
            s_Touching.UnionWith(touching);
        }

        static void Message((Collider a, Collider b) pair, string message)
        {
            if (pair.a && pair.b) PlayerLoop.Send(pair.a.gameObject, message, pair.b);
            if (pair.a && pair.b) PlayerLoop.Send(pair.b.gameObject, message, pair.a);
        }
    }
}

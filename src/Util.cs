using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VLabGeneralAbility.Constant;

namespace VLabGeneralAbility
{
    /// <summary>Small helpers over arrays of hits and over lab objects.</summary>
    public static class Util
    {
        public static T[] FilterObjects<T>(T[] items, Func<T, bool> keep)
        {
            return items.Where(keep).ToArray();
        }

        public static TResult[] PickObjects<T, TResult>(T[] items, Func<T, TResult> pick)
        {
            return items.Select(pick).ToArray();
        }

        /// <summary>The count least items by the comparison, least first.</summary>
        public static T[] LessObjects<T>(T[] items, int count, Comparison<T> compare)
        {
            var sorted = new List<T>(items);
            sorted.Sort(compare);
            return sorted.Take(count).ToArray();
        }

        /// <summary>The lab material of the object, on it or on the nearest parent that has one.</summary>
        public static T GetLabMaterial<T>(GameObject go) where T : MaterialNode
        {
            return go.GetComponentInParent<T>();
        }

        /// <summary>Puts a transform at its parent's origin, unturned and unscaled.</summary>
        public static void NormalTransform(Transform transform)
        {
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;
        }

        public static T GetOrAddComponent<T>(GameObject gameObject) where T : Component
        {
            return gameObject.GetOrAddComponent<T>();
        }

        /// <summary>The box around the renderers of the root and its children; empty at the root's position if there are none.</summary>
        public static Bounds CaculateBounds(Transform root)
        {
            return Encapsulate(root, root.GetComponentsInChildren<Renderer>().Select(r => r.bounds));
        }

        /// <summary>The box around the colliders of the root and its children; empty at the root's position if there are none.</summary>
        public static Bounds CaculateColliderBounds(Transform root)
        {
            return Encapsulate(root, root.GetComponentsInChildren<Collider>().Select(c => c.bounds));
        }

        static Bounds Encapsulate(Transform root, IEnumerable<Bounds> boxes)
        {
            Bounds[] all = boxes.ToArray();
            if (all.Length == 0) return new Bounds(root.position, Vector3.zero);
            Bounds total = all[0];
            foreach (Bounds box in all) total.Encapsulate(box);
            return total;
        }

        public static class Math
        {
            /// <summary>The unit vector of an own axis: X right, Y up, Z forward.</summary>
            public static Vector3 Axis2Direction(AxisType axis)
            {
                return axis == AxisType.X ? Vector3.right : axis == AxisType.Y ? Vector3.up : Vector3.forward;
            }

            /// <summary>The transform's own axis in world space.</summary>
            public static Vector3 Axis2WorldDirection(AxisType axis, Transform transform)
            {
                return transform.TransformDirection(Axis2Direction(axis));
            }

            /// <summary>
            /// The frame of a turning axis: { normal, side, front }, front the next axis (X to Y, Y to Z, Z to X).
            /// A turn about the normal carries front toward -side: for Y, { up, left, forward }.
            /// </summary>
            public static Vector3[] GetTangentSpace(AxisType axis)
            {
                Vector3 normal = Axis2Direction(axis);
                Vector3 front = Axis2Direction((AxisType)(((int)axis + 1) % 3));
                return new[] { normal, Vector3.Cross(front, normal), front };
            }

            /// <summary>Where the ray's line meets the plane (behind the origin too).</summary>
            public static Vector3 RayPointOnPlane(Plane plane, Ray ray)
            {
                float t = -(Vector3.Dot(plane.normal, ray.origin) + plane.distance) / Vector3.Dot(plane.normal, ray.direction);
                return ray.GetPoint(t);
            }

            /// <summary>The angle from one direction to another, -180..180 degrees: negative when to leans away from side.</summary>
            public static float SignedAngle(Vector3 from, Vector3 to, Vector3 side)
            {
                return Vector3.Angle(from, to) * (Vector3.Dot(to, side) < 0 ? -1 : 1);
            }

            /// <summary>Whether the angle lies from start up to end, angles taken round the circle (360 apart are one).</summary>
            public static bool CheckAngleInRange(float angle, float start, float end)
            {
                return ((angle - start) % 360 + 360) % 360 <= end - start;
            }
        }

        public static class Debug
        {
            /// <summary>Draws, in the editor, a circle of the given screen radius around a screen point at its depth.</summary>
            public static void DrawScreenCircle(Camera camera, Vector3 screenCenter, float radius, int segments)
            {
                Vector3 Around(int i)
                {
                    float angle = i * 2 * Mathf.PI / segments;
                    return camera.ScreenToWorldPoint(screenCenter + new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0) * radius);
                }

                for (int i = 0; i < segments; i++)
                {
                    UnityEngine.Debug.DrawLine(Around(i), Around(i + 1), Color.green);
                }
            }
        }
    }
}

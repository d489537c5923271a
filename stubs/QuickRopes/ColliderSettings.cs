// Stand-in for QuickRopes' ColliderSettings, with the maker's Direction names: the collider each link
// gets, a sphere, a box or a capsule, with its physic material.
using UnityEngine;

namespace PicoGames.QuickRopes
{
    public class ColliderSettings
    {
        /// <summary>The axis of a capsule, as CapsuleCollider.direction counts them.</summary>
        public enum Direction
        {
            X,
            Y,
            Z
        }

        public QuickRope.ColliderType type = QuickRope.ColliderType.Sphere;
        public Vector3 center;
        public float radius = 0.5f;
        public Vector3 size = Vector3.one;
        public float height = 2f;
        public Direction direction = Direction.Y;
        public PhysicMaterial physicsMaterial;

        internal void AddTo(GameObject link)
        {
            Collider collider;
            if (type == QuickRope.ColliderType.Box)
            {
                var box = link.AddComponent<BoxCollider>();
                box.center = center;
                box.size = size;
                collider = box;
            }
            else if (type == QuickRope.ColliderType.Capsule)
            {
                var capsule = link.AddComponent<CapsuleCollider>();
                capsule.center = center;
                capsule.radius = radius;
                capsule.height = height;
                capsule.direction = (int)direction;
                collider = capsule;
            }
            else
            {
                var sphere = link.AddComponent<SphereCollider>();
                sphere.center = center;
                sphere.radius = radius;
                collider = sphere;
            }
            collider.sharedMaterial = physicsMaterial;
        }
    }
}

/*
 * Draws an editor wire box around the bounds that Util computes for this transform, using the
 * collider-based variant when useCollider is set; offset is added to the box size, not its centre.
 */
using UnityEngine;

namespace VLabGeneralAbility
{
    public class BoundGimos : MonoBehaviour
    {
        public Vector3 offset;
        public bool useCollider = false;
        void OnDrawGizmos()
        {
            if (!useCollider)
            {
                Bounds bounds = Util.CaculateBounds(transform);
                Gizmos.DrawWireCube(bounds.center, bounds.size + offset);
            }
            else
            {
                Bounds bounds = Util.CaculateColliderBounds(transform);
                Gizmos.DrawWireCube(bounds.center, bounds.size + offset);
            }
        }
    }

}

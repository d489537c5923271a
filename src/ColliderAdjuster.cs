/*
 * Temporarily grows the Collider on its own GameObject and later shrinks it back. AdjustExntends
 * sets the amount, TakeEffect adds it, and Restore subtracts it. The stored amount is locked while
 * the change is in effect, so Restore removes the same amount that TakeEffect added.
 */
using UnityEngine;

namespace VLabGeneralAbility
{
    /// <summary>
    /// 用于动态调整碰撞器尺寸
    /// </summary>
    public class ColliderAdjuster : MonoBehaviour
    {
        private Collider adjustCollider;
        private Vector3 adjustExtends = Vector3.zero;
        private bool bInEffect = false;

        public Vector3 AdjustExntends
        {
            get { return adjustExtends; }
            set
            {
                // Writes are ignored between TakeEffect and Restore so the two calls stay
                // symmetric.
                if (!bInEffect)
                {
                    adjustExtends = value;
                }
            }
        }

        void Start()
        {
            // The collider is captured once in Start; until then, or if the object has no
            // collider, TakeEffect and Restore change nothing.
            adjustCollider = this.gameObject.GetComponent<Collider>();
        }

        public void TakeEffect()
        {
            // An inactive GameObject is skipped without setting bInEffect, so its collider keeps
            // its size.
            if (!this.gameObject.activeSelf)
            {
                return;
            }
            if (null == adjustCollider)
            {
                return;
            }
            bInEffect = true;
            if (adjustCollider is BoxCollider)
            {
                BoxCollider boxCollider = adjustCollider as BoxCollider;
                // Size is the full box width, so adding e moves each face out by e/2.
                boxCollider.size += adjustExtends;
            }
            else if (adjustCollider is SphereCollider)
            {
                SphereCollider sphereCollider = adjustCollider as SphereCollider;
                // The sphere radius grows by the largest component: extents (0.1, 0.3, 0.2) add
                // 0.3.
                sphereCollider.radius += Mathf.Max(adjustExtends.x, adjustExtends.y, adjustExtends.z);
            }
            else if (adjustCollider is CapsuleCollider)
            {
                CapsuleCollider capsuleCollider = adjustCollider as CapsuleCollider;
                float maxValue = Mathf.Max(adjustExtends.x, adjustExtends.y, adjustExtends.z);
                // Height includes both caps, so adding twice the radius growth keeps the straight
                // middle part (height minus 2 * radius) the same length.
                capsuleCollider.height += maxValue * 2f;
                capsuleCollider.radius += maxValue;
            }
            else
            {
                Debug.Log("[ColliderAdjuster] unspported collider type:" + adjustCollider.GetType().Name);
            }
        }

        public void Restore()
        {
            if (!this.gameObject.activeSelf)
            {
                return;
            }
            if (null == adjustCollider)
            {
                return;
            }
            bInEffect = false;

            if (adjustCollider is BoxCollider)
            {
                BoxCollider boxCollider = adjustCollider as BoxCollider;
                boxCollider.size -= adjustExtends;
            }
            else if (adjustCollider is SphereCollider)
            {
                SphereCollider sphereCollider = adjustCollider as SphereCollider;
                sphereCollider.radius -= Mathf.Max(adjustExtends.x, adjustExtends.y, adjustExtends.z);
            }
            else if (adjustCollider is CapsuleCollider)
            {
                CapsuleCollider capsuleCollider = adjustCollider as CapsuleCollider;
                float maxValue = Mathf.Max(adjustExtends.x, adjustExtends.y, adjustExtends.z);
                capsuleCollider.height -= maxValue * 2f;
                capsuleCollider.radius -= maxValue;
            }
            else
            {
                Debug.Log("[ColliderAdjuster] unspported collider type:" + adjustCollider.GetType().Name);
            }
        }

    }
}

/*
 * Casts a ray through every collider in a layer mask. For each hit object that carries a
 * RaycastInfo component, it passes the hit point to that component and then hands its EntityID,
 * Path and hit point to one optional callback. SetInspectionAction replaces the callback each time
 * it is called, so only the last action set receives results.
 */
using System;
using UnityEngine;

namespace VLabGeneralAbility
{
    /// <summary>
    /// 射线检视处理类
    /// </summary>
    public class RaycastInspection : MonoBehaviour, IRaycastInspectionInterface
    {
        /// <summary>
        /// 射线检视回调
        /// </summary>
        private Action<int, string, Vector3> OnInspection = null;
        /// <summary>
        /// 缓存射线信息
        /// </summary>
        private RaycastInfo rayInfo = null;

        public void SetInspectionAction(Action<int, string, Vector3> act)
        {
            OnInspection = act;
        }

        /// <summary>
        /// 射线检视测试
        /// </summary>
        /// <param name="origin">起点位置</param>
        /// <param name="direction">方向</param>
        /// <param name="maxDistance">最大射线距离</param>
        /// <param name="layerMask">被检视射线碰撞LayerMask</param>
        public void RaycastTest(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            // RaycastAll returns every hit, not just the nearest, and does not sort them by
            // distance, so callbacks arrive in array order.
            var hits = Physics.RaycastAll(origin, direction, maxDistance, layerMask);
            if (null != hits)
            {
                foreach (var hit in hits)
                {
                    if (null != hit.collider.gameObject)
                    {
                        // rayInfo is overwritten on each hit, so after the loop it holds the last
                        // hit's component, or null.
                        rayInfo = hit.collider.gameObject.GetComponent<RaycastInfo>();
#pragma warning disable CS0252
                        if (rayInfo != null)
                        {
                            rayInfo.RaycastInfoCallback(hit.point);
                            if (OnInspection != null)
                            {
                                OnInspection(rayInfo.EntityID, rayInfo.Path, hit.point);
                            }
                        }
#pragma warning restore CS0252
                    }
                }
            }
        }

    }
}

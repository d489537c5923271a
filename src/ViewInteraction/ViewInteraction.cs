/*
 * Picks interactive entities under the mouse. Each static query casts a ray, a box or a sphere
 * along the camera ray through the mouse position. CheckTag then turns the hits into entity IDs.
 * An object counts when the collider hit, or one of its parents, carries an InteractionObj; its ID
 * comes from that component's Create call. An optional tag filter applies to the collider hit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VLabGeneralAbility.ViewInteraction
{
    /// <summary>
    /// 智能交互的挂载物
    /// </summary>
    public class InteractionObj : MonoBehaviour
    {
        private UInt64 entityID;

        public UInt64 EntityID => entityID;

        public void Create(UInt64 _entityID)
        {
            entityID = _entityID;
        }
    }
    /// <summary>
    /// 注视交互综合方法
    /// </summary>
    public class ViewInteraction
    {
        /// <summary>
        /// 射线检测交互
        /// </summary>
        public static List<UInt64> ViewRayInteraction(Camera _cam, float _maxDist, string _detectTag = "")
        {
            // Every collider within _maxDist along the ray is collected, not just the nearest one.
            var ray = _cam.ScreenPointToRay(Input.mousePosition);
            RaycastHit[] hits = Physics.RaycastAll(ray, _maxDist);
            return CheckTag(hits, _detectTag);
        }
        /// <summary>
        /// 方体检测交互
        /// </summary>
        public static List<UInt64> ViewBoxInteraction(Camera _cam, Transform _own, Vector3 _centerOffset, Vector3 _halfExtents, Quaternion _orientation, float _maxDistance, string _detectTag = "")
        {
            var ray = _cam.ScreenPointToRay(Input.mousePosition);
            // The cast starts 5 units behind the owner along the ray, and the distance is
            // lengthened by the ray direction's length times 5, which is 5 for a unit direction.
            // This way, colliders already overlapping the owner are still hit.
            Vector3 start = _own.transform.position + _centerOffset - ray.direction * 5;
            // Half extents are scaled by the owner's local scale and then doubled when passed. For
            // example, 0.5 half extents at scale 2 become 1 and are passed as 2.
            Vector3 tempVec = new Vector3(_halfExtents.x * _own.transform.localScale.x, _halfExtents.y * _own.transform.localScale.y, _halfExtents.z * _own.transform.localScale.z);
            RaycastHit[] hits = Physics.BoxCastAll(start, tempVec * 2, ray.direction, _orientation, _maxDistance + ray.direction.magnitude * 5);
            return CheckTag(hits, _detectTag);
        }
        /// <summary>
        /// 球检测交互
        /// </summary>
        public static List<UInt64> ViewSphereInteraction(Camera _cam, Transform _own, Vector3 _centerOffset, float _radius, float maxDistance, string _detectTag = "")
        {
            var ray = _cam.ScreenPointToRay(Input.mousePosition);
            Vector3 start = _own.transform.position + _centerOffset - ray.direction * 5;
            // The sphere radius is scaled by the owner's X scale only.
            RaycastHit[] hits = Physics.SphereCastAll(start, _radius * _own.transform.localScale.x, ray.direction, maxDistance + ray.direction.magnitude * 5);
            return CheckTag(hits, _detectTag);
        }
        /// <summary>
        /// 按标签筛选命中的交互物体
        /// </summary>
        private static List<UInt64> CheckTag(RaycastHit[] _hits, string _detectTag)
        {
            // With an empty tag every hit passes; otherwise the flag is reset for each hit from
            // that collider's tag.
            bool isCheckTag = true;
            if (_hits != null)
            {
                var entites = new List<UInt64>();
                for (int i = 0, length = _hits.Length; i != length; ++i)
                {
                    if (!string.IsNullOrEmpty(_detectTag))
                    {
                        isCheckTag = (_hits[i].collider.tag == _detectTag);
                    }

                    // Looks on the collider's object and its parents, so the same ID is added once
                    // for each collider hit under one InteractionObj.
                    var thisEnitiy = _hits[i].collider.gameObject.GetComponentInParent<InteractionObj>();
                    if (isCheckTag && thisEnitiy != null)
                    {
                        entites.Add(thisEnitiy.EntityID);
                    }
                }

                return entites;
            }
            else
                return null;
        }

    }
}

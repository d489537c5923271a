/*
 * Estimates the light level reaching this object from the LightSourceCtrl components in the scene.
 * GetLightsLux and GetLightsLuxByName search the scene for sources. For each source they try every
 * pair of a source sample point and one of this object's sample points, keep the brightest pair,
 * and add the per-source results together. GetLightLux scores one pair: it drops sources that are
 * off, moves both points into world space and raycasts for blockers, then hands off to a formula
 * for the light type. Init or SetMuitPointsCheck must run first, because Init stores the instance
 * ID that the blocker test compares against.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VLabGeneralAbility
{
    public class LightPowerCtrl : MonoBehaviour
    {
        /// <summary>
        /// Holds this component's instance ID, set by Init. CheckBarrier compares it with the
        /// component on the first collider a ray hits, to tell whether that collider belongs to
        /// this object.
        /// </summary>
        [HideInInspector]
        public int ChenckId = 0;
        /// <summary>
        /// Sample points in this object's local space. Each one is tested separately, and only the
        /// brightest one counts for each source.
        /// </summary>
        public List<Vector3> Points = new List<Vector3>();


        /// <summary>
        /// Call once before querying. It records the ID used by CheckBarrier and adds the local
        /// origin as a sample point. Calling it again adds the origin a second time.
        /// </summary>
        public void Init()
        {
            ChenckId = GetInstanceID();
            Points.Add(Vector3.zero);
        }

        /// <summary>
        /// 瞄点
        /// </summary>
        /// <param name="pos"></param>
        public void SetMuitPointsCheck(Vector3[] pos)
        {
            // Replaces all sample points with the given ones.
            Points.Clear();
            Points.AddRange(pos);
            // Makes sure the local origin is always sampled without adding it twice. For example,
            // passing {(0,1,0)} gives {(0,1,0),(0,0,0)}.
            if (!Points.Contains(Vector3.zero)) {
                Points.Add(Vector3.zero);
            }
        }

        /// <summary>
        /// 获取此时的光照强度
        /// 多个光源的话是进行加法
        /// </summary>
        /// <param name="dict"></param>
        /// <returns></returns>
        public float GetLightsLux(Vector3 dict)
        {
            // Searches the scene on every call, so the cost grows with the number of sources. Each
            // source is scored independently.
            var lightSource = GameObject.FindObjectsOfType<LightSourceCtrl>();
            float totalUnit = 0f;
            foreach (var item in lightSource) {
                //获取所有光源的lux之和
                float lux = 0f;
                for (int i = 0; i < item.Points.Count; i++) {
                    for (int j = 0; j < Points.Count; j++) {
                        // Tries every source point against every sensor point. A source with 2
                        // points and a sensor with 3 points makes 6 calls.
                        float tmp = GetLightLux(item, item.Points[i], dict, Points[j]);
                        // Keeps the maximum rather than the sum, so adding more sample points
                        // cannot raise one source's contribution above its best single path.
                        if (tmp > lux)
                            lux = tmp;
                    }
                }
                // Adds up the per-source maxima. Sources scoring 30 and 50 give 80. If no sources
                // exist, the result is 0.
                totalUnit += lux;
            }
            return totalUnit;
        }

        public float GetLightsLuxByName(Vector3 dict,string lightname)
        {
            var lightSource = GameObject.FindObjectsOfType<LightSourceCtrl>();
            float totalUnit = 0f;
            foreach (var item in lightSource) {
                // Matches on the GameObject name. Every source with that name is added together,
                // and if none match the result is 0.
                if (item.gameObject.name == lightname) {
                    //获取所有光源的lux之和
                    float lux = 0f;
                    for (int i = 0; i < item.Points.Count; i++) {
                        for (int j = 0; j < Points.Count; j++) {
                            float tmp = GetLightLux(item, item.Points[i], dict, Points[j]);
                            if (tmp > lux)
                                lux = tmp;
                        }
                    }
                    totalUnit += lux;
                }
            }
            return totalUnit;
        }

        /// <summary>
        /// 获取单个光源的光照强度
        /// </summary>
        /// <param name="lightsource"></param>
        /// <param name="dict"></param>
        /// <returns></returns>
        private float GetLightLux(LightSourceCtrl lightSource, Vector3 sourcepos, Vector3 dict, Vector3 pos)
        {
            // A null or switched-off source contributes 0 before any raycast is done.
            if (null == lightSource) return 0;
            //处理物体位置朝向，限制格式
            if (!lightSource.IsLightOn) return 0;
            // pos and dict are in this object's local space, while sourcepos is in the light's
            // local space. All three are converted to world space here so the formulas below
            // compare like with like.
            Vector3 targetPosition = base.transform.TransformPoint(pos);
            Vector3 targetRotation = base.transform.TransformDirection(dict);
            Vector3 lightPosition = lightSource.transform.TransformPoint(sourcepos);

            // A blocked path scores 0 whatever the light type.
            if (!CheckBarrier(lightPosition, targetPosition)) return 0f;

            switch (lightSource.LightType) {
                case LightSourceType.PointLight:
                    return PointHandle(lightPosition, lightSource, targetRotation, targetPosition);
                case LightSourceType.SpotLight:
                    return SpotLightHandle(lightSource.transform, lightSource, targetRotation, targetPosition, lightPosition);
                case LightSourceType.DirectionLight:
                    return DirectionHandle(lightPosition, lightSource, targetRotation, targetPosition);
            }
            // A LightType value with no case here scores 0.
            return 0;
        }

        /// <summary>
        /// 计算平行光的算法
        /// </summary>
        /// <param name="sourcepos"></param>
        /// <param name="source"></param>
        /// <param name="dict"></param>
        /// <param name="pos"></param>
        /// <returns></returns>
        private float DirectionHandle(Vector3 sourcepos, LightSourceCtrl source, Vector3 dict, Vector3 pos)
        {
            // Works out the angle between the sensor normal and the direction from the sensor to
            // the light's sample point. Vector3.Angle gives 0 to 180 degrees, and any angle of 90
            // or more faces away.
            float angle = GetVectorAngle((sourcepos - pos), dict);
            if (angle >= 90) {
                return 0;
            }
            // Falls off linearly with angle and does not depend on distance. For example, angle 30
            // with intensity 100 gives 60/90*100 ≈ 66.7.
            return (90 - angle) / 90 * source.LightIntensity;
        }

        /// <summary>
        /// 计算点光源的方法
        /// </summary>
        /// <param name="sourcepos"></param>
        /// <param name="source"></param>
        /// <param name="dict"></param>
        /// <param name="pos"></param>
        /// <returns></returns>
        private float PointHandle(Vector3 sourcepos, LightSourceCtrl source, Vector3 dict, Vector3 pos)
        {
            //法线和到光源的方向
            float angle = GetVectorAngle((sourcepos - pos), dict);
            //传感器到光源的距离
            float distance = Vector3.Distance(sourcepos, pos);
            // Both conditions must hold: the sensor faces the light and sits strictly inside
            // Range. A Range of 0 or less never passes.
            if (angle < 90 && distance < source.Range) {
                //最终效果强度
                float endIndensity = (source.Range - distance) / source.Range * source.LightIntensity;
                // Applies a linear distance falloff and then an angle falloff. For example, Range
                // 10, distance 4 and intensity 100 give 60, and an angle of 45 halves that to 30.
                return (90 - angle) / 90 * endIndensity;
            } else
                return 0;
        }

        /// <summary>
        /// 计算聚光灯方法
        /// </summary>
        /// <param name="spotLightTransform"></param>
        /// <param name="source"></param>
        /// <param name="dict"></param>
        /// <param name="pos"></param>
        /// <param name="sourcepos"></param>
        /// <returns></returns>
        private float SpotLightHandle(Transform spotLightTransform, LightSourceCtrl source, Vector3 dict, Vector3 pos, Vector3 sourcepos)
        {
            //检查目标物是否在聚光区域中
            if (IsInSpotArea(spotLightTransform, source, pos, sourcepos)) {
                //法线和到光源的方向
                float angle = GetVectorAngle((sourcepos - pos), dict);
                //传感器到光源的距离
                float distance = Vector3.Distance(sourcepos, pos);
                // Uses the same formula as PointHandle, but only applies to targets inside the
                // cone.
                if (angle < 90 && distance < source.Range) {
                    //最终效果强度
                    float endIndensity = (source.Range - distance) / source.Range * source.LightIntensity;
                    return (90 - angle) / 90 * endIndensity;
                }
            }
            return 0;
        }

        /// <summary>
        /// 检查是否在聚光区域中
        /// 目标物与光源对应的向量与聚光灯对应的向量计算夹角
        /// 若夹角小于聚光灯角度的1/2，则说明在聚光区中
        /// </summary>
        /// <returns><c>true</c>, if in spot area was ised, <c>false</c> otherwise.</returns>
        /// <param name="spotLightTransform">Spot light transform.</param>
        /// <param name="source">Source.</param>
        /// <param name="pos">Position.</param>
        /// <param name="sourcepos">Sourcepos.</param>
        private bool IsInSpotArea(Transform spotLightTransform, LightSourceCtrl source, Vector3 pos, Vector3 sourcepos)
        {
            // Measures the angle between the light's forward axis and the direction from the light
            // point to the target. With SpotAngle 60, a target is inside when that angle is below
            // 30.
            float sampleAngle = GetVectorAngle(spotLightTransform.forward, (pos - sourcepos));
            //在范围内
            if (sampleAngle < source.SpotAngle * 0.5f)
                return true;
            return false;
        }

        /// <summary>
        /// 获取两个向量的夹角值
        /// </summary>
        /// <returns>The vector angle.</returns>
        /// <param name="v1">V1.</param>
        /// <param name="v2">V2.</param>
        private float GetVectorAngle(Vector3 v1, Vector3 v2)
        {
            float angle = Vector3.Angle(v1, v2);
            return angle;
        }

        #region 吸收障碍物的
        private bool CheckBarrier(Vector3 light, Vector3 target)
        {
            RaycastHit hit;
            // The ray starts at the light, points toward the target and has no length limit, so
            // the first collider anywhere along that line decides the result.
            if (Physics.Raycast(light, target - light, out hit)) {
                LightPowerCtrl ctrl = hit.collider.gameObject.GetComponent<LightPowerCtrl>();
                // The path counts as clear only when the first hit belongs to this same component.
                // Any other collider in between blocks it, and if this object has no collider the
                // ray never reports it, so every path scores 0.
                if (ctrl != null && ctrl.ChenckId == ChenckId) {
                    return true;
                }
            }
            return false;
        }
        #endregion
    }
}

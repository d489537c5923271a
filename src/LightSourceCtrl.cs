/*
 * Stores the settings of one simulated light: whether it is on, its intensity, range, cone angle,
 * type and local sample points. LightPowerCtrl reads these directly. The setters only assign
 * fields. A source with an empty Points list adds nothing, so Init or SetMuitPointsCheck has to
 * run first.
 */
using System.Collections.Generic;
using UnityEngine;
namespace VLabGeneralAbility
{
    public class LightSourceCtrl : MonoBehaviour
    {
        public bool IsLightOn = false;
        public float LightIntensity = 0f;
        public float Range = 0f;
        /// <summary>
        /// Full cone angle in degrees. IsInSpotArea compares against half of it.
        /// </summary>
        public float SpotAngle = 1;
        public LightSourceType LightType = LightSourceType.DirectionLight;
        public List<Vector3> Points = new List<Vector3>(); 

        public void Init()
        {
            Points.Add(Vector3.zero);
        }

        public void SetRange(float range)
        {
            Range = range;
        }

        public void SetSpotAngle(float angle)
        {
            SpotAngle = angle;
        }
        public void SetLightOn(bool isLightOn)
        {
            IsLightOn = isLightOn;
        }
        public void SetLightIntensity(float lightIntensity)
        {
            LightIntensity = lightIntensity;
        }
        public void SetLightType(int lightType)
        {
            // Casts the integer without checking it. A value with no matching LightSourceType case
            // makes GetLightLux return 0.
            LightType = (LightSourceType)(lightType);
        }

        /// <summary>
        /// 瞄点
        /// </summary>
        /// <param name="pos"></param>
        public void SetMuitPointsCheck(Vector3[] pos)
        {
            Points.Clear();
            Points.AddRange(pos);
            // Always keeps the local origin as a sample point, without duplicating it.
            if (!Points.Contains(Vector3.zero)) {
                Points.Add(Vector3.zero);
            }
        }
    }

}

/*
 * Models a polarizer as a ReLitObj that returns no reflected beam and passes a refracted beam
 * whose intensity depends on the angle to the nearest polarizer earlier in the same ray chain. The
 * refract callback follows parent links in the engine's ray dictionary until it finds another
 * polarizer. It then scales the alpha by a linear falloff of the angle difference. With no earlier
 * polarizer it uses the fixed alpha a. Init switches the projection texture path before the base
 * setup.
 */
using UnityEngine;
using System;

namespace VLabGeneralAbility.LitComp
{
    /// <summary>
    /// 偏振片
    /// </summary>
    public class PolarizerObj : ReLitObj
    {
        /// <summary>
        /// 偏振角
        /// </summary>
        public float m_Angle = 0;
        /// <summary>
        /// Intensity used when no earlier polarizer is found in the chain.
        /// </summary>
        public float a = 0.22f;

        public bool SetAngle(float _angle)
        {
            m_Angle = _angle;
            return true;
        }


        public override bool Init(float _reflectPercent, float _refractPercent, MeshFilter _mf, LitUtils.MediumType _medium = LitUtils.MediumType.Glass, ObjType _objType = ObjType.COMMON_GLASS)
        {
            TextureProjecter = "Textures/Arrow&Line/LitProjectTex02";
            return base.Init(_reflectPercent, _refractPercent, _mf, _medium, _objType);
        }

        protected override void RegisterFunc()
        {

            // Overriding without calling the base keeps the default ReLitObj callbacks out. This
            // callback returns null, so no reflection is produced.
            reflectFunc += (RayInfo _info1) =>
            {
                return null;
            };

            refractFunc += (RayInfo _info2) =>
            {
                float alpha = 1;
                // With at most one ray in the engine there is no parent to inspect.
                if (_info2.litEngine.GetRaysDic.Count <= 1)
                {
                    alpha = a;
                }
                else
                {
                    alpha = GetParentPolarizerAlpha(_info2.litEngine, _info2.ray);
                }
                // A refract percent of 0 yields null, meaning no transmitted beam.
                BackInfo _backInfo = RefractPercent <= 0 ? null : new BackInfo { m_alpha = alpha};
                return _backInfo;
            };
        }

        /// <summary>
        /// 获取父偏振片的光强
        /// </summary>
        /// <returns></returns>
        private float GetParentPolarizerAlpha(LitEngine _litEngine, LitEngine.CustomRay _cray)
        {
            // A parent of -1 marks a root ray, so reaching it means no earlier polarizer exists.
            if (_cray.m_parent == -1)
                return a;
            // Climbs one parent per call until it reaches a polarizer or the root.
            var obj = _litEngine.GetRaysDic[_cray.m_parent].m_relitObj;
            if (obj != null && obj is PolarizerObj)
            {
                var delta = Mathf.Abs((obj as PolarizerObj).m_Angle - m_Angle);
                return Alpha(_cray.m_Alpha, delta);
            }
            else return GetParentPolarizerAlpha(_litEngine, _litEngine.GetRaysDic[_cray.m_parent]);
        }

        /// <summary>
        /// 获取光线穿过当前偏振片的光强
        /// </summary>
        /// <returns></returns>
        private float Alpha(float _lastAlpha, float _delta)
        {
            float curAlpha = 1;
            // The falloff is linear: delta 0 gives 1, 45 gives 0.5, 90 gives 0, 180 gives 1 again
            // and 315 gives 0.5. Deltas outside 0..360 keep 1. The result is then scaled by the
            // previous alpha, so 0.5 with a previous alpha of 0.8 gives 0.4.
            if (_delta <= 270 && _delta >= 90)
            {
                var value = Mathf.Abs(_delta - 180);
                curAlpha = (90 - value) / 90;
            }
            else if (_delta >= 270 && _delta <= 360)
            {
                curAlpha = (_delta - 270) / 90;
            }
            else if (_delta >= 0 && _delta <= 90)
            {
                curAlpha = (90 - _delta) / 90;
            }
            curAlpha *= _lastAlpha;
            return curAlpha;
        }
    }
}

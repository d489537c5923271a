/*
 * Specializes the ray tracer for laser light: every refracted and reflected branch gets its own
 * line, and its alpha is computed from angles rather than taken from the object's callback. At
 * each mesh hit, GetValidPoint records the point and computes refraction before reflection. It
 * keeps the refraction angle in refAngle so the reflection's brightness can depend on how close
 * the refracted ray is to grazing. Both branches recurse through GetValidPoint on the same object
 * and fall back to RayCastV2 once they leave it. The ReLitObj reflect and refract callbacks still
 * decide whether a branch exists, but their returned alpha is only checked against zero.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VLabGeneralAbility.LitComp
{
    public class LaserLitEngine : LitEngine
    {
        /// <summary>
        /// Refraction angle of the hit being processed, passed from GetValidPoint to
        /// CalReflectAlpha; -1 is the container default, left when CalculateRefract wrote no angle.
        /// </summary>
        private float refAngle = 0;
        public LaserLitEngine(LitUtils.LitColorType _color = LitUtils.LitColorType.RED, BaseDrawerManager.LitType _litType = BaseDrawerManager.LitType.LASER_LIT) : base(_color, _litType) 
        {
        }
        public override bool GetValidPoint(LitEngine.CustomRay _cRay, ReLitObj _relitObj, int _lineId, int _directionType)
        {
            
            LitUtils.InteractInfo _info = new LitUtils.InteractInfo();
            List<LitUtils.InteractInfo> _allmeshInfos = LitUtils.GetInteractPoint(_cRay.m_ray, _relitObj.mMeshFilter);
            if (GetValidInfoIndex(_allmeshInfos, ref _info) == -1) return false;

            NormalAdd(_info);
            PointAdd(_lineId, _info.interactPoint);
            _cRay.point = _info.interactPoint;
            // The incident angle is measured against whichever side of the normal faces the ray,
            // so it stays between 0 and 90 degrees.
            PointContainer container = new PointContainer()
            {
                incidentRay = _cRay,
                point = _info.interactPoint,
                normal = _info.normal,
                incidentAngle = Vector3.Dot(_cRay.m_ray.direction, _info.normal) > 0 ? Vector3.Angle(_cRay.m_ray.direction, _info.normal) : Vector3.Angle(-_cRay.m_ray.direction, _info.normal),
                incidentQuadrant = LitUtils.JudgeIncidentQuardent( _info.normal, _cRay.m_ray.direction)
               
            };
            // Refraction runs before reflection here, unlike the base class, because
            // CalReflectAlpha needs this hit's refraction angle.
            CalculateRefract(_cRay, _relitObj, _info, _lineId, _directionType, ref container.refractAngle, ref container.refractRay);
            // Assigned after CalculateRefract returns, because nested hits inside that call
            // overwrite refAngle; this puts back the current hit's value before CalculateReflect
            // reads it.
            refAngle = container.refractAngle;
            CalculateReflect(_cRay, _relitObj, _info, _lineId, _directionType, ref container.reflectAngle, ref container.reflectRay);
            // Raised only after both branches have been traced, so containers of deeper hits reach
            // subscribers before this one.
            if (OnAddPointContainer != null)
                OnAddPointContainer(container);
            return true;
        }

        
        public override void CalculateReflect(LitEngine.CustomRay _CR, ReLitObj _relitObj, LitUtils.InteractInfo _info, int _lineId, int _directionType, ref float _eangle, ref CustomRay _reflectRay)
        {

            if (!objexternalRPDict.ContainsKey(_relitObj)) return;
            if (objexternalRPDict[_relitObj] <= 0.001f) return;
            // Outer hits decay the external share even when the reflection is then suppressed
            // below. With ReflectPercent 0.5 the share goes 0.5, 0.25, ..., and the tenth outer
            // hit on that object finds 0.5^10 ≈ 0.00098 and stops.
            if (_directionType == 0) objexternalRPDict[_relitObj] *= _relitObj.ReflectPercent;
            // Reflection is hidden only for objects that follow ShowReflect; other objects reflect
            // regardless of it.
            if ((_relitObj.isListenReflectState ? !ShowReflect : false) || _relitObj.reflectFunc == null) return;
            ReLitObj.BackInfo _refect = _relitObj.reflectFunc(new ReLitObj.RayInfo(this, _CR));
            if (_refect == null||_refect.m_alpha == 0) return;
            else
            {
                if (objInnerRPDict.ContainsKey(_relitObj))
                {
                    // Brightness comes from the stored refraction angle and the current line's
                    // alpha, not from the callback's m_alpha.
                    float _newAlpha = CalReflectAlpha(refAngle, _lineId, _relitObj);
                    int newLineId = _lineId;
                    _reflectRay = NewCRay(_CR.m_rayID, new Ray(_info.interactPoint, LitUtils.CalculateReflect(_info.ray.direction,_info.normal)), _relitObj, _newAlpha);
                    if (_directionType == 1)
                    {
                        // Inside the object the inner share must exceed 0.05; otherwise the
                        // reflect angle is marked -1 and nothing is traced, although the ray
                        // created above stays in raysDic.
                        if (objInnerRPDict[_relitObj] <= 0.05f) { _eangle = -1; return; }
                        objInnerRPDict[_relitObj] = objInnerRPDict[_relitObj] * _relitObj.ReflectPercent;
                        // Unlike the base class, internal reflections also begin a new line that
                        // starts at the hit point.
                        newLineId = GetNewLine(_newAlpha);
                        PointAdd(newLineId, _reflectRay.m_ray.origin);
                    }
                    else
                    {
                        newLineId = GetNewLine(_newAlpha);
                        PointAdd(newLineId, _reflectRay.m_ray.origin);
                    }
                    _eangle = (Vector3.Dot(_reflectRay.m_ray.direction, _info.normal) > 0 ? Vector3.Angle(_reflectRay.m_ray.direction, _info.normal) : Vector3.Angle(-_reflectRay.m_ray.direction, _info.normal));

                    // The reflected ray keeps its direction type: it first looks for another hit
                    // on the same mesh, then goes out into the scene.
                    if (!GetValidPoint(_reflectRay, _relitObj, newLineId, _directionType == 1 ? 1 : 0))
                    {
                        RayCastV2(ref _reflectRay, newLineId);
                    }
                }
            }
        }

        public override void CalculateRefract(LitEngine.CustomRay _CR, ReLitObj _relitObj, LitUtils.InteractInfo _info, int _lineId, int _directionType, ref float _refractAngle, ref CustomRay _refractRay)
        {
            if (!ShowRefract || _relitObj.refractFunc == null) return;
            else
            {
                ReLitObj.BackInfo _retInfo = _relitObj.refractFunc(new ReLitObj.RayInfo(this, _CR));
                if (_retInfo == null || _retInfo.m_alpha == 0) return;
                // Direction type 0 uses air's index over the medium's, and type 1 the inverse,
                // matching a ray entering or leaving the medium.
                float refration = _directionType == 0 ? (float)(LitUtils.AIR_Refraction / LitEngineManager.Instance.GetRefraction(_relitObj.MediumType, this.litColor)) : (float)(LitEngineManager.Instance.GetRefraction(_relitObj.MediumType, this.litColor) / LitUtils.AIR_Refraction);
                Vector3 refractionDirection = Vector3.zero;
                // The normal is flipped when needed so that it points against the incoming ray.
                if (LitUtils.Refract(_CR.m_ray.direction, (Vector3.Dot(_CR.m_ray.direction, _info.normal) > 0 ? -1 : 1) * _info.normal, refration, ref refractionDirection, ref _refractAngle))
                {
                    float _newAlpha = CalRefractAlpha(_refractAngle, _lineId, _relitObj);
                    // The refracted ray is registered with no object; it is tied to _relitObj only
                    // if it hits that object's mesh again.
                    _refractRay = NewCRay(_CR.m_rayID, new Ray(_info.interactPoint, refractionDirection), null, _newAlpha);
                    int newLineId = GetNewLine(_newAlpha);
                    PointAdd(newLineId, _refractRay.m_ray.origin);
                    // The direction type is flipped: a ray that has just entered is now treated as
                    // inside, and vice versa.
                    if (GetValidPoint(_refractRay, _relitObj, newLineId, _directionType == 0 ? 1 : 0))
                    {
                        _refractRay.m_relitObj = _relitObj;
                    }
                    else
                    {
                        RayCastV2(ref _refractRay, newLineId);
                    }
                }
            }
        }
        /// <summary>
        /// Scales the line's alpha by RefractInsideCritical and fades it to zero over the last 10
        /// degrees before grazing. With alpha 1, factor 0.8 and refractAngle 85: angleDelta is 5
        /// and the result is Lerp(0, 0.8, 0.5) = 0.4. An unknown line or an angle above 90 gives 0,
        /// and -1 is treated as 90, which also gives 0.
        /// </summary>
        private float CalRefractAlpha(float refractAngle,int _line,ReLitObj _relitObj)
        {
            if (!GetPointsDic.ContainsKey(_line))
            {
                return 0;
            }
           
            if (refractAngle == -1) refractAngle = 90;
            float m_alpha = GetPointsDic[_line].m_Alpha;
            float angleDelta = 90 - refractAngle;
            if (angleDelta >= 10)
            {
                return m_alpha * _relitObj.RefractInsideCritical;
            }
            else if (angleDelta >= 0 && angleDelta < 10)
            {
                return Mathf.Lerp(0, m_alpha * _relitObj.RefractInsideCritical, angleDelta / 10);
            }
            return 0f;
        }
        /// <summary>
        /// Same shape as CalRefractAlpha, but it blends from ReflectOuterCritical at 90 degrees to
        /// ReflectInsideCritical at 80 degrees or less. With -1 (no refraction) the result is alpha
        /// times ReflectOuterCritical. With alpha 1, outer 1, inside 0.2 and angle 85: Lerp(1, 0.2,
        /// 0.5) = 0.6.
        /// </summary>
        private float CalReflectAlpha(float refractAngle, int _line, ReLitObj _relitObj)
        {
            if (!GetPointsDic.ContainsKey(_line))
            {
                return 0;
            }

            if (refractAngle == -1) refractAngle = 90;
            float m_alpha = GetPointsDic[_line].m_Alpha;
            float angleDelta = 90 - refractAngle;
            if (angleDelta >= 10)
            {
                return m_alpha * _relitObj.ReflectInsideCritical;
            }
            else if (angleDelta >= 0 && angleDelta < 10)
            {
                return Mathf.Lerp(m_alpha * _relitObj.ReflectOuterCritical, m_alpha* _relitObj.ReflectInsideCritical, angleDelta / 10);
            }
            return 0f;
        }
    }
}

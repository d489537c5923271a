/*
 * Traces a light ray from a source through objects carrying a ReLitObj component, splitting it at
 * each mesh hit into reflected and refracted rays. The path is recorded as numbered polylines,
 * each with an alpha. StartRay resets all per-trace state and casts the source ray; RayCastV2
 * finds the nearest ReLitObj in the physics scene, and GetValidPoint finds the exact mesh
 * intersection. CalculateReflect and CalculateRefract then spawn child rays that re-enter
 * GetValidPoint while still inside the same object, or RayCastV2 once out in the scene. Every ray
 * goes into raysDic with its parent's id and every point into a LineInfo, and subscribers added
 * through the Add...Action methods hear of each point and each finished hit. Two per-object shares
 * shrink by ReflectPercent on each reflection, so repeated bounces eventually stop.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace VLabGeneralAbility.LitComp
{
    public class LitEngine
    {
        /// <summary>
        /// Record of one mesh hit passed to OnAddPointContainer subscribers; each angle stays -1
        /// when that branch produced none.
        /// </summary>
        public class PointContainer
        {
            public Vector3 point;
            public LitEngine.CustomRay incidentRay;
            public LitEngine.CustomRay reflectRay;
            public LitEngine.CustomRay refractRay;
            public Vector3 normal;
            public int incidentQuadrant;
            public float incidentAngle = -1;
            public float reflectAngle = -1;
            public float refractAngle = -1;
        }
        #region  basic
        /// <summary>
        /// One traced segment: m_parent holds the id of the ray it came from (-1 for the source),
        /// and point holds where it ended.
        /// </summary>
        public class CustomRay
        {
            public int m_rayID;
            public int m_parent;
            public Ray m_ray;
            public Vector3 point;
            public ReLitObj m_relitObj;
            public float m_Alpha;
        }
        /// <summary>
        /// One polyline of light; m_Alpha is fixed when GetNewLine creates it.
        /// </summary>
        public class LineInfo
        {
            public int m_LineId;
            public LitEngine engine;
            public float m_Alpha = 1f;
            public System.Collections.Generic.List<UnityEngine.Vector3> m_LinePoints = new System.Collections.Generic.List<Vector3>();
        }
        public Dictionary<int, LitEngine.CustomRay> GetRaysDic
        {
            get { return raysDic; }
        }
        public Dictionary<int, LitEngine.LineInfo> GetPointsDic { get { return pointsDict; } }
        public bool ShowReflect
        {
            get { return showReflect; }
            set { showReflect = value; }
        }
        public bool ShowRefract
        {
            get { return showRefract; }
            set { showRefract = value; }
        }

        public bool ShowAngle
        {
            get { return showAngle; }
            set { showAngle = value; }
        }
        public bool ShowDirection
        {
            get { return showDirection; }
            set { showDirection = value; }
        }
        public bool ShowNormal
        {
            get { return showNormal; }
            set { showNormal = value; }
        }
        public Guid EngineID
        {
            get { return engineID; }
        }


        /// <summary>
        /// Every ray created during the current trace, keyed by the sequential id from NewCRay.
        /// </summary>
        protected Dictionary<int, LitEngine.CustomRay> raysDic = new Dictionary<int, CustomRay>();

        private Transform LitObject;
        /// <summary>
        /// Given in LitObject's local space; StartRay converts them to world space, so SetLitRay
        /// must run before StartRay.
        /// </summary>
        [SerializeField] Vector3 sourcePoint;
        [SerializeField] Vector3 lineDiretion;
        private List<Vector3[]> normals = new List<Vector3[]>();
        private Dictionary<int, LitEngine.LineInfo> pointsDict = new Dictionary<int, LineInfo>();
        private Dictionary<string, Vector3[]> normalDict = new Dictionary<string, Vector3[]>();
        /// <summary>
        /// Per-object remaining share for reflections inside the object; RayCastV2 seeds it with
        /// ReflectPercent on the first hit, and each internal reflection multiplies it by
        /// ReflectPercent again.
        /// </summary>
        protected Dictionary<ReLitObj, float> objInnerRPDict = new Dictionary<ReLitObj, float>();
        /// <summary>
        /// The same kind of share for reflections off the outside; CalculateReflect does nothing
        /// for objects without an entry.
        /// </summary>
        protected Dictionary<ReLitObj, float> objexternalRPDict = new Dictionary<ReLitObj, float>();
        [SerializeField] bool showReflect = false;
        [SerializeField] bool showRefract = false;
        [SerializeField] bool showAngle = false;
        [SerializeField] bool showNormal = true;
        [SerializeField] bool showDirection = false;
        private Guid engineID;
        private Action<int, LitEngine.LineInfo> onAddPointAction = null;
        private Action<Vector3[]> onAddNormalAction = null;
        protected Action<LitEngine.PointContainer> OnAddPointContainer = null;
        protected LitUtils.LitColorType litColor;
        protected BaseDrawerManager.LitType litType;
        private int detectLayer = 0;
        /// <summary>
        /// Distance below which a hit counts as the ray's own starting point, so a ray leaving a
        /// surface does not hit it again at once.
        /// </summary>
        private float minInterval = 0.00001f;
        private float litStrength = 1;
        public LitEngine(LitUtils.LitColorType _color = LitUtils.LitColorType.RED, BaseDrawerManager.LitType _litType = BaseDrawerManager.LitType.LASER_LIT)
        {
            // The engine registers itself with LitEngineManager under its Guid string, and
            // EngineDespose removes it with the same key.
            engineID = Guid.NewGuid();
            LitEngineManager.Instance.RigisterLitEngine(engineID.ToString(), this);
            this.litType = _litType;
            this.litColor = _color;
            this.ShowRefract = true;
        }

        /// <summary>
        /// Handlers accumulate; each call adds another subscriber.
        /// </summary>
        public void AddPointAction(System.Action<int, LitEngine.LineInfo> _action)
        {
            this.onAddPointAction += _action;
        }
        public void AddNormalAction(System.Action<Vector3[]> _action)
        {
            this.onAddNormalAction += _action;
        }
        public void AddPCAction(System.Action<PointContainer> _action)
        {
            this.OnAddPointContainer += _action;
        }
        public void SetLitRay(Vector3 _s, Vector3 _d, Transform _obj)
        {
            this.sourcePoint = _s;
            this.lineDiretion = _d;
            this.LitObject = _obj;
        }
        public LitEngine.CustomRay NewCRay(int _parent, Ray _ray, ReLitObj _relitObj, float _alpha)
        {
            // Ids equal the count before insertion, and raysDic only grows until StartRay clears
            // it, so ids run 0, 1, 2 ... without collision.
            LitEngine.CustomRay newRay = new LitEngine.CustomRay() { m_rayID = raysDic.Count, m_parent = _parent, m_ray = _ray, m_relitObj = _relitObj,m_Alpha= _alpha };
            raysDic.Add(newRay.m_rayID, newRay);
            return newRay;
        }
        public void SetDetectLayer(int _layerInt = 0, string _layerStr = null)
        {
            this.detectLayer = _layerInt;
            // A non-empty layer name overrides _layerInt; LayerMask.NameToLayer gives -1 for an
            // unknown name.
            if (!string.IsNullOrEmpty(_layerStr))
            {
                detectLayer = LayerMask.NameToLayer(_layerStr);
            }

        }
        public void StartRay()
        {
            // All per-trace state is cleared, so line and ray ids restart at 0.
            pointsDict.Clear();
            objexternalRPDict.Clear();
            objInnerRPDict.Clear();
            raysDic.Clear();
            normals.Clear();
            normalDict.Clear();
            this.litStrength = 1;
            Vector3 _originP = LitObject.TransformPoint(sourcePoint);
            Vector3 _originD = LitObject.TransformDirection(lineDiretion);
            LitEngine.CustomRay sRay = NewCRay(-1, new Ray(_originP, _originD), null,1f);
            int sampleLine = GetNewLine(litStrength);
            PointAdd(sampleLine, sRay.m_ray.origin);
            RayCastV2(ref sRay, sampleLine);

        }

        /// <summary>
        /// Returns null for an unknown id.
        /// </summary>
        public Vector3[] GetNormal(string _pointId)
        {
            if (this.normalDict.ContainsKey(_pointId))
            {
                return normalDict[_pointId];
            }
            return null;
        }

        public void EngineDespose()
        {
            LitEngineManager.Instance.UnrigisterLitEngine(engineID.ToString());
        }
        /// <summary>
        /// Draws each ray in red from its origin along its direction and each stored normal pair in
        /// blue, as Debug lines in the scene view.
        /// </summary>
        public void DebugGizmos()
        {
            foreach (var p in raysDic)
            {
                Debug.DrawRay(p.Value.m_ray.origin, p.Value.m_ray.direction, Color.red);

            }
            for (int i = 0; i != normals.Count; ++i)
            {
                Debug.DrawRay(normals[i][0], normals[i][1], Color.blue);
            }
        }
        protected bool RayCastV2(ref LitEngine.CustomRay _cRay, int _lineId)
        {
            // Casts up to 100 units; the hits are then sorted nearest first because RaycastAll
            // does not return them in order.
            RaycastHit[] _hits = Physics.RaycastAll(_cRay.m_ray, 100);
            List<RaycastHit> _sortedHits = SortByDistance(_hits, _cRay.m_ray.origin);
            // pos defaults to the far end of the cast and is replaced by the hit point when a
            // ReLitObj is found.
            Vector3 pos = _cRay.m_ray.direction * 100 + _cRay.m_ray.origin;
            ReLitObj relitenLitObj = GetValidReLitObj(_sortedHits, ref pos);

            // With no usable object, or one at the ray's own origin, the line ends at the first
            // MechanicCollider hit if there is one, otherwise at the 100-unit end, and this branch
            // stops.
            if (relitenLitObj == null || Vector3.Distance(_cRay.m_ray.origin, pos) <= minInterval)
            {
                for (int i = 0; i < _sortedHits.Count; i++)
                {
                    if (_sortedHits[i].collider.name.Equals("MechanicCollider"))
                    {
                        PointAdd(_lineId, _sortedHits[i].point);
                        _cRay.point = _sortedHits[i].point;
                        return false;
                    }
                }
                PointAdd(_lineId, _cRay.m_ray.direction * 100 + _cRay.m_ray.origin);
                _cRay.point = _cRay.m_ray.direction * 100 + _cRay.m_ray.origin;
                return false;
            }
            else
            {
                #region objRPDict
                // Both shares start at the object's ReflectPercent on its first hit in this trace
                // and are not reset by later hits.
                if (!objInnerRPDict.ContainsKey(relitenLitObj))
                    objInnerRPDict.Add(relitenLitObj, relitenLitObj.ReflectPercent);
                if (!objexternalRPDict.ContainsKey(relitenLitObj))
                    objexternalRPDict.Add(relitenLitObj, relitenLitObj.ReflectPercent);

                #endregion
                _cRay.m_relitObj = relitenLitObj;
                // Direction type 0: the ray arrives from outside the object.
                GetValidPoint(_cRay, relitenLitObj, _lineId, 0);

                return true;
            }
        }
        /// <summary>
        /// Finds where the ray meets the object's mesh and records the point on the line, then
        /// traces reflection and refraction. Returns false when the mesh offers no intersection
        /// beyond minInterval, so callers can continue into the scene with RayCastV2.
        /// </summary>
        public virtual bool GetValidPoint(LitEngine.CustomRay _cRay, ReLitObj _relitObj, int _lineId, int _directionType)
        {
            LitUtils.InteractInfo _info = new LitUtils.InteractInfo();
            List<LitUtils.InteractInfo> _allmeshInfos = LitUtils.GetInteractPoint(_cRay.m_ray, _relitObj.mMeshFilter);
            if (GetValidInfoIndex(_allmeshInfos, ref _info) == -1) return false;

            NormalAdd(_info);
            PointAdd(_lineId, _info.interactPoint);
            _cRay.point = _info.interactPoint;
            PointContainer container = new PointContainer()
            {
                incidentRay = _cRay,
                point = _info.interactPoint,
                normal = _info.normal,
                incidentAngle = Vector3.Dot(_cRay.m_ray.direction, _info.normal) > 0 ? Vector3.Angle(_cRay.m_ray.direction, _info.normal) : Vector3.Angle(-_cRay.m_ray.direction, _info.normal),
                incidentQuadrant = LitUtils.JudgeIncidentQuardent( _info.normal, _cRay.m_ray.direction)
            };
            // Reflection runs first, so its whole recursion completes before refraction starts;
            // the container is raised only after both, so deeper hits are reported first.
            CalculateReflect(_cRay, _relitObj, _info, _lineId, _directionType, ref container.reflectAngle, ref container.reflectRay);
            CalculateRefract(_cRay, _relitObj, _info, _lineId, _directionType, ref container.refractAngle, ref container.refractRay);

            if (OnAddPointContainer != null)
                OnAddPointContainer(container);
            return true;
        }

        /// <summary>
        /// Returns the index of the first intersection farther than minInterval from its ray's
        /// origin and copies it into _info; returns -1 for an empty list or when every one lies at
        /// the origin.
        /// </summary>
        protected int GetValidInfoIndex(List<LitUtils.InteractInfo> _hits,ref LitUtils.InteractInfo _info)
        {
            for (int i = 0; i != _hits.Count; ++i)
            {
                Vector3 pp = _hits[i].interactPoint;
                LitUtils.InteractInfo ii = _hits[i];
                if (Vector3.Distance(pp, ii.ray.origin) > minInterval)
                {
                    _info = _hits[i];
                    return i;
                }

            }
            return -1;
        }
        /// <summary>
        /// Walks the hits nearest first: a collider named MechanicCollider blocks everything behind
        /// it and yields null. Otherwise the first collider carrying ReLitObj wins, and its hit
        /// point is written to point; point is left untouched when null is returned.
        /// </summary>
        protected ReLitObj GetValidReLitObj(List<RaycastHit> _hits, ref Vector3 point)
        {
            for (int i = 0; i != _hits.Count; ++i)
            {
                if (_hits[i].collider.name.Equals("MechanicCollider"))
                {
                    return null;
                }
                var b = _hits[i].collider.gameObject.GetComponent<ReLitObj>();
                if (_hits[i].collider.gameObject.GetComponent<ReLitObj>() != null)
                {
                    point = _hits[i].point;
                    return b;
                }
            }
            return null;
        }

        #endregion
        public virtual void CalculateRefract(LitEngine.CustomRay _CR, ReLitObj _relitObj, LitUtils.InteractInfo _info, int _lineId, int _directionType, ref float _refractAngle, ref CustomRay _refractRay)
        {
            if (!ShowRefract || _relitObj.refractFunc == null) return;
            else
            {
                ReLitObj.BackInfo _retInfo = _relitObj.refractFunc(new ReLitObj.RayInfo(this, _CR));
                // Only a null callback result stops refraction here; an alpha of 0 still creates
                // and registers the ray but does not trace it.
                if (_retInfo == null ) return;
                float refration = _directionType == 0 ? (float)(LitUtils.AIR_Refraction / LitEngineManager.Instance.GetRefraction(_relitObj.MediumType, this.litColor)) : (float)(LitEngineManager.Instance.GetRefraction(_relitObj.MediumType, this.litColor) / LitUtils.AIR_Refraction);
                Vector3 refractionDirection = Vector3.zero;
                if (LitUtils.Refract(_CR.m_ray.direction, (Vector3.Dot(_CR.m_ray.direction, _info.normal) > 0 ? -1 : 1) * _info.normal, refration, ref refractionDirection, ref _refractAngle))
                {
                    _refractRay = NewCRay(_CR.m_rayID, new Ray(_info.interactPoint, refractionDirection), null, _retInfo.m_alpha);
                    if (_retInfo.m_alpha != 0)
                    {
                        // If the refracted ray hits the same mesh again, it continues on the
                        // current line; only an escaping ray starts a new line at the hit point.
                        if (GetValidPoint(_refractRay, _relitObj, _lineId, _directionType == 0 ? 1 : 0))
                        {
                            _refractRay.m_relitObj = _relitObj;
                        }
                        else
                        {
                            int newLineId = GetNewLine(_retInfo.m_alpha);
                            PointAdd(newLineId, _refractRay.m_ray.origin);
                            RayCastV2(ref _refractRay, newLineId);
                        }
                    }
                }
            }
        }
        public virtual void CalculateReflect(LitEngine.CustomRay _CR, ReLitObj _relitObj, LitUtils.InteractInfo _info, int _lineId, int _directionType, ref float _eangle, ref CustomRay _reflectRay)
        {
            // Only objects already reached by RayCastV2 have an entry, and the outer share decays
            // before the visibility checks below.
            if (!objexternalRPDict.ContainsKey(_relitObj)) return;
            if (objexternalRPDict[_relitObj] <= 0.001f) return;
            if (_directionType == 0) objexternalRPDict[_relitObj] *= _relitObj.ReflectPercent;
            if ((_relitObj.isListenReflectState ? !ShowReflect : false) || _relitObj.reflectFunc == null) return;
            ReLitObj.BackInfo _refect = _relitObj.reflectFunc(new ReLitObj.RayInfo(this, _CR));
            if (_refect == null || _refect.m_alpha == 0) return;
            else
            {
                if (objInnerRPDict.ContainsKey(_relitObj))
                {
                    int newLineId = _lineId;
                    _reflectRay = NewCRay(_CR.m_rayID, new Ray(_info.interactPoint, LitUtils.CalculateReflect(_info.ray.direction, _info.normal)), _relitObj,_refect.m_alpha);
                    // Internal reflections continue on the same line, since it already ends at
                    // this hit. The inner share must exceed 0.05 and decays by ReflectPercent each
                    // time: with 0.5 it goes 0.5, 0.25, 0.125, 0.0625, so four internal
                    // reflections pass and the fifth stops at 0.03125.
                    if (_directionType == 1)
                    {
                        if (objInnerRPDict[_relitObj] <= 0.05f) { _eangle = -1;return; }
                        objInnerRPDict[_relitObj] = objInnerRPDict[_relitObj] * _relitObj.ReflectPercent;
                        newLineId = _lineId;
                    }
                    else
                    {
                        // An outer reflection begins a new line that starts at the hit point.
                        newLineId = GetNewLine(_refect.m_alpha);
                        PointAdd(newLineId, _reflectRay.m_ray.origin);                       
                    }
                    _eangle = (Vector3.Dot(_reflectRay.m_ray.direction, _info.normal) > 0 ? Vector3.Angle(_reflectRay.m_ray.direction, _info.normal) : Vector3.Angle(-_reflectRay.m_ray.direction, _info.normal));

                    // The reflected ray keeps its direction type and falls back to RayCastV2 when
                    // no further hit on the same mesh is found.
                    if (!GetValidPoint(_reflectRay, _relitObj, newLineId, _directionType == 1 ? 1 : 0))
                    {
                        RayCastV2(ref _reflectRay, newLineId);
                    }
                }
            }
        }
        #region   Functor
        protected void NormalAdd(LitUtils.InteractInfo _info)
        {

        }
        /// <summary>
        /// Points for unknown line ids are dropped; subscribers receive the whole LineInfo after
        /// each added point.
        /// </summary>
        protected void PointAdd(int _lineId, Vector3 _v)
        {
            if (pointsDict.ContainsKey(_lineId))
            {
                pointsDict[_lineId].m_LinePoints.Add(_v);
                if (onAddPointAction != null)
                    onAddPointAction(_lineId, pointsDict[_lineId]);
            }
        }
        /// <summary>
        /// Line ids are the current count, so they run 0, 1, 2 ... within a trace; the alpha given
        /// here stays fixed for the line.
        /// </summary>
        protected int GetNewLine(float _alpha)
        {
            int index = pointsDict.Count;
            if (!pointsDict.ContainsKey(index))
                pointsDict.Add(index, new LineInfo() {m_LineId = index,m_Alpha= _alpha ,engine=this});
            return index;
        }
        /// <summary>
        /// Returns a new list ordered by distance from _origin, nearest first, leaving the input
        /// array as it is.
        /// </summary>
        protected List<RaycastHit> SortByDistance(RaycastHit[] _hits, Vector3 _origin)
        {
            List<RaycastHit> _sortedHits = new List<RaycastHit>();
            _sortedHits.AddRange(_hits);
            _sortedHits.Sort(delegate (RaycastHit x, RaycastHit y)
            {
                var disx = Vector3.Distance(x.point, _origin);
                var disy = Vector3.Distance(y.point, _origin);
                return disx.CompareTo(disy);
            });
            return _sortedHits;
        }
        #endregion
    }
}

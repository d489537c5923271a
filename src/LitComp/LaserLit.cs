/*
 * Specialises the beam as a laser. Init runs the base setup, unregisters the engine it created
 * from LitEngineManager and swaps in a LaserLitEngine whose point and hit callbacks feed this
 * component. Each traced segment is drawn through the LaserDrawer. Each hit container can add a
 * normal line plus incident, reflection and refraction angle circles, when the engine's ShowNormal
 * and ShowAngle flags allow. Colours, circle radii, widths and texture paths are stored here and
 * exposed through read-only properties.
 */
using System;
using UnityEngine;

namespace VLabGeneralAbility.LitComp
{
    public class LaserLit : BaseLit
    {
        /// <summary>
        /// 激光绘制器
        /// </summary>
        private LaserDrawer laserDrawer;

        /// <summary>
        /// 最大入射圆环半径
        /// </summary>
        private float max_IncidentR = 0;

        /// <summary>
        /// 最大反射圆环半径
        /// </summary>
        private float max_ReflectR = 0;

        /// <summary>
        /// 最大折射圆环半径
        /// </summary>
        private float max_RefractR = 0;


        /// <summary>
        /// 激光颜色
        /// </summary>
        private Color laserColor;

        /// <summary>
        /// 法线颜色
        /// </summary>
        private Color normalColor;

        /// <summary>
        /// 角度颜色
        /// </summary>
        private Color angleColor;

        /// <summary>
        /// 激光材质宽度
        /// </summary>
        private float laserWidth = 0;
        /// <summary>
        /// 法线材质宽度
        /// </summary>
        private float normalWidth = 0;
        /// <summary>
        /// 角度框宽度
        /// </summary>
        private float angleWidth = 0;


        public string dottedLinePath;

        public string litPath;

        /// <summary>
        /// 法线长度半参数（范围0.01~1）
        /// </summary>
        private float normalLineLengthParam = 1;

        public Color LaserColor { get { return laserColor; } }
        public Color NormalColor { get { return normalColor; } }
        public Color AngleColor { get { return angleColor; } }

        public float Max_IncidentR { get { return max_IncidentR; } }
        public float Max_ReflectR { get { return max_ReflectR; } }
        public float Max_RefractR { get { return max_RefractR; } }

        public float LaserWidth { get { return laserWidth; } }
        public float NormalWidth { get { return normalWidth; } }
        public float AngleWidth { get { return angleWidth; } }

        /// <summary>
        /// 初始设置
        /// </summary>
        /// <param name="_laser">激光颜色</param>
        /// <param name="_normal">法线颜色</param>
        /// <param name="_angle">角度框颜色</param>
        /// <param name="_incidentR">入射圆环半径设定</param>
        /// <param name="_reflectR">反射圆环半径设定</param>
        /// <param name="_refractR">折射圆环半径设定</param>
        /// <param name="_detectLayer">检测的层，可为空</param>
        /// <param name="_internalUpdate">是否内部更新，默认true，启用用户手动调用更新功能</param>
        /// <param name="_normalLineLengthParam">法线长度参数（0.01~1）</param>
        /// <returns></returns>
        public bool Init(Color _laser = default(Color), Color _normal = default(Color), Color _angle = default(Color),
            float _incidentR = 0.15f, float _reflectR = 0.1f, float _refractR = 0.15f, string _detectLayer = "", bool _internalUpdate = true, float _normalLineLengthParam = 1f)
        {
            // Returns false before any replacement if the base setup failed, leaving laserDrawer
            // and the colour fields unset.
            if (!base.Init(BaseDrawerManager.LitType.LASER_LIT, LitUtils.LitColorType.RED, _detectLayer, _internalUpdate))
                return false;
            // The base engine is removed from LitEngineManager by its id before being replaced,
            // which keeps the discarded engine out of the manager's registry.
            LitEngineManager.Instance.UnrigisterLitEngine(litEngine.EngineID.ToString());
            litEngine = new LaserLitEngine(LitUtils.LitColorType.RED, BaseDrawerManager.LitType.LASER_LIT);
            // The drawer manager was created in base.Init for LASER_LIT. If it is not a
            // LaserDrawer, this cast yields null and OnAddPointContainer returns early.
            laserDrawer = dwManager as LaserDrawer;
            laserColor = _laser;
            normalColor = _normal;
            angleColor = _angle;
            // Radii are held between 0.001 and 10, so a requested 0 becomes 0.001. The normal
            // length parameter is held between 0.01 and 1.
            max_IncidentR = Mathf.Clamp(_incidentR, 0.001f, 10);
            max_ReflectR = Mathf.Clamp(_reflectR, 0.001f, 10);
            max_RefractR = Mathf.Clamp(_refractR, 0.001f, 10);
            normalLineLengthParam = Mathf.Clamp(_normalLineLengthParam, 0.01f, 1);
            // The callbacks go on the replacement engine, so that engine's trace drives OnAddPoint
            // and OnAddPointContainer.
            litEngine.AddPointAction(OnAddPoint);
            litEngine.AddPCAction(OnAddPointContainer);
            return true;
        }

        /// <summary>
        /// 设置线宽
        /// </summary>
        /// <param name="_w1">激光宽度</param>
        /// <param name="_w2">法线宽度</param>
        /// <param name="_w3">角度宽度</param>
        public bool SetLineWidth(float _w1 = 0.025f, float _w2 = 0.02f, float _w3 = 0.015f)
        {
            // Each width is held between 0.0001 and 10; for example, 0 becomes 0.0001 and 12
            // becomes 10.
            laserWidth = Mathf.Clamp(_w1, 0.0001f, 10);
            normalWidth = Mathf.Clamp(_w2, 0.0001f, 10);
            angleWidth = Mathf.Clamp(_w3, 0.0001f, 10);
            return true;
        }

        public void SetLinePath(string _dottedLinePath, string _litPath)
        {
            dottedLinePath = _dottedLinePath;
            litPath = _litPath;
        }

        /// <summary>
        /// Works like the base version but asks the LaserDrawer, not the generic drawer manager,
        /// for the renderer of a new line id.
        /// </summary>
        protected override void OnAddPoint(int _lineId, LitEngine.LineInfo _info)
        {
            if (!mLinesDict.ContainsKey(_lineId))
            {
                mLinesDict.Add(_lineId,laserDrawer.GetLitLine(_info));
            }
            if (_info.m_LinePoints.Count >= 2)
            {
                mLinesDict[_lineId].positionCount = _info.m_LinePoints.Count;
                Vector3[] vs = new Vector3[mLinesDict[_lineId].positionCount];
                _info.m_LinePoints.CopyTo(vs);
                mLinesDict[_lineId].SetPositions(vs);
            }
        }

        /// <summary>
        /// 更改自激光的增加方法
        /// </summary>
        /// <param name="_pc"></param>
        protected void OnAddPointContainer(LitEngine.PointContainer _pc)
        {
            // Nothing is drawn for a hit unless angle display is on. The normal line is then drawn
            // first and is subject to its own ShowNormal check.
            if (!litEngine.ShowAngle || laserDrawer == null)
                return;
            OnAddNormal(new Vector3[] { _pc.point, _pc.normal });
            // An angle of -1 marks that ray as absent at this hit, and a zero direction is skipped
            // as well. A circle therefore appears only for incident, reflected or refracted rays
            // that exist.
            if (_pc.incidentAngle != -1&&_pc.incidentRay.m_ray.direction!=Vector3.zero)
            {
                laserDrawer.GetCircleLine(_pc, BaseDrawerManager.CircleType.INCIDENT);
            }
            if (_pc.reflectAngle != -1 && _pc.reflectRay.m_ray.direction != Vector3.zero)
            {
                laserDrawer.GetCircleLine(_pc, BaseDrawerManager.CircleType.REFLECTION);
            }
            if (_pc.refractAngle != -1 && _pc.refractRay.m_ray.direction != Vector3.zero)
            {
                laserDrawer.GetCircleLine(_pc, BaseDrawerManager.CircleType.REFRACTION);
            }
        }

        private void OnAddNormal(Vector3[] _vs)
        {
            // Expects the hit point at index 0 and the normal at index 1.
            if (_vs == null)
                return;
            if (!litEngine.ShowNormal)
                return;
            LineRenderer lr = laserDrawer.GetNormalLine();
            // Reuses a normal line from the drawer and sets exactly two endpoints.
            lr.positionCount = 2;
            //法线长度2倍数
            Vector3 p1 = _vs[0] - (_vs[1] * normalLineLengthParam);
            Vector3 p2 = _vs[0] + (_vs[1] * normalLineLengthParam);
            lr.SetPositions(new Vector3[] { p1, p2 });
        }
    }
}

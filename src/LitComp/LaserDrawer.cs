/*
 * Draws a laser's rays, dashed normal lines, angle arcs and angle labels, each from its own pool
 * of reused objects parented under the laser. Ray lines come from the base dictionary and are
 * tracked through usedLineIds. Arcs, dashed lines and labels count as in use while they are
 * active, so Reset frees them by deactivating them. GetCircleLine builds an arc through cal, which
 * picks the arc's quadrant with CalQuardent, bounds it with GetRange, fills the LineRenderer with
 * local points and places a label through GetLabelItem. Materials are built lazily, once per
 * drawer, and shared; per-object colours go into property blocks.
 */
using System.Collections.Generic;
using UnityEngine;
using LitEngine;
using TMPro;
using System;
 
namespace VLabGeneralAbility.LitComp
{
    public class LaserDrawer : BaseDrawerManager
    {
        /// <summary>
        /// Arc material, created on first read and then shared by every arc this drawer hands out.
        /// </summary>
        protected Material CircleMat
        {
            get
            {
                if (mCircleMat == null)
                {
                    mCircleMat = new Material(ResourceHelper.LoadShader("GUI/3D Text Shader"));
                }
                return mCircleMat;
            }
            set
            {
                mCircleMat = value;
            }
        }
        protected Material LaserLineMat
        {
            get
            {
                if (mLaserLineMat == null)
                {
                    // Created once and shared by all ray lines. Colour and alpha for each line
                    // come from SetRendererColor's property block, not from this material.
                    mLaserLineMat = new Material(ResourceHelper.LoadShader("LitComp/Laser"));
                    mLaserLineMat.renderQueue = 2100;
                    // An empty path is replaced by the default and written back into the light, so
                    // later reads see the same path. A missing texture is only logged and leaves
                    // mainTexture null.
                    if (string.IsNullOrEmpty(laserLit.litPath))
                        laserLit.litPath = "Textures/Arrow&Line/LitTex";
                    Texture2D source = ResourceHelper.Load<Texture2D>(laserLit.litPath);
                    if (source == null)
                        Debug.Log("纹理路径不存在，使用默认值");
                    mLaserLineMat.mainTexture = source;
                }
                return mLaserLineMat;
            }
            set
            {
                mLaserLineMat = value;
            }
        }

        /// <summary>
        /// 虚线材质
        /// </summary>
        protected Material NormalLineMat
        {
            get
            {
                if (mNormalLineMat == null)
                {
                    mNormalLineMat = new Material(ResourceHelper.LoadShader("GUI/3D Text Shader"));
                    // Same default-and-write-back rule as the laser texture, applied to the
                    // dashed-line path.
                    if (string.IsNullOrEmpty(laserLit.dottedLinePath))
                        laserLit.dottedLinePath = "Textures/Arrow&Line/DottedLine";
                    Texture2D source = ResourceHelper.Load<Texture2D>(laserLit.dottedLinePath);
                    if (source == null)
                        Debug.Log("纹理路径不存在，使用默认值");
                    mNormalLineMat.mainTexture = source;
                    mNormalLineMat.mainTextureScale = new Vector2(4, 0.1f);
                }
                return mNormalLineMat;
            }
            set
            {
                mNormalLineMat = value;
            }
        }
        /// <summary>
        /// 角度圆线缓存
        /// </summary>
        private List<LineRenderer> circlesCache = new List<LineRenderer>();
        /// <summary>
        /// 虚线缓存
        /// </summary>
        private List<LineRenderer> dottedLineCache = new List<LineRenderer>();
        /// <summary>
        /// 法线目标位置缓存
        /// </summary>
        private List<Vector3[]> normals = new List<Vector3[]>();
        /// <summary>
        /// 文本缓存
        /// </summary>
        private List<TextMeshProUGUI> labelsCache = new List<TextMeshProUGUI>();
 
        private Material mCircleMat;
        private Material mLaserLineMat;
        private Material mNormalLineMat;
        private LaserLit laserLit;
        public LaserDrawer(BaseLit _baseLit)
        {
            // Every object drawn later takes the light's layer and is parented under the light's
            // transform.
            laserLit = _baseLit as LaserLit;
            objLayer = laserLit.gameObject.layer;
            SetParent(laserLit.transform);
        }

        /// <summary>
        /// 获取一个光线对象（入射光线、反射光线、折射光线)
        /// </summary>
        /// <returns></returns>
        public override LineRenderer GetLitLine(LineInfo _lineInfo)
        {
            LineRenderer line = null;
            //字典中查找
            foreach (var obj in linesCache)
            {
                // A key that is absent from usedLineIds marks a line that Reset has released. The
                // first such line is reactivated and marked used.
                if (!usedLineIds.Contains(obj.Key))
                {
                    obj.Value.gameObject.SetActive(true);
                    usedLineIds.Add(obj.Key);
                    line = obj.Value;
                    break;
                }
            }
            //如果没有则创建新的光线物体
            if (line == null)
            {
                line = new GameObject("LaserLitLine_" + linesCache.Count).AddComponent<LineRenderer>();
                line.gameObject.layer = objLayer;
                line.widthMultiplier = laserLit.LaserWidth;
                //添加到缓存中
                int index = linesCache.Count;
                linesCache.Add(index, line);
                usedLineIds.Add(index);
            }
            //对新对象初始化显示
            line.sharedMaterial = LaserLineMat;
            // RGB comes from the light's LaserColor and alpha from the LineInfo, so m_Alpha 0.5
            // gives the laser colour with alpha 0.5.
            SetRendererColor(line, new Color(laserLit.LaserColor.r, laserLit.LaserColor.g, laserLit.LaserColor.b, _lineInfo.m_Alpha));
            line.transform.SetParent(parent);
            return line;
        }
 
        /// <summary>
        /// 获取虚线对象
        /// </summary>
        /// <returns></returns>
        public LineRenderer GetNormalLine()
        {
            LineRenderer line = null;
            //字典中查找
            foreach (var obj in dottedLineCache)
            {
                // Dashed lines have no used list: an inactive one counts as free, which is why
                // Reset must deactivate them.
                if (obj.gameObject.activeSelf == false)
                {
                    obj.gameObject.SetActive(true);
                    line = obj;
                    break;
                }
            }
            //如果没有则创建新的光线物体
            if (line == null)
            {
                line = new GameObject("NormalLine_" + linesCache.Count).AddComponent<LineRenderer>();
                line.gameObject.layer = objLayer;
                // Width is fixed only when the line is created, so a reused line keeps the
                // NormalWidth it was created with.
                line.widthMultiplier = laserLit.NormalWidth;
                dottedLineCache.Add(line);
            }
            //对新对象初始化显示
            line.sharedMaterial = NormalLineMat;
            SetRendererColor(line, laserLit.NormalColor);
            line.transform.SetParent(parent);
 
            return line;
        }
 
        /// <summary>
        /// 绘制角度线圆
        /// </summary>
        /// <param name="_pc"></param>
        /// <param name="_type"></param>
        /// <returns></returns>
        public LineRenderer GetCircleLine(PointContainer _pc, CircleType _type)
        {
            LineRenderer circle = null;
            //字典中查找
            foreach (var l in circlesCache)
            {
                if (l.gameObject.activeSelf == false)
                {
                    l.gameObject.SetActive(true);
                    // The rotation is zeroed here, and cal sets it again unless the normal is
                    // zero.
                    l.transform.localEulerAngles = Vector3.zero;
                    circle = l;
                    break;
                }
            }
            //如果没有则创建新的光线物体
            if (circle == null)
            {
                circle = new GameObject("CircleLine_" + circlesCache.Count).AddComponent<LineRenderer>();
                circle.gameObject.layer = objLayer;
                circle.widthMultiplier = laserLit.AngleWidth;
                // Arc points are given in the arc's own frame, so they move with its transform,
                // which cal places at the hit point and turns into the plane of the ray and the
                // normal.
                circle.useWorldSpace = false;
                circlesCache.Add(circle);
            }
            //对新对象初始化显示
            circle.sharedMaterial = CircleMat;
            SetRendererColor(circle, laserLit.AngleColor);
            circle.transform.SetParent(parent);
            // When cal rejects the input because of a zero normal, the arc goes back to the pool
            // by being deactivated and the caller gets null.
            if (cal(_pc, circle, _type))
                return circle;
            else
            {
                circle.gameObject.SetActive(false);
                return null;
            }
        }
 
        /// <summary>
        /// 获取文本对象
        /// </summary>
        /// <param name="_pos"></param>
        /// <param name="_angle"></param>
        /// <returns></returns>
        public TextMeshProUGUI GetLabelItem(Vector3 _pos, float _angle)
        {
            TextMeshProUGUI label = null;
            foreach (var l in labelsCache)
            {
                // Labels are pooled by the prefab root that holds the text, so activity is read
                // and changed on the text's parent rather than on the text object.
                if (!l.transform.parent.gameObject.activeSelf)
                {
                    l.transform.parent.gameObject.SetActive(true);
                    label = l;
                    break;
                }
            }
            if (label == null)
            {
                // A new label instantiates the prefab and keeps its first TextMeshProUGUI child.
                // The code treats that child's parent as the label root from here on.
                label = (UnityEngine.Object.Instantiate(Resources.Load("UI/Items/AngleLabelItem")) as GameObject).GetComponentInChildren<TextMeshProUGUI>();
                label.transform.parent.gameObject.layer = objLayer;
                label.gameObject.layer = objLayer;
                labelsCache.Add(label);
            }
            label.transform.parent.transform.SetParent(parent);
            // Copying the main camera's rotation turns the label toward the view at the moment it
            // is placed. It does not follow later camera moves.
            label.transform.parent.transform.rotation = Camera.main.transform.rotation;
            label.transform.parent.transform.position = _pos;
            label.color = laserLit.AngleColor;
            // The angle is rounded to a whole number before the degree sign is appended, so 29.5
            // shows as 30°.
            label.text = new System.Text.StringBuilder().Append(ChinaRound(_angle, 0)).Append("°").ToString();
            label.fontSize = 6;
            return label;
        }
 
        /// <summary>
        /// 格式化输出数据
        /// </summary>
        /// <param name="value"></param>
        /// <param name="decimals"></param>
        /// <returns></returns>
        private float ChinaRound(float value, int decimals = 1)
        {
            // Negative values get 5/10^(decimals+1) added before rounding. With decimals 0, −2.5
            // becomes −2.0 and gives −2. Non-negative values round half away from zero, so 2.5
            // gives 3.
            if (value < 0.0f)
            {
                return (float)System.Math.Round(value + 5 / System.Math.Pow(10, decimals + 1), decimals, MidpointRounding.AwayFromZero);
            }
            else
            {
                return (float)System.Math.Round(value, decimals, MidpointRounding.AwayFromZero);
            }
        }
        

        private void SetRendererColor(Renderer _renderer, Color _color)
        {
            // The property block sets _Color on this renderer only. Renderers sharing one material
            // can therefore show different colours without the material being copied.
            MaterialPropertyBlock block = new MaterialPropertyBlock();
            _renderer.GetPropertyBlock(block);
            block.SetColor("_Color", _color);
            _renderer.SetPropertyBlock(block);
        }

        /// <summary>
        /// 重置数据
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            normals.Clear();
            // Arcs are moved to the cache root, unrotated and hidden, which returns them to the
            // pool that GetCircleLine searches by activity.
            foreach (var c in circlesCache)
            {
                c.transform.SetParent(LineCacheObj);
                c.transform.localEulerAngles = Vector3.zero;
                c.gameObject.SetActive(false);
            }
            foreach (var l in dottedLineCache)
            {
                l.transform.SetParent(LineCacheObj);
                l.gameObject.SetActive(false);
            }
            foreach (var l in labelsCache)
            {
                // Labels are released through their root, matching how GetLabelItem looks for a
                // free label.
                l.transform.parent.SetParent(LineCacheObj);
                l.transform.parent.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Maps the incident ray's quadrant to the quadrant where an arc of the given type is
        /// drawn. The incident arc keeps the quadrant. Reflection swaps 1 with 2 and 3 with 4.
        /// Refraction swaps 1 with 3 and 2 with 4. An incident quadrant outside 1–4 gives 0.
        /// </summary>
        private int CalQuardent(int _incidentQuadrant, CircleType _type)
        {
            int quadrant = 0;
            switch (_incidentQuadrant)
            {
                case 1:
                    switch (_type)
                    {
                        case CircleType.INCIDENT:
                            quadrant = _incidentQuadrant;
                            break;
                        case CircleType.REFLECTION:
                            quadrant = 2;
                            break;
                        case CircleType.REFRACTION:
                            quadrant = 3;
                            break;
                    }
                    break;
                case 2:
                    switch (_type)
                    {
                        case CircleType.INCIDENT:
                            quadrant = _incidentQuadrant;
                            break;
                        case CircleType.REFLECTION:
                            quadrant = 1;
                            break;
                        case CircleType.REFRACTION:
                            quadrant = 4;
                            break;
                    }
                    break;
                case 3:
                    switch (_type)
                    {
                        case CircleType.INCIDENT:
                            quadrant = _incidentQuadrant;
                            break;
                        case CircleType.REFLECTION:
                            quadrant = 4;
                            break;
                        case CircleType.REFRACTION:
                            quadrant = 1;
                            break;
                    }
                    break;
                case 4:
                    switch (_type)
                    {
                        case CircleType.INCIDENT:
                            quadrant = _incidentQuadrant;
                            break;
                        case CircleType.REFLECTION:
                            quadrant = 3;
                            break;
                        case CircleType.REFRACTION:
                            quadrant = 2;
                            break;
                    }
                    break;
            }
            return quadrant;
        }

        /// <summary>
        /// 计算角度圆线位置
        /// </summary>
        /// <param name="pc"></param>
        /// <param name="_circle"></param>
        /// <param name="_type"></param>
        /// <returns></returns>
        private bool cal(PointContainer _pc, LineRenderer _circle, CircleType _type)
        {
            List<Vector3> poss = new List<Vector3>();
            int quadrant = CalQuardent(_pc.incidentQuadrant, _type);
            float radius = 1;
            float angle = 0;
            // Each radius is the distance between two points of the light path, capped by the
            // light's maximum for that arc type. For example, a distance of 0.3 with Max_IncidentR
            // 0.5 gives radius 0.3, while a distance of 2 gives 0.5.
            switch (_type)
            {
                case CircleType.INCIDENT:
                    float min_index = Vector3.Distance(_pc.point, _pc.incidentRay.m_ray.origin);
                    radius = min_index >= laserLit.Max_IncidentR ? laserLit.Max_IncidentR : min_index;
                    angle = _pc.incidentAngle;
                    break;
                case CircleType.REFLECTION:
                    float r_index = Vector3.Distance(_pc.reflectRay.point, _pc.incidentRay.point);
                    radius = r_index >= laserLit.Max_ReflectR ? laserLit.Max_ReflectR : r_index;
                    angle = _pc.reflectAngle;
                    break;
                case CircleType.REFRACTION:
                    float a_index = Vector3.Distance(_pc.refractRay.point, _pc.incidentRay.point);
                    radius = a_index >= laserLit.Max_RefractR ? laserLit.Max_RefractR : a_index;
                    angle = _pc.refractAngle;
                    break;
            }
            // The cross product of the incident direction and the normal is perpendicular to both.
            // Using it as the frame's forward puts the local x–y plane in the plane holding the
            // ray and the normal, with local y along the normal.
            Vector3 forward = Vector3.Cross(_pc.incidentRay.m_ray.direction, _pc.normal);
            if (_type == CircleType.INCIDENT)
            {
                // Negating forward turns the frame half a turn about the normal, which mirrors
                // local x. Incident arcs flip for quadrants 1 and 4; the other arc types flip for
                // every quadrant except 1 and 4.
                forward = (((quadrant == 1 || quadrant == 4)) ? -forward : forward);
            }
            else if (_type == CircleType.REFLECTION || _type == CircleType.REFRACTION)
            {
                forward = (((quadrant == 1 || quadrant == 4)) ? forward : -forward);
            }


            _circle.transform.position = _pc.point;
            // The check comes after the move but before LookRotation, which cannot build a frame
            // from a zero up vector. GetCircleLine then hides the arc.
            if (_pc.normal == Vector3.zero)
                return false;
            _circle.transform.rotation = Quaternion.LookRotation(forward, _pc.normal);
            float x = 0;
            float y = 0;
            // The step along x is 2% of the radius, so the 50 samples span 98% of it. With radius
            // 1 the step is 0.02 and x covers a span of 0.98.
            float z = radius * 0.02f;
            Vector2 range;
            range = GetRange(quadrant, radius, angle);

            // Quadrants 1 and 2 trace the upper half (y ≥ 0), walking x down from +radius or from
            // 0. Quadrants 3 and 4 trace the lower half, walking x up from −radius or from 0. Only
            // points whose y lies inside GetRange's bounds are kept, which trims the quarter
            // circle to the given angle.
            switch (quadrant)
            {
                // Example with radius 1 and angle 60°: the range is (0.5, 1). Samples with x from
                // 1 down to about 0.87 give y below 0.5 and are dropped, so what remains is the
                // part nearest the normal.
                case 1:
                    x = radius;
                    for (int i = 0; i != 50; i++)
                    {
                        // Abs keeps Sqrt defined if rounding leaves x² slightly above radius².
                        y = Mathf.Sqrt(Mathf.Abs(radius * radius - x * x));
                        // Quadrant 1 uses inclusive bounds while the other quadrants use strict
                        // ones, so a point exactly on a bound is kept only here.
                        if (y >= range.x && y <= range.y)
                            poss.Add(new Vector3(x, y, 0));
                        x -= z;
                    }
                    break;
                case 2:
                    x = 0;
                    for (int i = 0; i != 50; i++)
                    {
                        y = Mathf.Sqrt(Mathf.Abs(radius * radius - x * x));
                        if (y > range.x && y < range.y)
                            poss.Add(new Vector3(x, y, 0));
                        x -= z;
                    }
                    break;
                case 3:
                    x = -radius;
                    for (int i = 0; i != 50; i++)
                    {
                        y = -Mathf.Sqrt(Mathf.Abs(radius * radius - x * x));
                        if (y > range.x && y < range.y)
                            poss.Add(new Vector3(x, y, 0));
                        x += z;
                    }
                    break;
                case 4:
                    x = 0;
                    for (int i = 0; i != 50; i++)
                    {
                        y = -Mathf.Sqrt(Mathf.Abs(radius * radius - x * x));
                        if (y > range.x && y < range.y)
                            poss.Add(new Vector3(x, y, 0));
                        x += z;
                    }
                    break;
                default:
                    break;
            }
            // An empty point list is allowed: the arc then has zero positions and draws nothing,
            // but a label is still placed and true is returned.
            Vector3[] array = new Vector3[poss.Count];
            poss.CopyTo(array);
            _circle.positionCount = poss.Count;
            _circle.SetPositions(array);

            //角度标签位置
            Vector3 label_Pos = Vector3.zero;
            switch (_type)
            {
                case CircleType.INCIDENT:
                    // The sign of the dot product decides how the normal is combined with the ray
                    // direction. The normalized sum is scaled to radius + 0.005, which puts the
                    // label just beyond the arc.
                    label_Pos = Vector3.Dot(_pc.incidentRay.m_ray.direction, _pc.normal) < 0 ? _circle.transform.position + (-_pc.incidentRay.m_ray.direction + _pc.normal).normalized * (radius + 0.005f) : _circle.transform.position + (-_pc.normal - _pc.incidentRay.m_ray.direction).normalized * (radius + 0.005f);
                    break;
                case CircleType.REFLECTION:
                    label_Pos = Vector3.Dot(_pc.reflectRay.m_ray.direction, _pc.normal) < 0 ? _circle.transform.position + (_pc.reflectRay.m_ray.direction - _pc.normal).normalized * (radius + 0.005f) : _circle.transform.position + (_pc.normal + _pc.reflectRay.m_ray.direction).normalized * (radius + 0.005f);
                    break;
                case CircleType.REFRACTION:
                    label_Pos = Vector3.Dot(_pc.refractRay.m_ray.direction, _pc.normal) < 0 ? _circle.transform.position + (_pc.refractRay.m_ray.direction - _pc.normal).normalized * (radius + 0.005f) : _circle.transform.position + (_pc.normal + _pc.refractRay.m_ray.direction).normalized * (radius + 0.005f);
                    break;
            }
            // The returned label is not stored here. It stays in labelsCache until Reset releases
            // it.
            GetLabelItem(label_Pos, angle);
            return true;
        }
 
        /// <summary>
        /// 角度圆线范围
        /// </summary>
        /// <param name="_index"></param>
        /// <param name="_radius"></param>
        /// <param name="_a"></param>
        /// <returns></returns>
        private Vector2 GetRange(int _index, float _radius, float _a)
        {
            // The inner bound is cos(angle)·radius. For 30° and radius 2 that is about 1.73,
            // giving (1.73, 2) for quadrants 1 and 2 and (−2, −1.73) for 3 and 4. Any other
            // quadrant gives (0, 0).
            float y = Mathf.Cos(_a * Mathf.Deg2Rad) * _radius;
            switch (_index)
            {
                case 1:
                case 2:
                    return new Vector2(y, _radius);
                case 3:
                case 4:
                    y = -y;
                    return new Vector2(-_radius, y);
            }
            return Vector2.zero;
        }
    }
}

/*
 * Draws electric field lines and magnetic induction lines as pooled LineRenderers with arrow
 * markers, under a "Lines" child that Init creates. DrawElectrofield and DrawMagneticfield store
 * their reference points and parameters, ask the electric or magnetic engine singleton for point
 * arrays, and pass these to DrawLine, unless the matching global setting ("XianShiDianChangXian"
 * or "XianShiCiGanXian") is off. The setting listeners redraw from the stored points when a
 * setting turns on, hide the lines when it turns off, and then pass the value on to any callback
 * set by the SetOn methods. Hide and Show record a visibility flag for each kind and toggle the
 * lines drawn last. The two kinds share the same helpers but keep separate pools and flags, and
 * Init must run first, since DrawLine parents lines under its transform.
 */
using RalvoRo.LabFramework;
using System;
using System.Collections.Generic;
using UnityEngine;
using Autofac;
using Nd.Vlab.ElectrofieldEngine;
using VLMagneticEngine.Common;

namespace VLabGeneralAbility
{
    /// <summary>
    /// 电场线 磁感线绘制组件
    /// </summary>
    public class ElectricLineCtrl : MonoBehaviour
    {
        #region 磁力线箭头
        /// <summary>
        /// Holds the magnetic inputs last passed to DrawMagneticfield, so a setting change can
        /// redraw without a new call from the caller.
        /// </summary>
        private List<Vector3> CGXlist;
        private int maxCGXPoints;
        private float stepCGXDistance;
        /// <summary>
        /// Maps each pooled field line to its own arrow pool; the arrows are children of that line.
        /// </summary>
        private Dictionary<LineRenderer, List<LineRenderer>> CGXArrowuseList = new Dictionary<LineRenderer, List<LineRenderer>>();
        /// <summary>
        /// Holds all pooled lines; the index of each matches the index of a line in the engine's
        /// result.
        /// </summary>
        private List<LineRenderer> CGXLineuseList = new List<LineRenderer>();
        /// <summary>
        /// Holds the lines drawn by the last DrawLine call, which Show and Hide toggle.
        /// </summary>
        private List<LineRenderer> CGXShowLineList = new List<LineRenderer>();
        /// <summary>
        /// isCGXShow is the Show/Hide choice, isCGX marks that data has been supplied, and
        /// isCGXInit marks that the pool exists.
        /// </summary>
        private bool isCGXShow = true;
        private bool isCGX = false;
        private bool isCGXInit = false;
        #endregion
        #region 电力线箭头
        private List<Vector3> DCXlist;
        private int maxDCXPoints;
        private float stepDCXDistance;
        private Dictionary<LineRenderer, List<LineRenderer>> DCXArrowuseList = new Dictionary<LineRenderer, List<LineRenderer>>();
        private List<LineRenderer> DCXLineuseList = new List<LineRenderer>();
        private List<LineRenderer> DCXShowLineList = new List<LineRenderer>();
        private bool isDCXShow = true;
        private bool isDCX = false;
        private bool isDCXInit = false;
        #endregion
        private Transform lines;
        private Texture arrowTex;

        private float lineStartWidth = 0.003f;
        private float lineEndWidth = 0.003f;
        private float arrowStartWidth = 0.009f;
        private float arrowEndWidth = 0.009f;
        /// <summary>
        /// Sets the arc-length spacing between arrows; DrawLine raises it to at least the length of
        /// each line's first segment and keeps the raised value.
        /// </summary>
        private float distance = 0;
        private float mindistance = 0;
        private int count = 0;
  
        /// <summary>
        /// 组件初始化
        /// </summary>
        public void Init(float lineWidth,float arrowWidth)
        {
            GameObject linesObj = new GameObject("Lines");
            lines = linesObj.transform;
            // Lines sits at zero local offset with identity rotation, so its local space follows
            // this object; DrawLine converts points into this space.
            lines.parent = this.transform;
            lines.localPosition = Vector3.zero;
            lines.localRotation = Quaternion.identity;
            arrowTex = ResourceHelper.Load<Texture>("Textures/ElectricArrow/arrow");
            lineStartWidth = lineWidth;
            lineEndWidth = lineWidth;
            arrowStartWidth = arrowWidth;
            arrowEndWidth = arrowWidth;
            //显示场线设置监听事件
            IGlobalSetting globalSetting = Autofac.DependencyInjection.Container.Resolve<IGlobalSetting>();
            // Both listeners are registered here, so setting changes reach this component only
            // after Init.
            globalSetting.AddListener("XianShiDianChangXian",OnXSDCXChange);
            globalSetting.AddListener("XianShiCiGanXian",OnXSCGXChange);
        }
        public Action<object> onXSDCXChange =null;
        public Action<object> onXSCGXChange = null;
        public void SetOnXSDCXChange(Action<object> act)
        {
            onXSDCXChange = act;
        }
        public void SetOnXSCGXChange(Action<object> act)
        {
            onXSCGXChange= act;
        }
       
        private void OnXSDCXChange(object arg)
        {
            bool val = (bool)arg;
            // A redraw needs the setting turned on and earlier data from DrawElectrofield; turning
            // the setting on with no data draws nothing here.
            if (isDCX && val)
            {
                if (DCXlist != null)
                {
                    List<Vector3[]> tmp = Nd.Vlab.ElectrofieldEngine.Singleton<ElectricfieldEngine>.Instance.GetElectroFieldLine(DCXlist, maxDCXPoints, stepDCXDistance);
                    DrawLine(tmp, maxDCXPoints, stepDCXDistance, DCXArrowuseList, DCXLineuseList, DCXShowLineList, ref isDCXInit);
                    if (!isDCXShow)//如果设置为隐藏 则调用隐藏
                    {
                        SetElectrofieldActive(false);
                    }
                }
                
            }
            else if (!val)
            {
                SetElectrofieldActive(false);
            }
            // The external callback runs for every change, whether or not anything was drawn.
            if (onXSDCXChange != null)
                onXSDCXChange(arg);
        }

        private void OnXSCGXChange(object arg)
        {
            bool val = (bool)arg;
            // Follows the same flow as the electric listener, using the magnetic engine, the
            // stored magnetic inputs and the magnetic flags.
            if (isCGX && val)
            {
                if (CGXlist != null)
                {
                    List<Vector3[]> tmp = VLMagneticEngine.Common.Singleton<VLMagneticEngine.MagneticEngine>.Instance.GetMagneticFieldLine(CGXlist, maxCGXPoints, stepCGXDistance);
                    DrawLine(tmp, maxCGXPoints, stepCGXDistance, CGXArrowuseList, CGXLineuseList, CGXShowLineList, ref isCGXInit);
                    if (!isCGXShow)//如果设置为隐藏 则调用隐藏
                    {
                        SetMagneticLineActive(false);
                    }
                }
                

            }
            else if (!val)
            {
                SetMagneticLineActive(false);
            }
            if (onXSCGXChange != null)
                onXSCGXChange(arg);
        }

        /// <summary>
        /// Sets the minimum arrow spacing; DrawLine still raises it to each line's first segment
        /// length when that is larger.
        /// </summary>
        public void SetDistance(float dis)
        {
            distance = dis;
        }
        /// <summary>
        /// 隐藏 mode：0电场 1磁场
        /// </summary>
        public void Hide(int mode=0)
        {
            // Mode values other than 0 and 1 do nothing. The flag survives redraws, so lines set
            // hidden stay hidden after the setting listener redraws them.
            if (mode == 0)
            {
                isDCXShow = false;
                SetElectrofieldActive(false);
            }
            else if(mode == 1)
            {
                isCGXShow = false;
                SetMagneticLineActive(false);
            }
        }
        /// <summary>
        /// 显示mode：0电场 1磁场
        /// </summary>
        public void Show(int mode = 0)
        {
            if (mode == 0)
            {
                isDCXShow = true;
                SetElectrofieldActive(true);
            }
            else if(mode == 1)
            {
                isCGXShow = true;
                SetMagneticLineActive(true);
            }
        }
        /// <summary>
        /// 磁感线绘制
        /// </summary>
        /// <param name="list">磁感线参照点</param>
        /// <param name="maxPoints">磁感线位置偏移数量(数量越大磁感线越细 消耗越大)</param>
        /// <param name="stepDistance">偏移距离</param>
        public void DrawMagneticfield(List<Vector3> list,int maxPoints, float stepDistance)
        {
            IGlobalSetting globalSetting = Autofac.DependencyInjection.Container.Resolve<IGlobalSetting>();
            // The inputs and the flag are stored before the setting check, so if the setting is
            // off now, turning it on later draws this data through the listener.
            isCGX = true;
            CGXlist= list;
            maxCGXPoints = maxPoints;
            stepCGXDistance = stepDistance;
            if (!(bool)globalSetting.GetValue("XianShiCiGanXian"))
            {
                return;
            }
            //调用引擎获取磁感线数据
            List<Vector3[]> data = VLMagneticEngine.Common.Singleton<VLMagneticEngine.MagneticEngine>.Instance.GetMagneticFieldLine(list, maxPoints, stepDistance);
            //绘制磁感线
            DrawLine(data, maxPoints, stepDistance, CGXArrowuseList, CGXLineuseList, CGXShowLineList,ref isCGXInit);
        }
        private void SetMagneticLineActive(bool state)
        {
            if (state)
            {
                 IGlobalSetting globalSetting = Autofac.DependencyInjection.Container.Resolve<IGlobalSetting>();
                // Showing is refused while the setting is off once data has been supplied; hiding
                // always goes ahead.
                if (isCGX)
                {
                    if (!(bool)globalSetting.GetValue("XianShiCiGanXian"))
                    {
                        return;
                    }
                }
                
            }
           
            // Only lines from the last DrawLine are toggled; their arrows are children and follow
            // each line's active state.
            for (int i = 0; i < CGXShowLineList.Count; i++)
            {
                CGXShowLineList[i].gameObject.SetActive(state);
            }
        }
        /// <summary>
        /// 电场线绘制
        /// </summary>
        /// <param name="list">电场线参照点</param>
        /// <param name="maxPoints">电场线位置偏移数量(数量越大电场线越细 消耗越大)</param>
        /// <param name="stepDistance">偏移距离</param>
        public void DrawElectrofield(List<Vector3> list, int maxPoints, float stepDistance)
        {
            IGlobalSetting globalSetting = Autofac.DependencyInjection.Container.Resolve<IGlobalSetting>();
            isDCX = true;
            DCXlist = list;
            maxDCXPoints = maxPoints;
            stepDCXDistance = stepDistance;
            if (!(bool)globalSetting.GetValue("XianShiDianChangXian"))
            {
                return;
            }
            //调用引擎获取电场线数据
            List<Vector3[]> data = Nd.Vlab.ElectrofieldEngine.Singleton<ElectricfieldEngine>.Instance.GetElectroFieldLine(list, maxPoints, stepDistance);
            //绘制电场线
            DrawLine(data, maxPoints, stepDistance, DCXArrowuseList, DCXLineuseList, DCXShowLineList,ref isDCXInit);
        }
        private void SetElectrofieldActive(bool state)
        {
            if (state)
            {
                IGlobalSetting globalSetting = Autofac.DependencyInjection.Container.Resolve<IGlobalSetting>();
                if (isDCX)
                {
                    if (!(bool)globalSetting.GetValue("XianShiDianChangXian"))
                    {
                        return;
                    }
                }
               
            }
           
            for (int i = 0; i < DCXShowLineList.Count; i++)
            {
                DCXShowLineList[i].gameObject.SetActive(state);
            }
        }
        /// <summary>
        /// 绘制场线
        /// </summary>
        /// <param name="data">场线集合</param>
        /// <param name="maxPoints">场线上点的数量</param>
        /// <param name="stepDistance">场线间距</param>
        private void DrawLine(List<Vector3[]> data, int maxPoints, float stepDistance, Dictionary<LineRenderer, List<LineRenderer>> lineList, List<LineRenderer> useLineList, List<LineRenderer> showLineList,ref bool isInit)
        {
            // The list is cleared first so that it ends up holding only the lines drawn by this
            // call.
            showLineList.Clear();
            //判断是否是第一次调用 创建50根作为缓存使用
            if (isInit == false)
            {
                // The pool of 50 lines is built once for each kind. Each line starts with
                // maxPoints arrows, and more are added below when a line needs them.
                for (int i = 0; i < 50; i++)
                {
                    var item = GetLineRenderer("line" + i, lines, lineStartWidth, lineEndWidth, null);
                    useLineList.Add(item);
                    lineList.Add(item, new List<LineRenderer>());
                    item.useWorldSpace = false;
                    for (int j = 0; j < maxPoints; j++)
                    {
                        AddArrow(item, lineList[item]);
                    }
                }
                isInit = true;
            }
            //初始化所有缓存为不显示
            foreach (var item in useLineList)
            {
                item.gameObject.SetActive(false);
            }
            for (int i = 0; i < data.Count; i++)
            {
                // A line with fewer than two points has no segment, so the pool slot at the same
                // index stays hidden.
                if (data[i].Length < 2) { continue; }
                LineRenderer line = useLineList[i];
                line.gameObject.SetActive(true);
                showLineList.Add(line);
                // Arrows left from an earlier draw are hidden before new ones are placed.
                foreach (var item in lineList[line])
                {
                    item.gameObject.SetActive(false);
                }
                int t = 0;
                mindistance = Vector3.Distance(data[i][0], data[i][1]);
                float NowDis = 0;
                distance = Mathf.Max(mindistance, distance);
                // Walks along the line, adding up arc length in NowDis, and places an arrow where
                // the total reaches distance, interpolating inside the segment. For points
                // (0,0,0), (1,0,0), (2,0,0) with distance 1.5, NowDis is 2 after the second
                // segment and lerpValue is (1 - 0.5) / 1 = 0.5. The arrow goes at (1.5,0,0) and
                // 0.5 carries over. At most one arrow is placed per segment.
                for (int j = 1; j < data[i].Length; j++)
                {
                    float dis = Vector3.Distance(data[i][j], data[i][j - 1]);
 
                    NowDis += dis;
                    if (NowDis >= distance)
                    {
                        float lerpValue = (dis - (NowDis - distance)) / dis;
                        Vector3 pos = data[i][j - 1] + (data[i][j] - data[i][j - 1]) * lerpValue;
                        NowDis -= distance;
                        // Grows the arrow pool when a line needs more arrows than it holds.
                        if (t >= lineList[line].Count)
                        {
                            AddArrow(line, lineList[line]);
                        }
                        LineRenderer arrow = lineList[line][t];
                        // Arrows are placed at world positions from the engine data, so this must
                        // happen before the points are converted to local space below.
                        arrow.transform.position = pos;
                        Vector3 rot = data[i][j] - data[i][j - 1];
                        // Pointing the arrow's forward axis along the segment lines it up with the
                        // field direction, since each arrow is drawn along its local z axis.
                        arrow.transform.forward = rot;
                        arrow.gameObject.SetActive(true);
                        t++;
                    }
                }
                line.SetVertexCount(data[i].Length);
                // The points are converted in place into the Lines transform's local space, which
                // matches useWorldSpace being false. This overwrites the arrays that were passed
                // in. The pooled line sits at zero local offset under Lines, so the points appear
                // where the engine placed them.
                for (int j = 0; j < data[i].Length; j++)
                {
                    data[i][j] = lines.InverseTransformPoint(data[i][j]);
                }
                line.SetPositions(data[i]);
            }
        }
 

        /// <summary>
        /// Adds to a field line's pool one arrow: a two-point line along its own forward axis.
        /// </summary>
        private void AddArrow(LineRenderer line, List<LineRenderer> arrows)
        {
            var arrow = GetLineRenderer("arrow", line.transform, arrowStartWidth, arrowEndWidth, arrowTex);
            arrows.Add(arrow);
            arrow.SetVertexCount(2);
            arrow.SetPositions(new Vector3[] { new Vector3(0, 0, 0), new Vector3(0, 0, arrowEndWidth) });
            arrow.useWorldSpace = false;
        }

        private LineRenderer GetLineRenderer(string name, Transform parent, float startwidth, float endwidth, Texture tex)
        {
            LineRenderer lineRender = CreateLineRenderer(name, parent, startwidth, endwidth, tex);
            // Every new renderer starts active; DrawLine hides the pooled ones straight
            // afterwards.
            lineRender.gameObject.SetActive(true);
            return lineRender;
        }

        private LineRenderer CreateLineRenderer(string name, Transform parent, float startwidth, float endwidth, Texture arrowTex)
        {
            GameObject gameobj = new GameObject(name);
            gameobj.transform.parent = parent;
            gameobj.transform.localPosition = Vector3.zero;
            gameobj.transform.localRotation = Quaternion.identity;
            //Layer设置为继承父层
            gameobj.layer = this.gameObject.layer;
            LineRenderer line = gameobj.AddComponent<LineRenderer>();
            line.useWorldSpace = true;
            line.startWidth = startwidth;
            line.endWidth = endwidth;
            //设置材质
            Material mat = new Material(ResourceHelper.LoadShader("Custom/Additive"));
            if (mat != null)
            {
                mat.SetColor("_TintColor", new Color(1, 0, 0, 0.35f));
                mat.SetTexture("_MainTex", arrowTex);
                line.material = mat;
                // A queue of 3001 draws this just after Unity's Transparent queue value of 3000.
                line.material.renderQueue = 3001;
            }
            return line;
        }

        private void ChangeLineRenderer(LineRenderer line, Transform parent, float startwidth, float endwidth, Texture arrowTex)
        {
            line.transform.parent = parent;
            line.startWidth = startwidth;
            line.endWidth = endwidth;
            line.material.SetTexture("_MainTex", arrowTex);
        }
        #region 头发屑

        private TouFaXieCtrl toufaxie01;

        /// <summary>
        /// Each call adds a new TouFaXieCtrl component to this object and keeps only the latest
        /// reference for Stop.
        /// </summary>
        public void InitTouPiXie(string path01,string path02)
        {
            List<string> path = new List<string>();
            path.Add(path01);
            path.Add(path02);
            toufaxie01= this.gameObject.AddComponent<TouFaXieCtrl>();
            toufaxie01.Init(path);
        }
        public void InitTouPiXie(List<string> path)
        {
            toufaxie01 = this.gameObject.AddComponent<TouFaXieCtrl>();
            toufaxie01.Init(path);
        }
 

        public void Stop()
        {
            // Does nothing before either InitTouPiXie overload has run.
            if (toufaxie01 != null)
            {
                toufaxie01.Stop();
            }
        }
        public void DrawElectroTouFaXie(List<Vector3> list, int maxPoints, float stepDistance)
        {
           
        }
        #endregion
    }
}

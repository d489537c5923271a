/*
 * Records the world position and rotation of a target object on each fixed step. It shows the
 * recorded path as a solid line, a dashed line, or a series of ghost copies, picked by the global
 * "TrajactoryType" setting. InitPath must run first: it registers with the PathTrackManager
 * singleton, finds the target and clone objects, loads ten material copies, and builds five
 * LineRenderers keyed 0–4, each with matching position and rotation lists. StartDrawTrack and
 * StopDrawTrack bracket one recording into slot CurrentRL, which advances modulo 5 on each stop,
 * so up to five paths can coexist in their own colors. Setting changes reach TrackListener through
 * the manager's event, which re-reads the sampling time, the color and the display mode.
 */
using System.Collections.Generic;
using UnityEngine;
using Autofac;
using RalvoRo.LabFramework;

namespace VLabGeneralAbility
{
    public class PathTrackCtrl : MonoBehaviour
    {
        /// <summary>
        /// The component's own reference, used as the key when adding, removing and reordering this
        /// tracker in the manager's _trackList.
        /// </summary>
        PathTrackCtrl _pathscrip;   //自身

        /// <summary>
        /// Object whose transform is sampled; it is the host object itself when InitPath receives a
        /// null path.
        /// </summary>
        GameObject _obj;            //原始物体
        /// <summary>
        /// Template copied to make each ghost; copies are activated after instantiation, so the
        /// template itself may stay inactive.
        /// </summary>
        GameObject _cloneObj;       //克隆用虚影

        //每5个为一组
        Material fullLineMat0;      //全实体线材质
        /// <summary>
        /// Each of these ten materials is an instantiated copy made in LoadRTMat, so recoloring one
        /// slot leaves the loaded asset and the other slots unchanged; index n of _fullLineMat and
        /// _dottedLineMat holds pair n.
        /// </summary>
        Material dottedLineMat0;    //虚线材质
        Material fullLineMat1;      //全实体线材质
        Material dottedLineMat1;    //虚线材质
        Material fullLineMat2;      //全实体线材质
        Material dottedLineMat2;    //虚线材质
        Material fullLineMat3;      //全实体线材质
        Material dottedLineMat3;    //虚线材质
        Material fullLineMat4;      //全实体线材质
        Material dottedLineMat4;    //虚线材质

        /// <summary>
        /// Set between StartDrawTrack and StopDrawTrack or DestroyTrack; FixedUpdate samples only
        /// while it is true.
        /// </summary>
        bool doDraw = false;                                        //是否开始记录
        /// <summary>
        /// Overwritten from the "TrajactoryStepTime" setting by TrackListener; in ghost mode it
        /// sets the spacing of live ghosts, and SwitchToShadow uses it to stride through stored
        /// samples.
        /// </summary>
        public float SamplingTime = 0.02f;                          //两次虚影采样间的时间差，单位为秒
        /// <summary>
        /// Accumulates Time.deltaTime across fixed steps and is reset to 0 each time a ghost is
        /// spawned.
        /// </summary>
        float m_fCurrentTime = 0f;                                  //虚影采样时间计时器，已经过的时间
        /// <summary>
        /// Ghost copies in creation order; during live sampling the oldest is destroyed once more
        /// than 50 exist.
        /// </summary>
        List<GameObject> _shadowTrack = new List<GameObject>();     //保存已经创建的虚影

        List<Material> _fullLineMat = new List<Material>();
        List<Material> _dottedLineMat = new List<Material>();

        /// <summary>
        /// All three dictionaries share keys 0–4, one per slot, and are filled together in
        /// InitLineRenderObj; DoSamplePoint appends to the position and rotation lists in step, so
        /// index j in both describes the same sample.
        /// </summary>
        Dictionary<int, LineRenderer> _lrList = new Dictionary<int, LineRenderer>();
        Dictionary<int, List<Vector3>> _postList = new Dictionary<int, List<Vector3>>();
        Dictionary<int, List<Quaternion>> _rotateList = new Dictionary<int, List<Quaternion>>();
        /// <summary>
        /// Slot being recorded; StopDrawTrack advances it 0→1→…→4→0, and the manager resets it to 0
        /// when trails are switched on.
        /// </summary>
        int _currentRL = 0;     //当前实例化对象

        public int CurrentRL { set { _currentRL = value; } get { return _currentRL; } }
        public bool _currentActive = false;
        /// <summary>
        /// Must be true for FixedUpdate to sample; the manager sets it for the first three trackers
        /// in its list, and DestroyTrack and OnDestroy clear it.
        /// </summary>
        public bool _activeStatus = false;
        int _nextColorIndex = 0;
        
        // 颜色排列：红 黑 蓝 绿 橙 黄
        Color[] Colors = { Color.red, Color.black, Color.blue, Color.green, new Color(0.9647F, 0.5411F, 0.04313F, 1), Color.yellow };
        /// <summary>
        /// Index into Colors for the next recording; StartDrawTrack uses it and then increments it,
        /// wrapping 5 back to 0.
        /// </summary>
        int _ColorIndex = 0;   // this variable represent the index of the order in all six colors,increase at start; 
        /// <summary>
        /// Event handler, also called once at the end of InitPath. SwitchColor recolors the current
        /// slot before SwitchTrack redraws all slots in the selected mode.
        /// </summary>
        void TrackListener()
        {
            IGlobalSetting gs = DependencyInjection.Container.Resolve<IGlobalSetting>();
            SamplingTime = gs.GetValue<float>("TrajactoryStepTime");
            SwitchColor();
            SwitchTrack();
        }

        /// <summary>
        /// path is a child path under this transform for the sampled object, or null for the host
        /// itself; _clonePath locates the ghost template. The final calls depend on order:
        /// materials must exist before the line renderers take them, and both before TrackListener
        /// recolors and redraws.
        /// </summary>
        public void InitPath(string path,string _clonePath)
        {
            // Subscribing makes later setting changes re-run TrackListener for this tracker.
            if (MonoSingleton<PathTrackManager>.Instance != null)
            {
                MonoSingleton<PathTrackManager>.Instance.onTrackDataChange.AddListener(TrackListener);
            }
            _pathscrip = transform.GetComponent<PathTrackCtrl>();
            MonoSingleton<PathTrackManager>.Instance._trackList.Add(_pathscrip);
            if (path == null)
                _obj = transform.gameObject;
            else
                _obj = FindUtility.FindChild(transform, path).gameObject;
            // Logs the bad path; execution continues.
            if (_obj == null)
            {
                Debug.LogError(string.Format("无法找到目标对象，错误的路径:{0}", path));
            }

            _cloneObj = FindUtility.FindChild(transform, _clonePath).gameObject;
            
            LoadRTMat();
            InitLineRenderObj();
            TrackListener();
           
        }

        /// <summary>
        /// Loads ten material assets and instantiates each one, then lists them so that
        /// _fullLineMat[n] and _dottedLineMat[n] belong to slot n.
        /// </summary>
        void LoadRTMat()
        {
            fullLineMat0 = Instantiate(ResourceHelper.Load<Material>("Material/TrackMat/TrackFullLine0"));
            dottedLineMat0 = Instantiate(ResourceHelper.Load<Material>("Material/TrackMat/TrackDottedLine0"));
            fullLineMat1 = Instantiate(ResourceHelper.Load<Material>("Material/TrackMat/TrackFullLine1"));
            dottedLineMat1 = Instantiate(ResourceHelper.Load<Material>("Material/TrackMat/TrackDottedLine1"));
            fullLineMat2 = Instantiate(ResourceHelper.Load<Material>("Material/TrackMat/TrackFullLine2"));
            dottedLineMat2 = Instantiate(ResourceHelper.Load<Material>("Material/TrackMat/TrackDottedLine2"));
            fullLineMat3 = Instantiate(ResourceHelper.Load<Material>("Material/TrackMat/TrackFullLine3"));
            dottedLineMat3 = Instantiate(ResourceHelper.Load<Material>("Material/TrackMat/TrackDottedLine3"));
            fullLineMat4 = Instantiate(ResourceHelper.Load<Material>("Material/TrackMat/TrackFullLine4"));
            dottedLineMat4 = Instantiate(ResourceHelper.Load<Material>("Material/TrackMat/TrackDottedLine4"));

            _fullLineMat.Add(fullLineMat0); _fullLineMat.Add(fullLineMat1); _fullLineMat.Add(fullLineMat2); _fullLineMat.Add(fullLineMat3); _fullLineMat.Add(fullLineMat4);
            _dottedLineMat.Add(dottedLineMat0); _dottedLineMat.Add(dottedLineMat1); _dottedLineMat.Add(dottedLineMat2); _dottedLineMat.Add(dottedLineMat3); _dottedLineMat.Add(dottedLineMat4);
        }

        /// <summary>
        /// Creates five GameObjects with LineRenderers under the object named "PathTrackManager",
        /// on layer "LabObject". Each starts empty, 0.002 wide, with the solid material, and gets
        /// empty position and rotation lists. If that parent is not found, no slots are created and
        /// the dictionaries stay empty.
        /// </summary>
        void InitLineRenderObj()
        {
            GameObject parentObj = GameObject.Find("PathTrackManager");
            if (parentObj != null)
            {
                for (int i = 0; i < 5; i++)                 //每种LineRender需要创建5个
                {
                    GameObject obj = new GameObject("LineRender" + i);
                    LineRenderer lr = obj.AddComponent<LineRenderer>();
                    obj.transform.SetParent(parentObj.transform);
                    obj.layer = LayerMask.NameToLayer("LabObject");
                    _lrList.Add(i, lr);
                    //默认为全实体线
                    lr.material = _fullLineMat[i];
                    lr.startWidth = 0.002f;
                    lr.endWidth = 0.002f;
                    lr.positionCount = 0;
                    List<Vector3> postList = new List<Vector3>();
                    _postList.Add(i, postList);
                    List<Quaternion> rotateList = new List<Quaternion>();
                    _rotateList.Add(i, rotateList);
                    //保证材质在play前为红色
                    _fullLineMat[i].color = Color.red;
                    _dottedLineMat[i].color = Color.red;
                }
            }
        }
        //判断轨迹颜色
        void SwitchColor()
        {
            // Maps "TrajactoryColorType" 0–5 to the same order as Colors and stores it in
            // _ColorIndex; an unknown value logs an error, leaves _ColorIndex unchanged and paints
            // the current slot white.
            Color color = Color.white;
            IGlobalSetting gs = DependencyInjection.Container.Resolve<IGlobalSetting>();
            switch (gs.GetValue<int>("TrajactoryColorType"))
            {
                case 0:
                    color = Color.red;
                    _ColorIndex = 0;
                    break;
                case 1:
                    color = Color.black ;
                    _ColorIndex = 1;
                    break;
                case 2:
                    color = Color.blue;
                    _ColorIndex = 2;
                    break;
                case 3:
                    color = Color.green;
                    _ColorIndex = 3;
                    break;
                case 4:
                    color = new Color(0.9647F, 0.5411F, 0.04313F, 1);
                    _ColorIndex = 4;
                    break;
                case 5:
                    color = Color.yellow;
                    _ColorIndex = 5;
                    break;
                default:
                    Debug.LogError("invalid color type");
                    break;
            }
            SetCurrentColor(color);
            
            // While recording, the current slot already shows the chosen color, so the index moves
            // one past it for the next start; e.g. type 5 while drawing leaves index 0.
            if (doDraw)
            {
                _ColorIndex = _ColorIndex + 1;
                if (_ColorIndex > 5)
                {
                    _ColorIndex = 0;
                }
            }
        }
        /// <summary>
        /// Recolors only slot CurrentRL, both its solid and dashed materials, so the other slots
        /// keep their colors.
        /// </summary>
        void SetCurrentColor(Color value)
        {
            _fullLineMat[CurrentRL].color = value;
            _dottedLineMat[CurrentRL].color = value;
        }
        //判断模式
        void SwitchTrack()
        {
            IGlobalSetting gs = DependencyInjection.Container.Resolve<IGlobalSetting>();
            // 0 means ghosts, 1 a solid line and 2 a dashed line; other values only log.
            switch (gs.GetValue<int>("TrajactoryType"))
            {
                case 0:
                    SwitchToShadow();
                    break;
                case 1:
                    SwitchToFullLine();
                    break;
                case 2:
                    SwitchToDottedLine();
                    break;
                default:
                    Debug.LogError("invalid TrajactoryType");
                    break;
            }

        }
        //虚线
        void SwitchToDottedLine()
        {
            // Dashed mode hides existing ghosts instead of destroying them, then rebuilds each of
            // the five lines from its stored samples using the dashed material; a slot with no
            // samples keeps the position count it had.
            foreach (GameObject obj in _shadowTrack)
            {
                obj.SetActive(false);
            }
            for (int i = 0; i < 5; i++)
            {
                LineRenderer lr = null;
                _lrList.TryGetValue(i, out lr);
                lr.enabled = true;
                lr.material = _dottedLineMat[i];
                List<Vector3> postList = null;
                _postList.TryGetValue(i, out postList);
                if (postList.Count != 0)
                {
                    lr.positionCount = postList.Count;
                    lr.SetPositions(postList.ToArray());
                }
            }
        }
        //虚影
        void SwitchToShadow()
        {
            //全局关闭lr绘制
            for (int i = 0; i < 5; i++)
            {
                // Ghost mode disables all five lines, destroys the existing ghosts, then rebuilds
                // ghosts from each slot's stored samples.
                LineRenderer lr = null;
                _lrList.TryGetValue(i, out lr);
                lr.enabled = false;
            }
            //全局销毁已有虚影
            if (_shadowTrack.Count != 0)
            {
                foreach (GameObject obj in _shadowTrack)
                {
                    Destroy(obj);
                }
                _shadowTrack.Clear();
            }
            for (int i = 0; i < 5; i++)
            {
                List<Vector3> postList = null;
                _postList.TryGetValue(i, out postList);
                List<Quaternion> rotateList = null;
                _rotateList.TryGetValue(i, out rotateList);
                //生产虚影复制组件
                if (postList.Count != 0)
                {
                    // A zero sampling time stops the rebuild at this slot, so later slots get no
                    // ghosts.
                    if (SamplingTime == 0)
                        return;
                    //待生成克隆物体的数量为 postlist总数 除以 采样时间和fixedupdate的时间比值
                    IVLabCommon labCommon = DependencyInjection.Container.Resolve<IVLabCommon>();
                    // Samples are stored once per fixed step, taken here as 0.02 s, so the stride
                    // is SamplingTime/0.02 truncated, with a minimum of 1. For example, 0.1 gives
                    // stride 5 and ghosts at samples 0, 5, 10…, while 0.03 gives stride 1. The
                    // loop stops before the last sample, which gets its own ghost after the loop.
                    for (int j = 0; j < postList.Count - 1; j = j + Mathf.Max(1, (int)(SamplingTime / 0.02)))        //位置状态
                    {
                        GameObject obj = Instantiate(_cloneObj, postList[j], rotateList[j], labCommon.RootTransform);
                        obj.layer = LayerMask.NameToLayer("LightSource");
                        obj.SetActive(true);
                        _shadowTrack.Add(obj);
                    }
                    // This end-of-path ghost keeps the clone's own layer instead of "LightSource".
                    GameObject obj1 = Instantiate(_cloneObj, postList[postList.Count - 1], rotateList[rotateList.Count - 1], labCommon.RootTransform);
                    obj1.SetActive(true);
                    _shadowTrack.Add(obj1);
                }
            }
        }
        //全实体线
        void SwitchToFullLine()
        {
            // Same as dashed mode, but with the solid materials.
            foreach (GameObject obj in _shadowTrack)
            {
                obj.SetActive(false);
            }
            for (int i = 0; i < 5; i++)
            {
                LineRenderer lr = null;
                _lrList.TryGetValue(i, out lr);
                lr.enabled = true;
                lr.material = _fullLineMat[i];
                List<Vector3> postList = null;
                _postList.TryGetValue(i, out postList);
                if (postList.Count != 0)
                {
                    lr.positionCount = postList.Count;
                    lr.SetPositions(postList.ToArray());
                }
            }
        }

        /// <summary>
        /// Does nothing while the manager's isOpen is false. On the first call after a stop, it
        /// empties slot CurrentRL's line and sample lists, paints the slot Colors[_ColorIndex] and
        /// advances the index. Calls made while already drawing only keep doDraw set.
        /// </summary>
        public void StartDrawTrack()
        {
            if (MonoSingleton<PathTrackManager>.Instance.isOpen)
            {
                if (doDraw == false)                //如果doDraw在开始之前为false
                {
                    LineRenderer lr = null;
                    _lrList.TryGetValue(CurrentRL, out lr);
                    //清空lr
                    lr.positionCount = 0;
                    //清空LineRender的轨迹坐标信息
                    List<Vector3> postList = null;
                    _postList.TryGetValue(CurrentRL, out postList);
                    postList.Clear();
                    List<Quaternion> rotateList = null;
                    _rotateList.TryGetValue(CurrentRL, out rotateList);
                    rotateList.Clear();
                    //将绘图颜色设置为期间最近要绘的颜色 Color[_ColorIndex]
                    _fullLineMat[CurrentRL].color = Colors[_ColorIndex];
                    _dottedLineMat[CurrentRL].color = Colors[_ColorIndex];
                    //等价于开始按钮按下
                    _ColorIndex++;
                    if (_ColorIndex > 5)
                    {
                        _ColorIndex = 0;
                    }
                }
                doDraw = true;
            }
        }
        /// <summary>
        /// Ending a recording moves on to the next of five slots so the finished path stays
        /// visible; the sixth recording reuses slot 0 and clears it on start. Calling this when not
        /// drawing changes nothing.
        /// </summary>
        public void StopDrawTrack()
        {
            if (doDraw) //doDraw在启动前为true
            {
                doDraw = false;
                //当前组+1
                CurrentRL++;
                if (CurrentRL > 4)
                    CurrentRL = 0;
            }
        }
        /// <summary>
        /// Entry point used by the manager; see DestroyTrack for what is cleared.
        /// </summary>
        public void CleanTrack()
        {
            DestroyTrack();
        }
        /// <summary>
        /// On each fixed step, records a sample for the current slot and then applies it for the
        /// display mode. Nothing happens unless both doDraw and _activeStatus are true.
        /// </summary>
        private void FixedUpdate()
        {
            if (doDraw)
            {
                if (!_activeStatus)
                    return;
                DoSamplePoint();
                IGlobalSetting gs = DependencyInjection.Container.Resolve<IGlobalSetting>();
                switch (gs.GetValue<int>("TrajactoryType"))
                {
                    case 0:                         //虚影采样
                        // The step that reaches the threshold spawns a ghost and resets the timer
                        // without adding time; e.g. SamplingTime 0.06 with 0.02 s steps spawns
                        // roughly every fourth step.
                        if (m_fCurrentTime >= SamplingTime)
                        {
                            m_fCurrentTime = 0;
                            DoShadowSampling();
                        }
                        else
                        {
                            m_fCurrentTime = m_fCurrentTime + Time.deltaTime;
                        }
                        break;
                    case 1:                          //全实体线
                        DoLineSampling();
                        break;
                    case 2:                          //虚线
                        DoLineSampling();
                        break;

                }
            }
      
        }
        //LineRender、Shadow共用的坐标系
        void DoSamplePoint()
        {
            // Appends the target's position and rotation to slot CurrentRL, skipping the sample
            // when the target is within 0.001 units of the last stored position, so an object at
            // rest adds no points.
            List<Vector3> _postList1 = null;
            _postList.TryGetValue(CurrentRL, out _postList1);
            List<Quaternion> _rotateList1 = null;
            _rotateList.TryGetValue(CurrentRL, out _rotateList1);
            if (_postList1.Count > 0)
            {
                Vector3 pos = _postList1[_postList1.Count - 1];
                if (Vector3.Distance(pos, _obj.transform.position) <= 0.001)
                { 
                        return;
                }
            }

            //没有执行return则添加当前坐标信息
            _postList1.Add(_obj.transform.position);
            _rotateList1.Add(_obj.transform.rotation);
        }
        //LineRender采样
        void DoLineSampling()
        {
            // Pushes slot CurrentRL's samples into its LineRenderer, then trims. Beyond 800
            // points, the oldest position is removed, along with one rotation to keep both lists
            // the same length. Trimming happens after drawing, so this step's line may hold 801
            // points.
            LineRenderer _lr = null;
            _lrList.TryGetValue(CurrentRL, out _lr);
            List<Vector3> _postList1 = null;
            _postList.TryGetValue(CurrentRL, out _postList1);
            List<Quaternion> _rotateList1 = null;
            _rotateList.TryGetValue(CurrentRL, out _rotateList1);
            //LineRender开始幅值更新根据
            if (_postList.Count > 1)
            {
                _lr.positionCount = _postList1.Count;
                _lr.SetPositions(_postList1.ToArray());
                //如果轨迹过长，自动删除多余的
                CheckLineAutoDelete(ref _postList1);
                if (_rotateList1.Count > _postList1.Count)
                {
                    _rotateList1.RemoveAt(0);
                }
            }
        }
        //Shadow采样
        void DoShadowSampling()
        {
            // Skips spawning when the object is within 0.00001 units of the newest ghost, so a
            // still object does not stack copies.
            if (_shadowTrack.Count > 0)
            {
                GameObject _oldShadowObj = _shadowTrack[_shadowTrack.Count - 1];
                if (Vector3.Distance(_oldShadowObj.transform.position, _obj.transform.position) <= 0.00001f)
                    return;
            }
            GameObject obj = null;
            IVLabCommon labCommon = DependencyInjection.Container.Resolve<IVLabCommon>();
            obj = Instantiate(_cloneObj, _obj.transform.position, _obj.transform.rotation, labCommon.RootTransform) as GameObject;
            obj.layer = LayerMask.NameToLayer("LightSource");
            obj.SetActive(true);
            _shadowTrack.Add(obj);
            //如果虚影过多，自动删除多余的
            CheckTrackAutoDelete();
        }

        /// <summary>
        /// Removes at most one entry per call; because it runs on every line-sampling step, the
        /// list stays near 800.
        /// </summary>
        void CheckLineAutoDelete(ref List<Vector3> _obj)
        {
            if (_obj.Count > 800)
            {
                _obj.RemoveAt(0);
            }
        }
        /// <summary>
        /// Caps live ghosts at 50 by destroying the oldest, one per call.
        /// </summary>
        void CheckTrackAutoDelete()
        {
            if (_shadowTrack.Count > 50)
            {
                GameObject obj = _shadowTrack[0];
                _shadowTrack.RemoveAt(0);
                Destroy(obj);
            }
        }


        /// <summary>
        /// The null test skips ghosts already destroyed through Unity's overloaded null comparison.
        /// </summary>
        void DestroyShadow()
        {
            if (_shadowTrack.Count != 0)
            {
                foreach (GameObject obj in _shadowTrack)
                {
                    if (obj != null)
                    {
                        Destroy(obj);
                    }
                }
                _shadowTrack.Clear();
            }
        }
        /// <summary>
        /// Stops recording, clears activation, destroys ghosts, and empties every slot's line and
        /// samples; the LineRenderers, materials and CurrentRL are kept for reuse.
        /// </summary>
        void DestroyTrack()
        {
            doDraw = false;
            _activeStatus = false;
            DestroyShadow();
            for (int i = 0; i < _lrList.Count; i++)
            {
                LineRenderer lr = null;
                _lrList.TryGetValue(i, out lr);
                lr.positionCount = 0;
                List<Vector3> postList = null;
                _postList.TryGetValue(i, out postList);             //清空轨迹坐标信息
                postList.Clear();
                List<Quaternion> rotateList = null;
                _rotateList.TryGetValue(i, out rotateList);         //清空轨迹旋转信息
                rotateList.Clear();             

            }
        }
        /// <summary>
        /// Called from OnDestroy. Empties each slot and destroys its LineRenderer object, which is
        /// parented under the "PathTrackManager" object and so would not be removed along with this
        /// one.
        /// </summary>
        void DestroyLineRenderer()
        {

            //清空所有lr坐标信息
            for (int i = 0; i < _lrList.Count; i++)
            {
                LineRenderer lr = null;
                _lrList.TryGetValue(i, out lr);
                if (lr != null)
                {
                    lr.positionCount = 0;
                }
                List<Vector3> postList = null;
                _postList.TryGetValue(i, out postList);             //清空轨迹坐标信息
                postList.Clear();
                List<Quaternion> rotateList = null;
                _rotateList.TryGetValue(i, out rotateList);         //清空轨迹旋转信息
                rotateList.Clear();
                //如果lr不为空，则销毁之
                if (null != lr)
                {
                    DestroyObject(lr.gameObject);
                }

            }
        }
        /// <summary>
        /// Non-positive widths are rejected with an error; otherwise every existing slot gets the
        /// same start and end width.
        /// </summary>
        public void SetLineWidth(float value)
        {
            if (value <= 0)
            {
                Debug.LogError(string.Format("轨迹线宽度参数错误，不能小于等于0"));
                return;
            }
            else
            {
                for (int i = 0; i < _lrList.Count; i++)
                {
                    LineRenderer lr = null;
                    _lrList.TryGetValue(i, out lr);
                    if (null != lr)
                    {
                        lr.startWidth = lr.endWidth = value;
                    }
                }
            }
        }

        /// <summary>
        /// Tears down ghosts and line objects, then removes this tracker from the manager's list.
        /// </summary>
        public void OnDestroy()
        {
            doDraw = false;
            _activeStatus = false;
            DestroyShadow();
            DestroyLineRenderer();
            MonoSingleton<PathTrackManager>.Instance._trackList.Remove(_pathscrip);
        }

        /// <summary>
        /// Moves this tracker to the front of the manager's list and has the manager re-apply its
        /// first-three-active rule, so selecting a fourth tracker stops and clears the one pushed
        /// to position four.
        /// </summary>
        public void SetCurrentActive()
        {
            MonoSingleton<PathTrackManager>.Instance._trackList.Remove(_pathscrip);
            MonoSingleton<PathTrackManager>.Instance._trackList.Insert(0, _pathscrip);
            MonoSingleton<PathTrackManager>.Instance.SetListSequence();
        }
    }
}

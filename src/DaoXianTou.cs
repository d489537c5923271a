/*
 * Manages a wire end that finds nearby terminal objects and joins to one through a fixed joint.
 * While the state is Detecting, Update runs Detect every frame. Detect tells every terminal inside
 * DetectRange that a wire end is near, and tells the nearest one inside DetectAbsorbRange that it
 * is in the attach zone. StopDetect or TryAbsorb connects the joint to that nearest terminal if it
 * accepts the link, and reports the result through the absorb or fail callback. Every new attach
 * first detaches the current one. Distances are measured in screen space through the main camera,
 * except on PSVR, where world distance times 400 is used.
 */
using System.Collections.Generic;
using UnityEngine;
using RalvoRo.LabFramework;

namespace VLabGeneralAbility
{

    public class DaoXianTou : DaoXianTouMaterial
    {
        /// <summary>
        /// Radii for the two detectors. Off PSVR they are screen distances from WorldToScreenPoint.
        /// On PSVR they are world distances divided by 400, so 150 means 0.375 units and 50 means
        /// 0.125 units.
        /// </summary>
        public float DetectRange { get; set; } = 150;
        public float DetectAbsorbRange { get; set; } = 50;

        //  拖动接线柱
        LabFixedJoint _jointCom;
        /// <summary>
        /// Awake limits this detector to 1000 results and the absorb detector to 1, so only the
        /// single nearest terminal can be joined.
        /// </summary>
        JieXianZhuScreenDetector _detector = new JieXianZhuScreenDetector();
        JieXianZhuScreenDetector _absobedDetector = new JieXianZhuScreenDetector();

        /// <summary>
        /// Each callback gets this wire end and the terminal involved. All three are optional, and
        /// each is called only when it has been set.
        /// </summary>
        System.Action<DaoXianTou, DaoXianConnectPoint> _absorbCallback;
        System.Action<DaoXianTou, DaoXianConnectPoint> _unAbsorbCallback;
        System.Action<DaoXianTou, DaoXianConnectPoint> _absorbFailCallback;

        BoxCollider _collider;
        GameObject _effectContainer;
        StateManager _stateMgr;

        /// <summary>
        /// Moves the end back onto its joint target if the joint exists.
        /// </summary>
        public void RefreshPosition()
        {
            if (_jointCom)
            {
                _jointCom.Follow();
            }
        }

        protected override void Awake()
        {
            base.Awake();

            //  和导线插孔连接的关节
            _jointCom = gameObject.AddComponent<LabFixedJoint>();
            // PSVR leaves the detectors' camera unset; the screen detector then uses world
            // positions.
            if (!PlatformUtl.IsPSVR())
            {
                _detector.camera = LabCameraMgr.Instance.GetCamera(LabCameraType.Main).CameraObject;
                _absobedDetector.camera = LabCameraMgr.Instance.GetCamera(LabCameraType.Main).CameraObject;
            }
            _detector.maxCount = 1000;
            _absobedDetector.maxCount = 1;
            _effectContainer = FindUtility.FindChildGameObject(transform, "effectContainer");
            if (_effectContainer)
            {
                GameObject temp = ResourceHelper.Load<GameObject>("Effects/effect_line_selected");
                if (temp)
                {
                    //实例化特效
                    var loadGameObj = GameObject.Instantiate(temp);
                    loadGameObj.transform.SetParent(_effectContainer.transform);
                    Util.NormalTransform(loadGameObj.transform);
                }

                // The container starts hidden. EffectActive turns it on.
                _effectContainer.SetActive(false);
            }
            _collider = GetComponent<BoxCollider>();

            // Creates _stateMgr in the Idle state. StartDetect and StopDetect need it, so they
            // only work after Awake.
            OnInitState();
        }

        private void Update()
        {
            if (_stateMgr != null)
            {
                _stateMgr.Update();
            }
        }

        void OnDrawGizmos()
        {
            if (!PlatformUtl.IsPSVR())
            {
                Camera camera = LabCameraMgr.Instance.GetCamera(LabCameraType.Main).CameraObject;
                Vector3 wordlPosition = camera.WorldToScreenPoint(transform.position);
                Util.Debug.DrawScreenCircle(camera, wordlPosition, DetectRange, 36);
                Util.Debug.DrawScreenCircle(camera, wordlPosition, DetectAbsorbRange, 36);
            }
        }

        //  显隐选中特效
        public bool EffectActive
        {
            get {
                // Reads false when no effect container was found.
                return _effectContainer ? _effectContainer.activeSelf : false;
            }
            set {
                if (_effectContainer)
                {
                    _effectContainer.SetActive(value);
                }
            }
        }

        public void SetAbsorbCallback(System.Action<DaoXianTou, DaoXianConnectPoint> callback)
        {
            _absorbCallback = callback;
        }
        public void SetUnAbsorbCallback(System.Action<DaoXianTou, DaoXianConnectPoint> callback)
        {
            _unAbsorbCallback = callback;
        }
        public void SetAbsorbFailCallback(System.Action<DaoXianTou, DaoXianConnectPoint> callback)
        {
            _absorbFailCallback = callback;
        }

        /// <summary>
        /// 直接吸附
        /// </summary>
        /// <param name="obj">吸附的目标</param>
        public bool DirectAbsorb(GameObject obj)
        {
            if (null == obj)
            {
                return false;
            }

            DaoXianConnectPoint connectPoint= obj.GetComponent<DaoXianConnectPoint>();
            if (null == connectPoint)
            {
                return false;
            }
            // Detaches before the link check, so a rejected attempt still leaves this end
            // unconnected.
            TryUnAbsorb();
            if (connectPoint.CheckLeapCanLink())
            {
                _jointCom.connectedBody = connectPoint.gameObject;
                // The terminal is told which wire end holds it, by instance id. TryUnAbsorb passes
                // the same id when releasing it.
                connectPoint.AdsorbDaoXianTou(GetInstanceID());

                // 吸附成功
                if (_absorbCallback != null)
                {
                    _absorbCallback(this, connectPoint);
                }
                return true;
            }
            else
            {
                if (_absorbFailCallback != null)
                {
                    _absorbFailCallback(this, connectPoint);
                }
                return false;
            }
        }
        /// <summary>
        /// Has no effect if the object has no BoxCollider.
        /// </summary>
        public void SetColliderSize(Vector3 center, Vector3 size)
        {
            if (null != _collider)
            {
                _collider.center = center;
                _collider.size = size;
            }
        }

        /// <summary>
        /// Releases any current link and switches to Detecting, which makes Update call Detect
        /// every frame.
        /// </summary>
        public void StartDetect()
        {
            TryUnAbsorb();
            _stateMgr.Change((int)EState.Detecting);
        }
        /// <summary>
        /// Attempts a join at the current position, then goes Idle. The join is tried before the
        /// state change.
        /// </summary>
        public void StopDetect()
        {
            TryAbsorb();
            _stateMgr.Change((int)EState.Idle);
        }
        /// <summary>
        /// Always releases the current link, even when nothing is in range to replace it.
        /// </summary>
        public void TryAbsorb()
        {
            TryUnAbsorb();

            UpdateDetector();
            _absobedDetector.Detector((nodes) =>
            {
                // Detector calls back only with a non-empty array, so nodes[0] exists. With
                // maxCount 1 it is the nearest terminal inside DetectAbsorbRange.
                DaoXianConnectPoint conectPoint = nodes[0] as DaoXianConnectPoint;
                if (conectPoint != null)
                {
                    if (conectPoint.CheckLeapCanLink())
                    {
                        _jointCom.connectedBody = conectPoint.gameObject;
                        conectPoint.AdsorbDaoXianTou(GetInstanceID());

                        // 吸附成功
                        if (_absorbCallback != null)
                        {
                            _absorbCallback(this, conectPoint);
                        }
                    }
                    else
                    {
                        if (_absorbFailCallback != null)
                        {
                            _absorbFailCallback(this, conectPoint);
                        }
                    }
                }
            });
        }
        /// <summary>
        /// Notifies the terminal and the unabsorb callback only if the joined body has a
        /// DaoXianConnectPoint. The joint is cleared either way.
        /// </summary>
        public void TryUnAbsorb()
        {
            if (_jointCom && _jointCom.connectedBody)
            {
                DaoXianConnectPoint conectPoint = _jointCom.connectedBody.GetComponent<DaoXianConnectPoint>();
                if (conectPoint != null)
                {
                    conectPoint.DisAbsorbDaoXianTou(GetInstanceID());
                    if (_unAbsorbCallback != null)
                    {
                        _unAbsorbCallback(this, conectPoint);
                    }
                }
                _jointCom.connectedBody = null;
            }
        }

        /// <summary>
        /// Moves up to distance toward relativePosition without passing it. At range 4 and distance
        /// 1, pp is 0.25 and the end moves 1 unit. With distance 10, pp is capped at 1 and the end
        /// lands on the point. When both points coincide, the early return avoids dividing by zero.
        /// </summary>
        public void Relocate(Vector3 relativePosition, float distance)
        {
            Vector3 po = transform.position;
            float dis = Vector3.Distance(po, relativePosition);
            if (dis <= 0)
            {
                return;
            }
            float pp = distance / dis;
            pp = pp > 1 ? 1 : pp;
            transform.position = Vector3.Lerp(po, relativePosition, pp);
        }

        //  事件响应
        void OnInitState()
        {
            // Only Detecting has an update handler, so Idle does nothing per frame.
            _stateMgr = new StateManager();
            _stateMgr.OnUpdate((int)EState.Detecting, () =>
            {
                Detect();
            });

            _stateMgr.Change((int)EState.Idle);
        }

        /// <summary>
        /// Centres both detectors on the current position before each query.
        /// </summary>
        void UpdateDetector()
        {
            _detector.center = transform.position;
            _detector.radius = DetectRange;

            _absobedDetector.center = transform.position;
            _absobedDetector.radius = DetectAbsorbRange;
        }

        /// <summary>
        /// Runs every frame while Detecting. The first pass signals every terminal within
        /// DetectRange (up to 1000). The second signals the nearest terminal within
        /// DetectAbsorbRange.
        /// </summary>
        void Detect()
        {
            UpdateDetector();
            _detector.Detector((nodes) =>
            {
                for (int i = 0; i < nodes.Length; ++i)
                {
                    DaoXianConnectPoint conectPoint = nodes[i] as DaoXianConnectPoint;
                    if (conectPoint != null)
                    {
                        conectPoint.DetectDaoXianTou();
                    }
                }
            });

            _absobedDetector.Detector((nodes) =>
            {
                for (int i = 0; i < nodes.Length; ++i)
                {
                    DaoXianConnectPoint conectPoint = nodes[i] as DaoXianConnectPoint;
                    if (conectPoint != null)
                    {
                        conectPoint.AtAdsorbRegion();
                    }
                }
            });
        }


        //  内部类
        enum EState
        {
            Idle,
            Detecting
        }

        class JieXianZhuDetector
        {
            /// <summary>
            /// Calls fn only when Caculate found at least one node. Null and empty results are
            /// dropped silently.
            /// </summary>
            public void Detector(System.Action<MaterialNode[]> fn)
            {
                MaterialNode[] materialNodes = Caculate();
                if (null != materialNodes && materialNodes.Length > 0)
                {
                    fn(materialNodes);
                }
            }

            protected virtual MaterialNode[] Caculate()
            {
                // Sweeps a sphere of the given radius from center along Vector3.one, then keeps
                // only hits whose object resolves to a JieXianZhuMaterial.
                RaycastHit[] hits = Physics.SphereCastAll(center, radius, Vector3.one);
                if (null == hits)
                {
                    return null;
                }

                // 保留接线柱
                hits = Util.FilterObjects(hits, (item) =>
                {
                    JieXianZhuMaterial jieXianZhu = GetLabMaterial(item.collider.gameObject);
                    return jieXianZhu ? true : false;
                });
                if (0 == hits.Length)
                {
                    return null;
                }

                // 获取距离最近的maxCount个接线柱
                hits = GetMinDistance(hits, maxCount);
                var jieXianZhus = Util.PickObjects(hits, (item) =>
                {
                    return GetLabMaterial(item.collider.gameObject);
                });
                return jieXianZhus;
            }

            protected JieXianZhuMaterial GetLabMaterial(GameObject gameObject)
            {
                return Util.GetLabMaterial<JieXianZhuMaterial>(gameObject);
            }

            private RaycastHit[] GetMinDistance(RaycastHit[] hits, int count = 1)
            {
                return Util.LessObjects(hits, count, (RaycastHit a, RaycastHit b) =>
                {
                    if (a.distance == b.distance)
                    {
                        return 0;
                    }
                    return a.distance > b.distance ? 1 : -1;
                });
            }

            public Vector3 center = Vector3.zero;
            public float radius = 1;
            public int maxCount = 1;
        }

        class JieXianZhuScreenDetector : JieXianZhuDetector
        {
            public Camera camera;

            /// <summary>
            /// Without a camera, and off PSVR, screen positions cannot be computed, so there is no
            /// result.
            /// </summary>
            protected override MaterialNode[] Caculate()
            {
                if (!PlatformUtl.IsPSVR())
                {
                    if (!camera)
                    {
                        return null;
                    }
                }

                distanceList.Clear();
                nodeList.Clear();
                var _jieXianZhus = LabObjectManager.jieXianZhuManager.GetAllData();
                // Works from every registered terminal rather than physics hits, so terminals need
                // no collider to be found.
                CaculateAllDistance(_jieXianZhus, radius,maxCount);

                return nodeList.ToArray();
            }

            /// <summary>
            /// Keeps distanceList sorted in ascending order, with nodeList parallel to it and at
            /// most count entries. For count 1: the first candidate in range fills the empty list,
            /// and its own loop pass inserts nothing because the distances are equal. A later
            /// nearer candidate is inserted at 0 and the last entry is dropped. A farther one is
            /// discarded because the list is full. Equal distances keep the earlier entry.
            /// </summary>
            void CaculateAllDistance(Dictionary<int,JieXianZhuMaterial> data,float radiu, int count = 1)
            {
                // A count of 0 leaves both lists empty.
                if (count == 0)
                {
                    return;
                }
                Vector3 containCenter = Vector3.zero;
                if (PlatformUtl.IsPSVR())
                    containCenter = center;
                else
                    containCenter = camera.WorldToScreenPoint(center);
                foreach (var jieXianZhu in data.Values)
                {
                    Vector3 location = Vector3.zero;
                    if (PlatformUtl.IsPSVR())
                        location = jieXianZhu.transform.position;
                    else
                        location = camera.WorldToScreenPoint(jieXianZhu.transform.position);
                    // Off PSVR this distance also includes the z gap from WorldToScreenPoint,
                    // which is the depth from the camera in world units, on top of the x and y
                    // pixel offset.
                    float distance = Vector3.Distance(containCenter, location);
                    if(PlatformUtl.IsPSVR()) distance*= 400;
                    if (distance < radiu)
                    {
                        bool placed = false;
                        if (distanceList.Count == 0)
                        {
                            distanceList.Add(distance);
                            nodeList.Add(jieXianZhu);
                            placed = true;
                        }
                        for (int i = 0; i < distanceList.Count; i++)
                        {
                            // Room is left, so the new candidate is inserted ahead of the first
                            // farther entry.
                            if (distanceList[i] > distance && distanceList.Count<count)
                            {
                                distanceList.Insert(i, distance);
                                nodeList.Insert(i, jieXianZhu);
                                placed = true;
                                break;
                            }
                            // The list is full, so the new candidate is inserted and the farthest
                            // entry is removed to stay at count.
                            if (distanceList[i] > distance && distanceList.Count == count)
                            {
                                distanceList.Insert(i, distance);
                                nodeList.Insert(i, jieXianZhu);
                                distanceList.RemoveAt(distanceList.Count - 1);
                                nodeList.RemoveAt(nodeList.Count - 1);
                                placed = true;
                                break;
                            }
                        }
                        // Appended at the end only if no farther entry exists and the list still
                        // has room.
                        if (!placed && distanceList.Count < count)
                        {
                            distanceList.Add(distance);
                            nodeList.Add(jieXianZhu);
                        }
                    }
                }
            }

            Data[] CaculateAllDistance(JieXianZhuMaterial[] data)
            {
                Data[] arr = new Data[data.Length];

                Vector3 containCenter = camera.WorldToScreenPoint(center);
                for (int i = 0; i < data.Length; ++i)
                {
                    JieXianZhuMaterial jieXianZhu = data[i];
                    Vector3 jieXianZhuOnScreen = camera.WorldToScreenPoint(jieXianZhu.transform.position);
                    float distance = Vector3.Distance(containCenter, jieXianZhuOnScreen);
                    arr[i].leap = jieXianZhu;
                    arr[i].distance = distance;
                }

                return arr;
            }

            Data[] GetMinDistance(Data[] data, int count = 1)
            {
                return Util.LessObjects<Data>(data, count, (Data a, Data b) =>
                {
                    if (a.distance == b.distance)
                    {
                        return 0;
                    }
                    return a.distance > b.distance ? 1 : -1;
                });
            }

            MaterialNode[] GetMinDistance(List<Data> data, float radiu, int count = 1)
            {
                data.Sort(
                    (Data a, Data b) =>
                {
                    if (a.distance == b.distance)
                    {
                        return 0;
                    }
                    return a.distance > b.distance ? 1 : -1;
                });

                List<MaterialNode> jieXianZhus = new List<MaterialNode>();
                for (int i = 0; i < data.Count; ++i)
                {
                    if (! (i < count))
                    {
                        break;
                    }
                    if(data[i].distance<radiu)
                        jieXianZhus.Add(data[i].leap);
                }
                return jieXianZhus.ToArray();
            }

            /// <summary>
            /// Cleared and refilled on each Caculate call. They are parallel by index.
            /// </summary>
            List<float> distanceList = new List<float>();
            List<JieXianZhuMaterial> nodeList = new List<JieXianZhuMaterial>();
            struct Data
            {
                public JieXianZhuMaterial leap;
                public float distance;
            }
        }
    }
}

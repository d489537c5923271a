/*
 * Builds a physics rope between two points and manages what is attached to each end. CreateRope
 * converts the end points to world space and builds the rope with its collider, renderer and layer
 * settings. It then runs Init, which records the link count and adds a trigger hook at the first
 * and last link. SetConnectBody records a body for either end. Interaction then switches the
 * links, those bodies and the hooks between kinematic and dynamic states, depending on which part
 * of the rope is being handled. ChangeLength, SetBody and RemoveConnectBody work on the same rope,
 * links and hooks.
 */
using PicoGames.QuickRopes;
using System;
using UnityEngine;
using PicoGames.Utilities;
using RalvoRo;

namespace VLabGeneralAbility.Rope
{
    public class VLabRope : VLabBaseRope
    {
        /// <summary>
        /// 绳子交互位置
        /// </summary>
        public enum InteractionPos
        {
            START_HEAD,
            END_HEAD,
            BODY,
            NONE
        }

        /// <summary>
        /// Each hook is a child of an end link's rigidbody and is what joins that end to an
        /// attached body.
        /// </summary>
        protected Connect startHook;                    // 绳子头上挂链接责的挂钩
        protected Connect endHook;                      // 绳子尾部挂链接责的挂钩
      
        public Rigidbody firstIndexRBody;               // 绳子的第一个索引刚体
        public Rigidbody lastIndexRBody;                // 绳子的最后一个索引刚体
        /// <summary>
        /// The active link count at creation, passed to Retract as the lower bound when
        /// ChangeLength shortens the rope.
        /// </summary>
        private int minLinkCount = 0;                   // 绳子的最小节点数

        /// <summary>
        /// Index 0 of SetConnectBody and RemoveConnectBody refers to the start body, index 1 to the
        /// end body. Null means nothing is attached at that end.
        /// </summary>
        private ConnectBody connectStartBody;           // 绳子头连接的刚体
        private ConnectBody connectEndBody;             // 绳子尾连接的刚体
        private RopeRenderer ropeRender;                // 绳子的渲染器
        /// <summary>
        /// Asset bundle package read by Load; while it is empty, every Load call returns null.
        /// </summary>
        private string packageName = string.Empty;      // 仿真绳子的包名
        /// <summary>
        ///  设置绳子的包名
        /// </summary>
        public void SetPackageName(string _name)
        {
            packageName = _name;
        }
        /// <summary>
        /// 创建仿真绳子
        /// </summary>
        public QuickRope CreateRope(GameObject _go, Vector3 _startPos, Vector3 _endPos, ColliderSettings _cs, int _maxLinkCount = 128, float _linkSpacing = 1, float _prefabScale = 1, float _radius = 1, string _ropeMatPath = "", Vector2 _uvTile = default(Vector2), int _edgeCount = 6, int _edgeDetail = 1, int _edgeIndent = 4, int _strandCount = 1, float _strandOffset = 0.75f, float _strandTwist = 0)
        {
            Material ropeMat = null;
            // An empty path uses the built-in Resources material; any other path is loaded from
            // the asset bundle package.
            if (string.IsNullOrEmpty(_ropeMatPath))
                ropeMat = Resources.Load<Material>("Material/Rope");
            else
                ropeMat = Load<Material>(_ropeMatPath);
            return CreateRope(_go, _startPos, _endPos, _cs, _maxLinkCount, _linkSpacing, _prefabScale, _radius, ropeMat, _uvTile, _edgeCount, _edgeDetail, _edgeIndent, _strandCount, _strandOffset, _strandTwist);
        }
        /// <summary>
        /// 创建仿真绳子
        /// </summary>
        public QuickRope CreateRope(GameObject _go, Vector3 _startPos, Vector3 _endPos, ColliderSettings _cs, int _maxLinkCount = 128, float _linkSpacing = 1, float _prefabScale = 1, float _radius = 1, Material _ropeMat = null, Vector2 _uvTile = default(Vector2), int _edgeCount = 6, int _edgeDetail = 1, int _edgeIndent = 4, int _strandCount = 1, float _strandOffset = 0.75f, float _strandTwist = 0)
        {
            // Both end points are given in _go's local space and are turned into world positions
            // before the rope is built.
            _startPos = _go.transform.TransformPoint(_startPos);
            _endPos = _go.transform.TransformPoint(_endPos);
            // No prefab is passed. The callback sets up colliders, resizing, the link cap and a
            // RopeRenderer on the new rope object.
            ropeComponent = GenerateRope(_go, _startPos, _endPos, null, _linkSpacing, _prefabScale, (QuickRope _rope) =>
            {
                _rope.defaultColliderSettings = _cs;
                _rope.canResize = true;
                _rope.maxLinkCount = _maxLinkCount;
                SetGameObjLayer(_rope.gameObject);
                ropeRender = _rope.gameObject.AddComponent<RopeRenderer>();
                ropeRender.SetRenderer(_ropeMat, _uvTile, _edgeCount, _edgeDetail, _edgeIndent, _radius, _strandCount, _strandOffset, _strandTwist, "LabObject");             
            });
            // Init must follow generation because it reads the finished Links array and hangs the
            // hooks on its first and last entries.
            Init();
            // Applies LabObject again to every transform now under the rope object, after Init has
            // added its hooks.
            SetGameObjLayer(ropeComponent.gameObject, "LabObject");
            return ropeComponent;
        }
        /// <summary>
        ///  设置子物体层级
        /// </summary>
        private void SetGameObjLayer(GameObject _tran, string _layer = "LabObject")
        {
            // An empty layer name falls back to LabObject. Every transform in the hierarchy,
            // including _tran's own, is moved to the layer.
            _layer = string.IsNullOrEmpty(_layer) ? "LabObject" : _layer;
            var childs = _tran.GetComponentsInChildren<Transform>();
            foreach (var child in childs)
            {
                child.gameObject.layer = LayerMask.NameToLayer(_layer);
            }
        }
        /// <summary>
        /// 创建球形碰撞体运动物理参数
        /// </summary>
        public ColliderSettings NewSphereColliderSettings(Vector3 _center,float _radius,string _physicMat = null)
        {
            // The string overloads resolve the physic material through Load, so without a package
            // name or path the collider gets no material.
            PhysicMaterial tempMat = Load<PhysicMaterial>(_physicMat);
            return NewSphereColliderSettings(_center, _radius, tempMat);
        }
        /// <summary>
        /// 创建球形碰撞体运动物理参数
        /// </summary>
        public ColliderSettings NewSphereColliderSettings(Vector3 _center, float _radius, PhysicMaterial _physicMat = null)
        {
            ColliderSettings collset = new ColliderSettings { type = QuickRope.ColliderType.Sphere, center = _center, radius = _radius, physicsMaterial = _physicMat };
            return collset;
        }
        /// <summary>
        /// 创建立方体碰撞体运动物理参数
        /// </summary>
        public ColliderSettings NewBoxColliderSettings(Vector3 _center, Vector3 _size, string _physicMat = null)
        {
            PhysicMaterial tempMat = Load<PhysicMaterial>(_physicMat);
            return NewBoxColliderSettings(_center, _size, tempMat);
        }
        /// <summary>
        /// 创建立方体碰撞体运动物理参数
        /// </summary>
        public ColliderSettings NewBoxColliderSettings(Vector3 _center, Vector3 _size, PhysicMaterial _physicMat = null)
        {
            ColliderSettings collset = new ColliderSettings { type = QuickRope.ColliderType.Box, center = _center, size = _size, physicsMaterial = _physicMat };
            return collset;
        }
        /// <summary>
        /// 创建胶囊体碰撞体运动物理参数
        /// </summary>
        public ColliderSettings NewCapsuleColliderSettings(Vector3 _center, float _radius, float _height, ColliderSettings.Direction _direction = ColliderSettings.Direction.X, string _physicMat = null)
        {
            PhysicMaterial tempMat = Load<PhysicMaterial>(_physicMat);
            return NewCapsuleColliderSettings(_center, _radius, _height, _direction, tempMat);
        }       
        /// <summary>
        /// 创建胶囊体碰撞体运动物理参数
        /// </summary>
        public ColliderSettings NewCapsuleColliderSettings(Vector3 _center, float _radius, float _height, ColliderSettings.Direction _direction = ColliderSettings.Direction.X, PhysicMaterial _physicMat = null)
        {
            ColliderSettings collset = new ColliderSettings { type = QuickRope.ColliderType.Capsule, center = _center, radius = _radius, height = _height, direction = _direction, physicsMaterial = _physicMat };
            return collset;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            // Links must hold at least one entry here; with a single link, both hooks hang on the
            // same rigidbody.
            minLinkCount = ropeComponent.ActiveLinkCount;

            firstIndexRBody = ropeComponent.Links[0].Rigidbody;
            var obj = new GameObject("StartHook");
            startHook = obj.AddComponent<Connect>();
            obj.transform.position = firstIndexRBody.transform.position;
            obj.transform.SetParent(firstIndexRBody.transform);
            // A small trigger sphere of radius 0.01 marks the hook without pushing on nearby
            // bodies.
            var startCol = obj.AddComponent<SphereCollider>();
            startCol.isTrigger = true;
            startCol.radius = 0.01f;

            lastIndexRBody = ropeComponent.Links[ropeComponent.Links.Length - 1].Rigidbody;
            var obj2 = new GameObject("EndHook");
            endHook = obj2.AddComponent<Connect>();
            obj2.transform.position = lastIndexRBody.transform.position;
            obj2.transform.SetParent(lastIndexRBody.transform);
            var endCol = obj2.AddComponent<SphereCollider>();
            endCol.isTrigger = true;
            endCol.radius = 0.01f;
        }
        /// <summary>
        /// 设置绳子刚体
        /// </summary>
        public void SetBody(bool _t)
        {
            // Applies one kinematic state to every link. The Interaction cases call this first and
            // then override single ends.
            for (int i = 0, length = ropeComponent.Links.Length; i != length; ++i)
            {
                ropeComponent.Links[i].Rigidbody.isKinematic = _t;
            }
        }
        /// <summary>
        /// 绳子交互
        /// </summary>
        public void ActiveInteraction(Connect _connect, Rigidbody _ropeHead, Rigidbody _connentBody)
        {
            // Any existing joint on the hook is cleared before the new joint between the rope end
            // and the body is made.
            _connect.Disconnect();
            _connect.SetJointConnect(_ropeHead, _connentBody);
        }
        /// <summary>
        /// 绳子跟随运动
        /// </summary>
        private void ActivePhysics(Connect _connect, Rigidbody _ropeHead, Rigidbody _connentBody)
        {
            //清除链接的刚体
            var fixedJoint = _connentBody.GetComponent<FixedJoint>();
            if (fixedJoint != null)
                fixedJoint.connectedBody = null;
            _connect.Disconnect();
            //连接物理刚体
            _connect.SetRelativeConnect(_connentBody.transform, _ropeHead.transform);
        }
        /// <summary>
        /// 设置绳子的碰撞体
        /// </summary>
        public void ResizeColliderHeight(float _h)
        {
            if (ropeComponent == null) return;
            ropeComponent.ResizeColliderSetting(_h);
        }
        /// <summary>
        /// 改变绳子长度
        /// </summary>
        public void ChangeLength(float _targetLength)
        {
            if (ropeComponent == null)
                return;
            // Adds whole links to cover the gap, rounding up. For example, with length 2, target
            // 3.5 and spacing 1, the gap of 1.5 gives 2 Extend calls.
            if (_targetLength > ropeComponent.GetLength())
            {
                float tempLength = _targetLength - ropeComponent.GetLength();
                int count = Mathf.CeilToInt(tempLength / ropeComponent.linkSpacing);
                for (int i = 0; i != count; ++i)
                {
                    ropeComponent.Extend(1000f);
                }
            }
            else if (_targetLength < ropeComponent.GetLength())
            {
                float tempLength = ropeComponent.GetLength() - _targetLength;
                int count = Mathf.FloorToInt(tempLength / ropeComponent.linkSpacing);
                for (int i = 0; i != count; ++i)
                {
                    ropeComponent.Retract(minLinkCount);
                }
            }
        }

        /// <summary>
        /// 设置绳子的连接刚体
        /// </summary>
        /// <param name="_index">绳子的某几段</param>
        public void SetConnectBody(int _index, Rigidbody _rigid, bool _isStatic)
        {
            // Index 0 sets the start body and 1 sets the end body; any other index changes
            // nothing. The end link's collider becomes a trigger so it does not collide with the
            // attached body. Recording a body does not join it; Interaction does that.
            switch (_index)
            {
                case 0:
                    connectStartBody = null;
                    connectStartBody = new ConnectBody(_rigid, _isStatic);
                    firstIndexRBody.GetComponent<Collider>().isTrigger = true;
                    break;
                case 1:
                    connectEndBody = null;
                    connectEndBody = new ConnectBody(_rigid, _isStatic);
                    lastIndexRBody.GetComponent<Collider>().isTrigger = true;
                    break;
            }
        }
        /// <summary>
        /// 移除绳子的连接刚体
        /// </summary>
        /// <param name="_index">绳子的某几段</param>
        public void RemoveConnectBody(int _index)
        {
            // Does nothing when that end has no body. Otherwise it breaks the hook, turns the
            // body's gravity back on after Interaction turned it off, and makes the end link solid
            // again.
            switch (_index)
            {
                case 0:
                    if (connectStartBody == null) return;
                    startHook.Disconnect();
                    connectStartBody.rigidBody.useGravity = true;
                    connectStartBody = null;
                    firstIndexRBody.GetComponent<Collider>().isTrigger = false;
                    break;
                case 1:
                    if (connectEndBody == null) return;
                    endHook.Disconnect();
                    connectEndBody.rigidBody.useGravity = true;
                    connectEndBody = null;
                    lastIndexRBody.GetComponent<Collider>().isTrigger = false;
                    break;
            }
        }
        /// <summary>
        /// 绳子交互
        /// </summary>
        public void Interaction(InteractionPos _pos)
        {
            switch (_pos)
            {
                case InteractionPos.BODY:
                    // When both ends are attached and static, the rope stays as it is.
                    if (connectStartBody != null && connectStartBody.isStatic && connectEndBody != null && connectEndBody.isStatic)
                        //两个都固定不受交互波动 return
                        return;
                    //手动修改绳子状态
                    SetBody(true);
                    if (connectStartBody != null)
                    {
                        //解除静态，开始连接交互
                        connectStartBody.rigidBody.useGravity = false;
                        connectStartBody.rigidBody.isKinematic = false;
                        ActiveInteraction(startHook, firstIndexRBody, connectStartBody.rigidBody);
                    }
                    if (connectEndBody != null)
                    {
                        connectEndBody.rigidBody.useGravity = false;
                        connectEndBody.rigidBody.isKinematic = false;
                        ActiveInteraction(endHook, lastIndexRBody, connectEndBody.rigidBody);
                    }
                    break;
                case InteractionPos.START_HEAD:
                    //手动修改绳子状态
                    SetBody(false);
                    if (connectStartBody != null)
                    {
                        connectStartBody.rigidBody.isKinematic = true;
                        firstIndexRBody.isKinematic = false;
                        //创建链接
                        ActiveInteraction(startHook, firstIndexRBody, connectStartBody.rigidBody);
                    }
                    else
                    {
                        //设置绳子的刚体属性
                        firstIndexRBody.isKinematic = true;
                    }
                    if (connectEndBody != null)
                    {
                        // The end body and the last link are kinematic only when the end is
                        // static. A non-static end body is jointed so it swings with the rope.
                        connectEndBody.rigidBody.isKinematic = connectEndBody.isStatic;
                        lastIndexRBody.isKinematic = connectEndBody.isStatic;
                        if (!connectEndBody.isStatic)
                        {
                            ActiveInteraction(endHook, lastIndexRBody, connectEndBody.rigidBody);
                        }
                    }
                    else
                    {
                        lastIndexRBody.isKinematic = false;
                    }
                    break;
                case InteractionPos.END_HEAD:
                    //手动修改绳子状态
                    SetBody(false);
                    if (connectEndBody != null)
                    {
                        connectEndBody.rigidBody.isKinematic = true;
                        lastIndexRBody.isKinematic = false;
                        ActiveInteraction(endHook, lastIndexRBody, connectEndBody.rigidBody);
                    }
                    else
                    {
                        lastIndexRBody.isKinematic = true;
                    }
                    if (connectStartBody != null)
                    {
                        connectStartBody.rigidBody.isKinematic = connectStartBody.isStatic;
                        firstIndexRBody.isKinematic = connectStartBody.isStatic;
                        if (!connectStartBody.isStatic)
                        {
                            ActiveInteraction(startHook, firstIndexRBody, connectStartBody.rigidBody);
                        }
                    }
                    break;
                default:
                    //手动修改绳子状态
                    SetBody(false);
                    if (connectStartBody != null)
                    {
                        connectStartBody.rigidBody.useGravity = false;
                        connectStartBody.rigidBody.isKinematic = connectStartBody.isStatic;
                        firstIndexRBody.isKinematic = true;
                        //绳子头设置为静止，再把物体连接到绳子头
                        ActivePhysics(startHook, firstIndexRBody, connectStartBody.rigidBody);
                    }
                    else
                    {
                        //设置绳子的刚体属性
                        firstIndexRBody.isKinematic = false;
                    }
                    if (connectEndBody != null)
                    {
                        connectEndBody.rigidBody.useGravity = false;
                        connectEndBody.rigidBody.isKinematic = connectEndBody.isStatic;
                        lastIndexRBody.isKinematic = true;
                        ActivePhysics(endHook, lastIndexRBody, connectEndBody.rigidBody);
                    }
                    else
                    {
                        lastIndexRBody.isKinematic = false;
                    }
                    break;
            }
        }

        /// <summary>
        /// 自定义绳子的连接对象
        /// </summary>
        public class ConnectBody
        {
            /// <summary>
            /// The body attached to one end of the rope.
            /// </summary>
            public Rigidbody rigidBody;
            /// <summary>
            /// Read by Interaction: a static end keeps its body and end link kinematic, and in BODY
            /// mode two static ends leave the rope untouched.
            /// </summary>
            public bool isStatic;

            public ConnectBody(Rigidbody _rigid, bool _t)
            {
                rigidBody = _rigid;
                isStatic = _t;
            }
        }
        /// <summary>
        /// 根据Assetbundle包名加载资源
        /// </summary>
        private T Load<T>(string _assetsPath) where T : UnityEngine.Object
        {
            // A null or empty path or package name returns null without opening a loader.
            if (string.IsNullOrEmpty(_assetsPath) || string.IsNullOrEmpty(packageName)) return null;
            T _result = null;
            // The loader is disposed as soon as the asset has been read.
            using (RalvoRo.ElementAssetLoader _loader = new RalvoRo.ElementAssetLoader(packageName))
            {
                if (_loader != null)
                    _result = _loader.LoadAsset<T>(_assetsPath);
            }
            return _result;
        }
    }
}

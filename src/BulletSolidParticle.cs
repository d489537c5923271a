/*
 * Ties a Unity object to a Bullet collision object held in a PhysicsSystem. While the switch is
 * on, Update first registers the object with the closest PhysicsSystem. Once a system is set, each
 * frame it sweeps a ray against tunnelling into ground, copies the Bullet pose back onto the Unity
 * transform, and takes the object out of simulation if it falls below and outside the world. It
 * also moves the object to another PhysicsSystem when it leaves the current one's bounds,
 * reporting enter and exit through the events and the objectID actions. InitColliderPath builds
 * the Bullet shape beforehand.
 */
using BulletSharp;
using BulletSharp.Math;
using BulletUnity;
using System;
using UnityEngine;
using Vector3 = BulletSharp.Math.Vector3;
using Quaternion = UnityEngine.Quaternion;

/// <summary>
/// Bullet Physics 粒子系统工具类
/// </summary>
namespace VLabGeneralAbility
{
    public class BulletSolidParticle : MonoBehaviour
    {
        #region Force to turn off the collider

        /// <summary>
        /// 预测碰撞体的类
        /// <para>当物体运动速度过快导致穿透碰撞体时，预测碰撞体会为物体添加一个射线，如果射线碰到地面碰撞体时，重置物体到原有位置。用于保证老的碰撞信息的准确性，避免不应该的穿透</para>
        /// </summary>
        public class CollisionPrediction
        {
            public DynamicsWorld _world;
            public CollisionObject _target;
            public Vector3 _oldPos;
            private AllHitsRayResultCallback callback = new AllHitsRayResultCallback(Vector3.Zero, Vector3.Zero);

            public CollisionPrediction(DynamicsWorld world, CollisionObject target)
            {
                _world = world;
                _target = target;
                _oldPos = target.WorldTransform.Origin;
            }

            public void ResetParam(DynamicsWorld world, CollisionObject target, Vector3 pos)
            {
                _world = world;
                _target = target;
                // Used on a world change so the next ray starts at the given position in the new
                // world instead of spanning both worlds.
                _oldPos = pos;
            }

            public void Update()
            {
                Vector3 newPos = _target.WorldTransform.Origin;
                Vector3 val = newPos - _oldPos;

                callback.RayFromWorld = _oldPos;
                callback.RayToWorld = newPos;
                // One ray callback is reused for every test, so its result lists are emptied first
                // to drop the previous frame's hits.
                callback.CollisionObjects.Clear();
                callback.HitFractions.Clear();
                callback.HitNormalWorld.Clear();
                callback.HitPointWorld.Clear();


                // The ray runs from last frame's origin to the current one, so a body that passed
                // through a thin ground collider in one step still registers a hit.
                _world.RayTest(_oldPos, newPos, callback);
                foreach (var item in callback.CollisionObjects)
                {
                    // Only objects whose UserObject is the string "Ground" count; any other hit on
                    // the ray is ignored.
                    if (item.UserObject is string && ((string)item.UserObject).Equals("Ground"))
                    {
                        Matrix t = _target.WorldTransform;
                        t.Origin = _oldPos;
                        newPos = _oldPos;

                        var rigidTarget = _target as RigidBody;
                        // The body is put back at the last origin with its rotation kept, and its
                        // forces and linear velocity are zeroed so it does not resume the same
                        // fall.
                        rigidTarget.CenterOfMassTransform = t;
                        rigidTarget.ClearForces();
                        rigidTarget.LinearVelocity = Vector3.Zero;
                        break;
                    }
                }
                // After a rewind _oldPos stays where it was, so the next ray starts from the
                // restored spot.
                _oldPos = newPos;
            }
        }

        public CollisionObject target;
        public PhysicsSystem _physicsSystem;
        public float mass;
        private CollisionPrediction _prediction;
        /// <summary>
        /// Update does nothing while this is false; CheckOutOfSystem and PickUpSoild turn it off.
        /// </summary>
        public bool _switch = false;
        public CollisionShape _shape;
        /// <summary>
        /// Node carrying the collider the shape is built from; UpdateTransform places this node on
        /// the Bullet pose.
        /// </summary>
        public Transform _child;
        //进入包围盒事件
        public CommonEvent EnterBulletSys = new CommonEvent();
        //离开包围盒事件
        public CommonEvent ExitBulletSys = new CommonEvent();
        private Action<float> _EnterBulletSys;
        private Action<float> _ExitBulletSys;
        public float objectID = 0f;
        /// <summary>
        /// 进出包围盒计次
        /// </summary>
        private int _count = 0;

        AllHitsRayResultCallback callback = new AllHitsRayResultCallback(Vector3.Zero, Vector3.Zero);

        /// <summary>
        /// 初始化预测碰撞体对象
        /// </summary>
        /// <param name="input"></param>
        public void InitPrediction(PhysicsSystem input)
        {
            if (_prediction == null)
            {
                // Created only once; later calls keep the existing predictor even when given
                // another system.
                _prediction = new CollisionPrediction(input.GetWorld(), target);
            }
        }

        public void SetIntoBulletAction(Action<float> act)
        {
            _EnterBulletSys = act;
        }

        public void SetExitBulletAction(Action<float> act)
        {
            _ExitBulletSys = act;
        }

        /// <summary>
        /// 设置唯一标识
        /// </summary>
        /// <param name="_id"></param>
        public void SetObjectID(float _id)
        {
            objectID = _id;
        }

        // 设置Physics System运行
        public void SetSystemStatus(bool onoff)
        {
            if (onoff)
            {
                _switch = true;
            }
            else
            {
                _switch = false;
            }
        }

        #endregion

        void Update()
        {
            /// 判断是否激活碰撞体
            if (!_switch)
                return;
            if (null == _physicsSystem)
            {
                // Registration happens on the first enabled frame that DetectClosestWorld returns
                // a system; while it returns none, the search repeats every frame.
                PhysicsSystem obj = DetectPhysicsContainer();
                if (obj)
                {
                    //添加刚体
                    obj.AddRigid(this);
                    //忽略相机射线检测
                    obj.AddIgnoreObject(gameObject);

                    if (_prediction == null)
                    {
                        _prediction = new CollisionPrediction(_physicsSystem.GetWorld(), target);
                    }
                    else
                    {
                        // A predictor left from an earlier stay is re-pointed at the new world and
                        // the current origin instead of being recreated.
                        _prediction.ResetParam(obj.GetWorld(), target, target.WorldTransform.Origin);
                    }
                    this.EnterBulletSys.Invoke();
                    _EnterBulletSys?.Invoke(objectID);
                    // Entering resets the exit counter so the exit events can fire again on the
                    // next departure.
                    _count = 0;
                }
            }
            else
            {
                // Leaving the world removes this object from the system's bodies and ignore list,
                // but the rest of this frame's steps still run.
                if (_physicsSystem.IsOutOfWorld(this.transform))
                {
                    _physicsSystem.RemoveIgnoreObject(gameObject);
                    _physicsSystem.RemoveRigid(this);
                }

                /// 保证物体不会因高速运动而穿透碰撞体
                if (target != null)
                {
                    // A sleeping body does not move, so the tunnelling check is skipped for it.
                    if (target.ActivationState != ActivationState.IslandSleeping)
                    {
                        _prediction.Update();
                    }
                    /// 更新transform后，碰撞监测会失效，只能自己用碰撞回调进行计算
                    UpdateTransform();
                    CheckOutOfSystem();
                }
                if (null != _physicsSystem)
                {
                    if (!_physicsSystem.IsInBounds(this.transform))
                    {
                        // _count keeps the exit events to one firing per stay outside the bounds.
                        if (_count == 0)
                        {
                            this.ExitBulletSys.Invoke();
                            _ExitBulletSys?.Invoke(objectID);
                            _count++;
                        }

                        PhysicsSystem newWorld = PhysicsSystem.DetectClosestWorld(this.transform);

                        /// 越过一个Unity坐标系到另一个Unity坐标系需要重新切换物理世界
                        if (null != newWorld && !newWorld.Equals(_physicsSystem))
                        {
                            // The object leaves the old system before joining the new one, and the
                            // predictor restarts at the current origin so its first ray stays
                            // inside the new world.
                            _physicsSystem.RemoveIgnoreObject(gameObject);
                            _physicsSystem.RemoveRigid(this);

                            newWorld.AddRigid(this);
                            newWorld.AddIgnoreObject(gameObject);

                            _prediction.ResetParam(newWorld.GetWorld(), target, target.WorldTransform.Origin);
                            this.EnterBulletSys.Invoke();
                            _EnterBulletSys?.Invoke(objectID);
                            _count = 0;
                        }
                    }
                }
            }
        }

        public void CheckOutOfSystem()
        {
            // Runs only when the object is below local height 0 and outside the bounds; for
            // example a local position of (2, -0.5, 3) is stopped, taken out of the system and
            // snapped to (2, 0, 3) with zero world rotation.
            if (transform.localPosition.y < 0 && !_physicsSystem.IsInBounds(this.transform))
            {
                SetSystemStatus(false);
                RigidBody t = target as RigidBody;
                t.ClearForces();
                t.LinearVelocity = Vector3.Zero;
                if (_physicsSystem)
                {
                    _physicsSystem.RemoveRigid(this);
                }
                transform.localPosition = new UnityEngine.Vector3(transform.localPosition.x, 0, transform.localPosition.z);
                transform.rotation = Quaternion.Euler(new UnityEngine.Vector3(0, 0, 0));
            }
        }

        //拿起的时候关闭碰撞体
        public void PickUpSoild()
        {
            // Turning the switch off makes Update return early, so the held object is no longer
            // moved by Bullet.
            SetSystemStatus(false);
            if (_physicsSystem)
            {
                _physicsSystem.RemoveRigid(this);
            }
        }

        public GameObject GetGameObject()
        {
            return this.gameObject;
        }

        void OnDestroy()
        {
            if (_physicsSystem)
            {
                _physicsSystem.RemoveRigid(this);
            }
            if (_shape != null)
            {
                // _shape is built by InitColliderPath and disposed here along with the component.
                _shape.Dispose();
            }
        }

        /// <summary>
        /// 设置子节点
        /// </summary>
        public void SetChild()
        {
            // With _child equal to this transform, UpdateTransform's offsets are zero and this
            // object itself takes the Bullet pose.
            _child = this.transform;
        }

        /// <summary>
        /// 设置需要转换的碰撞体(path要求：Rigidbody的Child上挂载碰撞体)
        /// </summary>
        /// <param name="path">指定碰撞盒挂载的子节点路径</param>
        public bool InitColliderPath(string path)
        {
            _child = this.transform;
            if (!string.IsNullOrEmpty(path))
            {
                _child = this.transform.Find(path);
                if (null == _child)
                {
                    Debug.LogError($"InitColliderPath ERROR : 无法找到路径对象 path = {path}");
                    return false;
                }
            }
            // A SphereCollider wins over a BoxCollider on the same node. Sizes are multiplied by
            // WORLD_SCALE, so a radius of 0.5 becomes 50.
            SphereCollider sp = _child.GetComponent<SphereCollider>();
            if (null != sp)
            {
                _shape = new SphereShape(sp.radius * BulletPhysicsConst.WORLD_SCALE);
                // The node's world scale goes into the shape's local scaling instead of being
                // baked into the size.
                _shape.LocalScaling = sp.transform.lossyScale.ToBullet();
                return true;
            }

            BoxCollider bc = _child.GetComponent<BoxCollider>();

            if (null != bc)
            {
                // BoxShape takes half extents, hence the halving: a size of (1, 2, 1) gives (50,
                // 100, 50).
                _shape = new BoxShape(bc.size.ToBullet() * BulletPhysicsConst.WORLD_SCALE / 2);
                _shape.LocalScaling = bc.transform.lossyScale.ToBullet();
                return true;
            }

            if (null == bc && null == sp)
            {
                Debug.LogError($"InitColliderPath ERROR : 路径上没有挂载Sphere或者Box碰撞盒 path = {path}");
            }

            return false;
        }

        public CollisionShape GetShape()
        {
            return _shape;
        }

        public Transform GetTransform()
        {
            return _child;
        }

        void UpdateTransform()
        {
            var word = target.WorldTransform.ToUnity();

            //应用物理世界给定的transform
            var transfLocalPosition = BSExtensionMethods2.ExtractTranslationFromMatrix(ref word) / _physicsSystem.GetWolrdScale();
            var transfLocalRotation = BSExtensionMethods2.ExtractRotationFromMatrix(ref word);

            var transfPosition = _physicsSystem.transform.TransformPoint(transfLocalPosition);
            var transfRotation = _physicsSystem.transform.rotation * transfLocalRotation;

            //重置拥有Update组件的transfrom （被操控对象的可操控部分）
            var myChildDiffPosition = transform.position - _child.position;
            var myChildDiffRotation = Quaternion.Inverse(_child.rotation) * transform.rotation;

            transform.position = transfPosition + myChildDiffPosition;
            transform.rotation = transfRotation * myChildDiffRotation;
        }


        private PhysicsSystem DetectPhysicsContainer()
        {
            return PhysicsSystem.DetectClosestWorld(this.transform);
        }


        /// <summary>
        /// Returns the box enclosing the Colliders found on parent and its children; the seed at
        /// the mean of their centres lies inside that box, so it adds no volume, and with no
        /// colliders the result is a zero-size box at parent's position.
        /// </summary>
        public Bounds CaculateColliderBounds(Transform parent)
        {
            var center = UnityEngine.Vector3.zero;
            Collider[] colliderArray = parent.GetComponentsInChildren<Collider>();
            if (colliderArray.Length == 0)
            {
                return new Bounds(parent.position, UnityEngine.Vector3.zero);
            }
            foreach (Collider collider in colliderArray)
            {
                center += collider.bounds.center;
            }
            center /= colliderArray.Length;
            Bounds bounds = new Bounds(center, UnityEngine.Vector3.zero);
            foreach (Collider collider in colliderArray)
            {
                bounds.Encapsulate(collider.bounds);
            }
            return bounds;
        }
    }
}

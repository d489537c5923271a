/*
 * Runs a Bullet physics world for one container, kept in the container's local frame with
 * positions multiplied by worldScale. InitPhysicsSystem must run first: it builds the world, makes
 * static ground bodies from the box or mesh colliders under a child path, records local bounds and
 * registers the system in a static list. Until then, FixedUpdate returns at once. Each FixedUpdate
 * re-aims gravity, wakes bodies after the container turns, nudges them when it shifts slightly,
 * then steps the world. Particles join and leave through AddRigid and RemoveRigid, and
 * DetectClosestWorld finds a system whose bounds hold a position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Autofac;
using UnityEngine.Events;

using BulletSharp.Math;
using UnityEngine;
using BulletSharp;
using RalvoRo.LabFramework;
using SRInputEventSystemLib;
using SRInputInteractiveLib;
using SRInputPerformanceLib;
using BulletUnity;
using Vector3 = UnityEngine.Vector3;
using Quaternion = UnityEngine.Quaternion;

namespace VLabGeneralAbility
{
    public class PhysicsSystem : MonoBehaviour
    {
        /// <summary>
         /// 切换物理系统开关
         /// </summary>
        private bool _switch = true;
        /// <summary>
        /// 物理系统时钟
        /// </summary>
        private BulletClock clock = new BulletClock();
        /// <summary>
        /// 碰撞盒列表
        /// </summary>
        public List<BulletSolidParticle> ObjList = new List<BulletSolidParticle>();
        /// <summary>
        /// 物理系统的碰撞盒
        /// </summary>
        public Transform colliderTransform;
        /// <summary>
        /// 物理系统的世界缩放比值，通过提升世界的缩放，可以在更大程度上适配小物体的碰撞模拟
        /// </summary>
        private float worldScale = BulletPhysicsConst.WORLD_SCALE;
        /// <summary>
        /// 延时标志，降低帧率可以屏蔽相当大程度的穿模效应
        /// </summary>
        private bool delayflag = false;
        /// <summary>
        /// Null until InitPhysicsSystem succeeds. FixedUpdate and OnDestroy use that null to skip
        /// all work, while AddRigid and CreateBound assume it is set.
        /// </summary>
        public DynamicsWorld _world;
        protected CollisionConfiguration CollisionConf;
        protected CollisionDispatcher Dispatcher;
        protected BroadphaseInterface Broadphase;
        /// <summary>
        /// Local-space box around the collider meshes, raised 0.02 at the top; IsInBounds and
        /// DetectClosestWorld test against it.
        /// </summary>
        private Bounds _bounds;
        /// <summary>
        /// The same box widened by 2 local units on every side, used by IsOutOfWorld. Example:
        /// meshes spanning y 0 to 0.2 give _bounds y 0 to 0.22 with centre 0.11, and this box then
        /// spans y -2.0 to 2.22.
        /// </summary>
        private Bounds _maxBound;
        /// <summary>
        /// Kept from InitPhysicsSystem so the scale listener can rebuild both boxes from the same
        /// meshes.
        /// </summary>
        private MeshFilter[] meshFilters;
        /// <summary>
        /// Container pose at the previous tick; FixedUpdate compares against it to detect turning
        /// and shifting.
        /// </summary>
        private Vector3 lastPos;
        private Quaternion lastRotate;
        public DynamicsWorld World
        {
            get
            {
                return _world;
            }
            protected set
            {
                _world = value;
            }
        }
        /// <summary>
        /// Holds only the ground shapes made in InitPhysicsSystem; OnDestroy disposes them after
        /// the bodies that use them are removed.
        /// </summary>
        public List<CollisionShape> CollisionShapes { get; private set; }
        /// <summary>
        /// Subscribes to the "SuoFangBiLi" global setting so that a change recomputes the bounds.
        /// It is called last in InitPhysicsSystem because the listener reads meshFilters.
        /// </summary>
        private void GetScale()
        {
            var global = DependencyInjection.Container.Resolve<IGlobalSetting>();
            global.AddListener("SuoFangBiLi", SZDXSystemSettingListener);
        }
        private void SZDXSystemSettingListener(object obj)
        {
            // The settings keep their listeners, so a destroyed container ignores later changes.
            if (this == null)
            {
                return;
            }
            // Rebuilds both boxes from the meshes' vertices as they now sit relative to the
            // container.
            Bounds b = new Bounds();
            foreach (var mf in meshFilters)
            {
                foreach (var p in mf.sharedMesh.vertices)
                {
                    // Bounds中的值都是局部的，所以这里需要把世界坐标转换为局部坐标
                    Vector3 v = this.transform.InverseTransformPoint(mf.transform.TransformPoint(p));//坐标是相对容器本身
                    b.Encapsulate(v);
                }
            }
            _bounds = b;
            _bounds.max += new Vector3(0, 0.02f, 0);
            _maxBound = b;
            _maxBound.extents = _bounds.extents + new Vector3(2, 2, 2);
        }
        /// <summary>
        /// Checks, in order, that the child path exists, that Friction is not negative, and that
        /// coltype is 0 (box) or 1 (mesh). A failed check logs an error and returns false before
        /// any world is built or registration made.
        /// </summary>
        public bool InitPhysicsSystem(string path, int coltype, float Friction)
        {
            colliderTransform = this.transform.Find(path);
            if (null == colliderTransform)
            {
                Debug.LogError(string.Format("InitPhysicsSystem ERROR : 无法找到路径对象 path = {0}", path));
                return false;
            }
            if (Friction < 0)
            {
                Debug.LogError(string.Format("InitPhysicsSystem ERROR : 摩擦力不能小于0 Friction = {0}", Friction));
                return false;
            }
            if (0 != coltype && 1 != coltype)
            {
                Debug.LogError(string.Format("InitPhysicsSystem ERROR : 碰撞盒类型错误，正确参数为 0: box 1 : mesh ", new object[] { }));
                return false;
            }
            this.CollisionShapes = new List<CollisionShape>();
            this.CollisionConf = new DefaultCollisionConfiguration();
            this.Dispatcher = new CollisionDispatcher(CollisionConf);
            this.Broadphase = new DbvtBroadphase();
            this.World = new DiscreteDynamicsWorld(Dispatcher, Broadphase, null, CollisionConf);
            // World down is turned into the container's frame, so gravity in the local simulation
            // still points at world down however the container is rotated.
            BulletSharp.Math.Vector3 local_gravity = (transform.InverseTransformDirection(Vector3.down) * BulletPhysicsConst.GRAVITY).ToBullet();
            this.World.SetGravity(ref local_gravity);
            if (0 == coltype)
            {
                BoxCollider[] boxcolliders = colliderTransform.GetComponentsInChildren<BoxCollider>();
                foreach (BoxCollider bc in boxcolliders)
                {
                    // Bullet boxes take half extents, here scaled into simulation units, and the
                    // collider's lossy scale is then applied as the shape's local scaling.
                    // Example: size (0.2, 0.1, 0.2) gives half extents (0.1, 0.05, 0.1) times
                    // worldScale.
                    BoxShape shape = new BoxShape((worldScale * bc.size / 2.0f).ToBullet());
                    shape.InitializePolyhedralFeatures();
                    shape.LocalScaling = bc.transform.lossyScale.ToBullet();
                    this.CollisionShapes.Add(shape);
                    Matrix trans = Matrix.Identity;
                    // The pose is taken relative to the container, as in the mesh branch, so
                    // nesting depth does not matter.
                    BulletSharp.Math.Quaternion rotate = (Quaternion.Inverse(this.transform.rotation) * bc.transform.rotation).ToBullet();
                    Matrix.RotationQuaternion(ref rotate, out trans);
                    trans.Origin = this.transform.InverseTransformPoint(bc.transform.position).ToBullet() * worldScale;
                    // Mass 0 makes a static body that gravity does not move. The "Ground" tag and
                    // the BulletSolidParticle on the collider link the body back to the scene
                    // object.
                    RigidBody body = CreateBound(0.0f, trans, shape);
                    body.UserObject = "Ground";
                    body.Friction = Friction;
                    BulletSolidParticle bsp = bc.gameObject.AddComponent<BulletSolidParticle>();
                    bsp.SetSystemStatus(true);
                    bsp.target = body;
                    bsp._physicsSystem = this;
                    bsp.SetChild();
                    bsp.InitPrediction(this);
                }
            }
            else if (1 == coltype)
            {
                MeshCollider[] meshcolliders = colliderTransform.GetComponentsInChildren<MeshCollider>();
                foreach (MeshCollider mc in meshcolliders)
                {
                    // Each mesh becomes a convex hull of its vertices, so any hollow or concave
                    // part of the mesh is filled in for collision.
                    ConvexHullShape shape = new ConvexHullShape();
                    Mesh mesh = mc.sharedMesh;
                    for (int i = 0; i < mesh.vertices.Length; i++)
                    {
                        shape.AddPoint(mesh.vertices[i].ToBullet() * worldScale);
                    }
                    shape.InitializePolyhedralFeatures();
                    shape.LocalScaling = mc.transform.lossyScale.ToBullet();
                    this.CollisionShapes.Add(shape);
                    Matrix trans = Matrix.Identity;
                    // The world pose is made relative to the container, so nesting depth does not
                    // matter.
                    Quaternion localRotation = Quaternion.Inverse(this.transform.rotation) * mc.transform.rotation;
                    BulletSharp.Math.Quaternion rotate = localRotation.ToBullet();
                    Matrix.RotationQuaternion(ref rotate, out trans);
                    Vector3 localPos = this.transform.InverseTransformPoint(mc.transform.position);
                    trans.Origin = localPos.ToBullet() * worldScale;
                    RigidBody body = this.CreateBound(0.0f, trans, shape);
                    body.UserObject = "Ground";
                    body.Friction = Friction;
                    BulletSolidParticle bsp = mc.gameObject.AddComponent<BulletSolidParticle>();
                    bsp.SetSystemStatus(true);
                    bsp.target = body;
                    bsp._physicsSystem = this;
                    bsp.SetChild();
                    bsp.InitPrediction(this);
                }
            }
            // Starting from a zero-size box at the local origin means the origin always lies
            // inside _bounds.
            _bounds = new Bounds();

            meshFilters = colliderTransform.GetComponentsInChildren<MeshFilter>();
            foreach (var mf in meshFilters)
            {
                foreach (var p in mf.sharedMesh.vertices)
                {
                    // Bounds中的值都是局部的，所以这里需要把世界坐标转换为局部坐标
                    Vector3 v = this.transform.InverseTransformPoint(mf.transform.TransformPoint(p));
                    _bounds.Encapsulate(v);
                }
            }
            // Raising only the top by 0.02 moves the centre up 0.01 and adds 0.01 to the y extent.
            // _maxBound then keeps that centre, with 2 added to each extent.
            _bounds.max += new Vector3(0, 0.02f, 0);
            _maxBound = _bounds;
            _maxBound.extents = _bounds.extents + new Vector3(2, 2, 2);

            lastPos = transform.position;
            // Registration comes only after a successful setup, so DetectClosestWorld never sees a
            // system without bounds.
            _physicsSystems.Add(this);
            GetScale();
            return true;
        }
        /// <summary>
        /// Only gates StepSimulation. With it off, gravity updates, wake-ups and impulses still
        /// happen each tick, but no body moves until it is turned back on.
        /// </summary>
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
        private void FixedUpdate()
        {
            // The clock is updated on every tick, even before the world exists, and its result is
            // the time step given to StepSimulation.
            float delayTime = clock.Update();
            if (_world == null)
            {
                return;
            }
            BulletSharp.Math.Vector3 local_gravity = (transform.InverseTransformDirection(Vector3.down) * BulletPhysicsConst.GRAVITY).ToBullet();
            _world.SetGravity(ref local_gravity);
            // While delayflag is set, every rigid body is forced awake on each tick, so nothing
            // falls asleep under the changing gravity; only DeleySetBodyStatus clears it.
            if (delayflag)
            {
                for (int i = _world.NumCollisionObjects - 1; i >= 0; i--)
                {
                    CollisionObject obj = _world.CollisionObjectArray[i];
                    RigidBody body = obj as RigidBody;
                    if (body == null)
                    {
                        continue;
                    }
                    body.ActivationState = ActivationState.ActiveTag;
                }
            }
            // Any change in rotation, however small, wakes all bodies and sets delayflag.
            // lastRotate starts as the default zero quaternion, which never equals a real
            // rotation, so the first tick always takes this branch.
            if (!transform.rotation.Equals(lastRotate))
            {
                delayflag = true;
                for (int i = _world.NumCollisionObjects - 1; i >= 0; i--)
                {
                    CollisionObject obj = _world.CollisionObjectArray[i];
                    RigidBody body = obj as RigidBody;
                    if (body == null)
                    {
                        continue;
                    }
                    body.ActivationState = ActivationState.ActiveTag;
                }
            }
            // The shift since the last tick is expressed in local axes. Only shifts with a length
            // between 0.01 and 0.1 push bodies; smaller jitter and larger jumps are ignored.
            // Example: a local shift of (0.05, 0.02, 0) has a length of about 0.054 and gives an
            // impulse of (0.4, 0.08, 0), since X and Z are scaled by 8 and Y by 4.
            Vector3 vel = transform.position - lastPos;
            vel = transform.InverseTransformVector(vel);
            if ((vel.magnitude > 0.01f) && (vel.magnitude < 0.1f))
            {
                for (int i = _world.NumCollisionObjects - 1; i >= 0; i--)
                {
                    CollisionObject obj = _world.CollisionObjectArray[i];
                    RigidBody body = obj as RigidBody;
                    if (body == null)
                    {
                        continue;
                    }
                    body.ActivationState = ActivationState.ActiveTag;
                    BulletSharp.Math.Vector3 vt = vel.ToBullet() * 8f;
                    vt.Y = vt.Y * 0.5f;
                    // 基础的线增速
                    body.ApplyCentralImpulse(vt);
                }
            }


            if (_switch)
            {
                _world.StepSimulation(delayTime);
            }
            // The pose is stored even when stepping is off, so the next tick measures only its own
            // motion.
            lastPos = transform.position;
            lastRotate = transform.rotation;
        }
        /// <summary>
        /// Waits 0.3 seconds when run as a coroutine, then clears delayflag to end the forced
        /// wake-ups.
        /// </summary>
        IEnumerator DeleySetBodyStatus()
        {
            yield return new WaitForSeconds(0.3f);
            delayflag = false;
        }
        /// <summary>
        /// Unregisters first, so DetectClosestWorld can no longer return this system. Then, only if
        /// a world was built, it tears it down: constraints, then bodies with their motion states,
        /// then the shapes, then the world before the broadphase, dispatcher and configuration it
        /// was built from.
        /// </summary>
        private void OnDestroy()
        {
            _physicsSystems.Remove(this);
            if (null != _world)
            {
                // Both loops run from the end because each removal shrinks the array being
                // indexed.
                for (int i = _world.NumConstraints - 1; i >= 0; i--)
                {
                    TypedConstraint c = _world.GetConstraint(i);
                    _world.RemoveConstraint(c);
                    c.Dispose();
                }
                for (int i = _world.NumCollisionObjects - 1; i >= 0; i--)
                {
                    CollisionObject obj = _world.CollisionObjectArray[i];
                    RigidBody body = obj as RigidBody;
                    if(null != body && null != body.MotionState)
                    {
                        body.MotionState.Dispose();
                    }
                    _world.RemoveCollisionObject(obj);
                    obj.Dispose();
                }
                // Particles added through AddRigid lose their links to the disposed bodies and to
                // this system. ObjList holds only those particles, not the ground ones made in
                // InitPhysicsSystem.
                foreach (var rigid in ObjList)
                {
                    rigid.target = null;
                    rigid._physicsSystem = null;
                }
                ObjList.Clear();
                foreach (CollisionShape s in this.CollisionShapes)
                {
                    s.Dispose();
                }
                this.CollisionShapes.Clear();
                this._world.Dispose();
                Broadphase.Dispose();
                Dispatcher.Dispose();
                CollisionConf.Dispose();
            }
        }
        public void OnDrawGizmos()
        {
            this.DrawLocalBounds();
        }
        /// <summary>
        /// Draws _bounds, not _maxBound, as a wireframe box. Corners 1 to 4 form the bottom face
        /// and 5 to 8 the top, and each is turned into world space before the twelve edges are
        /// drawn.
        /// </summary>
        private void DrawLocalBounds()
        {
            Vector3 point1 = _bounds.center + new Vector3(-_bounds.extents.x, -_bounds.extents.y, -_bounds.extents.z);
            Vector3 point2 = _bounds.center + new Vector3(_bounds.extents.x, -_bounds.extents.y, -_bounds.extents.z);
            Vector3 point3 = _bounds.center + new Vector3(_bounds.extents.x, -_bounds.extents.y, _bounds.extents.z);
            Vector3 point4 = _bounds.center + new Vector3(-_bounds.extents.x, -_bounds.extents.y, _bounds.extents.z);
            Vector3 point5 = _bounds.center + new Vector3(-_bounds.extents.x, _bounds.extents.y, -_bounds.extents.z);
            Vector3 point6 = _bounds.center + new Vector3(_bounds.extents.x, _bounds.extents.y, -_bounds.extents.z);
            Vector3 point7 = _bounds.center + new Vector3(_bounds.extents.x, _bounds.extents.y, _bounds.extents.z);
            Vector3 point8 = _bounds.center + new Vector3(-_bounds.extents.x, _bounds.extents.y, _bounds.extents.z);
            // transform to world space
            point1 = this.transform.TransformPoint(point1);
            point2 = this.transform.TransformPoint(point2);
            point3 = this.transform.TransformPoint(point3);
            point4 = this.transform.TransformPoint(point4);
            point5 = this.transform.TransformPoint(point5);
            point6 = this.transform.TransformPoint(point6);
            point7 = this.transform.TransformPoint(point7);
            point8 = this.transform.TransformPoint(point8);
            Gizmos.DrawLine(point1, point2); //  draw line  
            Gizmos.DrawLine(point2, point3);
            Gizmos.DrawLine(point3, point4);
            Gizmos.DrawLine(point4, point1);
            Gizmos.DrawLine(point5, point6);
            Gizmos.DrawLine(point6, point7);
            Gizmos.DrawLine(point7, point8);
            Gizmos.DrawLine(point8, point5);
            Gizmos.DrawLine(point1, point5);
            Gizmos.DrawLine(point2, point6);
            Gizmos.DrawLine(point3, point7);
            Gizmos.DrawLine(point4, point8);
        }
        public DynamicsWorld GetWorld()
        {
            return _world;
        }
        public GameObject GetGameObject()
        {
            return gameObject;
        }
        /// <summary>
        /// Needs an ISRMoveComponent on this container and an event object for tar; if either is
        /// missing, nothing changes.
        /// </summary>
        public void AddIgnoreObject(GameObject tar)
        {
            ISRMoveComponent obc = SRPerformanceFacade.GetPerformance<ISRMoveComponent>(gameObject);
            if (obc == null)
            { return; }
            ISREventObject obj = GetIObjectbyGameObject(tar);
            if (null != obj)
            {
                obc.AddClimbIgnoreObject(obj);
            }
        }
        /// <summary>
        /// Mirrors AddIgnoreObject, removing tar from the same climb ignore list under the same two
        /// conditions.
        /// </summary>
        public void RemoveIgnoreObject(GameObject tar)
        {
            ISRMoveComponent obc = SRPerformanceFacade.GetPerformance<ISRMoveComponent>(gameObject);
            if (obc == null)
            { return; }
            ISREventObject obj = GetIObjectbyGameObject(tar);
            if (null != obj)
            {
                obc.RemoveClimbIgnoreObject(obj);
            }
        }
        //获取SR物件接口
        public ISREventObject GetIObjectbyGameObject(GameObject obj)
        {
            ISREventObject ISREobj = SREventFacade.eventObjManager.GetEventObjectByGameObject(obj);
            return ISREobj;
        }
        public Bounds GetBounds()
        {
            return _bounds;
        }

        /// <summary>
        /// 将固体刚体添加至物理世界中
        /// </summary>
        /// <param name="rigid">刚体</param>
        public bool AddRigid(BulletSolidParticle rigid)
        {
            // A particle without a shape is refused, and nothing is added or linked.
            CollisionShape shape = rigid.GetShape();
            if (null == shape)
            {
                return false;
            }
            // Inertia comes from the particle's mass. The start pose is its rotation relative to
            // the container and its local position times worldScale, the same frame as the ground
            // bodies. Example: a particle 0.1 above the origin of an unscaled, unrotated container
            // starts at (0, 0.1 * worldScale, 0).
            BulletSharp.Math.Vector3 localInertia = shape.CalculateLocalInertia(rigid.mass);
            RigidBodyConstructionInfo rbinfo = new RigidBodyConstructionInfo(1.0f, null, shape, localInertia);
            Matrix trans = Matrix.Identity;
            BulletSharp.Math.Quaternion rotate = (Quaternion.Inverse(transform.rotation) * rigid.GetTransform().rotation).ToBullet();
            Matrix.RotationQuaternion(ref rotate, out trans);
            trans.Origin = transform.InverseTransformPoint(rigid.GetTransform().position).ToBullet() * worldScale;
            rbinfo.MotionState = new DefaultMotionState(trans);
            var body = new RigidBody(rbinfo);
            World.AddRigidBody(body);
            // The construction info is disposed once the body has been built and added to the
            // world.
            rbinfo.Dispose();
            Matrix4x4 bw = body.WorldTransform.ToUnity();
            rigid.target = body;
            rigid._physicsSystem = this;
            // The particle now points at its body and at this system, and ObjList keeps it so that
            // OnDestroy can clear those links.
            ObjList.Add(rigid);
            return true;
        }
        /// <summary>
        /// 将固体刚体从物理世界中移除
        /// </summary>
        /// <param name="rigid">刚体</param>
        public void RemoveRigid(BulletSolidParticle rigid)
        {
            // Takes the body out of the world and clears the two links that AddRigid set.
            ObjList.Remove(rigid);
            World.RemoveCollisionObject(rigid.target);
            rigid.target = null;
            rigid._physicsSystem = null;
        }
        /// <summary>
        /// Returns the world-space box around every collider under parent. The seed is the average
        /// of the collider centres, which lies inside their union, so the result equals that union.
        /// With no colliders, it is a zero-size box at parent's position.
        /// </summary>
        public Bounds CaculateColliderBounds(Transform parent)
        {
            Vector3 center = Vector3.zero;
            Collider[] colliders = parent.GetComponentsInChildren<Collider>();
            if (colliders.Length == 0)
                return new Bounds(parent.position, Vector3.zero);
            foreach (Collider cd in colliders)
            {
                center += cd.bounds.center;
            }
            center /= colliders.Length;
            Bounds maxBounds = new Bounds(center, Vector3.zero);
            foreach (Collider cd in colliders)
            {
                maxBounds.Encapsulate(cd.bounds);
            }
            return maxBounds;
        }
        /// <summary>
        /// Filled by each successful InitPhysicsSystem and emptied by OnDestroy, so its order is
        /// the order of setup.
        /// </summary>
        private static List<PhysicsSystem> _physicsSystems = new List<PhysicsSystem>();
        /// <summary>
        /// 发现最接近物体触发的物理系统
        /// </summary>
        /// <param name="transform"></param>
        /// <returns></returns>
        public static PhysicsSystem DetectClosestWorld(Transform transform)
        {
            // Returns the first registered system, in setup order, whose _bounds hold the
            // position, not the nearest one; it returns null if none does.
            foreach (var _world in _physicsSystems)
            {
                if (_world.IsInBounds(transform))
                    return _world;
            }
            return null;
        }
        /// <summary>
        /// 创建一个固定体现于物理系统中
        /// </summary>
        /// <param name="mass">质量</param>
        /// <param name="startTransform">起始变换矩阵</param>
        /// <param name="shape">碰撞盒</param>
        /// <param name="isKinematic">是否开启运动学</param>
        /// <returns></returns>
        public virtual RigidBody CreateBound(float mass, Matrix startTransform, CollisionShape shape, bool isKinematic = false)
        {
            // Zero mass makes a static body with zero inertia; only a non-zero mass computes
            // inertia from the shape. A kinematic body is flagged as such and kept from sleeping.
            // The body is added to the world before it is returned.
            bool isDynamic = mass != 0.0f;
            BulletSharp.Math.Vector3 localInertia = BulletSharp.Math.Vector3.Zero;
            if (isDynamic)
                shape.CalculateLocalInertia(mass, out localInertia);
            DefaultMotionState myMotionState = new DefaultMotionState(startTransform);
            RigidBodyConstructionInfo rbInfo = new RigidBodyConstructionInfo(mass, myMotionState, shape, localInertia);
            RigidBody body = new RigidBody(rbInfo);
            if (isKinematic)
            {
                body.CollisionFlags |= BulletSharp.CollisionFlags.KinematicObject;
                body.ActivationState = BulletSharp.ActivationState.DisableDeactivation;
            }
            rbInfo.Dispose();
            _world.AddRigidBody(body);
            return body;
        }
        /// <summary>
        /// Tests the position against _bounds in container-local units, without worldScale.
        /// </summary>
        public bool IsInBounds(Transform transform)
        {
            Vector3 pos = this.transform.InverseTransformPoint(transform.position);
            return _bounds.Contains(pos);
        }
        /// <summary>
        /// True only outside _maxBound, so a point in the 2-unit margin around _bounds is neither
        /// in bounds nor out of world.
        /// </summary>
        public bool IsOutOfWorld(Transform transform)
        {
            Vector3 pos = this.transform.InverseTransformPoint(transform.position);
            return !_maxBound.Contains(pos);
        }
        /// <summary>
        /// Simulation coordinates here are container-local positions multiplied by this value, so
        /// dividing by it converts them back.
        /// </summary>
        public float GetWolrdScale()
        {
            return worldScale;
        }
    }
}

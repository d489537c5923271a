/*
 * Runs physics overlap and cast queries shaped like an object's own collider. OverlapCheckHelper
 * reads the Collider on a transform and builds a box, sphere or capsule checker from it. Each
 * checker keeps the transform and reads its pose again on every query, so checks follow the object
 * as it moves. Overlap and OverlapNonAlloc enlarge the base shape by ExtendTimes and ExtendSize
 * and can shift it to another point and scale it by a view ratio, while Cast sweeps the base shape
 * from where the object stands.
 */
using UnityEngine;


namespace VLabGeneralAbility
{
    /// <summary>
    /// 重叠检测器基类
    /// </summary>
    public abstract class BaseOverlapChecker
    {
        /// <summary>
        /// Overlap sizes are base * extendTimes + extendSize, then multiplied by viewRatio; Cast
        /// ignores all three.
        /// </summary>
        protected float extendSize = 0.0f;  //碰撞器尺寸延长
        protected float extendTimes = 1.0f; //碰撞器尺寸延长倍数
        /// <summary>
        /// A viewRatio within this tolerance of 1 counts as 1: the query then sits at the tracked
        /// transform and viewPosition is ignored.
        /// </summary>
        protected const float ViewRatioThreshold = 0.000001f;
        protected Transform centerTransform;
        /// <summary>
        /// This is the bit mask of layers passed to every Physics query.
        /// </summary>
        protected int layerMask;

        public BaseOverlapChecker(Transform centerTransform, int layerMask)
        {
            this.centerTransform = centerTransform;
            this.layerMask = layerMask;
        }
        /// <summary>
        /// 碰撞中心
        /// </summary>
        public Transform CenterTransform
        {
            get { return centerTransform; }
        }

        /// <summary>
        /// 尺寸延长
        /// </summary>
        public float ExtendSize
        {
            get { return extendSize; }
            set { extendSize = value; }
        }

        public float ExtendTimes
        {
            get { return extendTimes; }
            set { extendTimes = value; }
        }

        /// <summary>
        /// 碰撞层级
        /// </summary>
        public int LayerMask
        {
            get { return layerMask; }
            set { layerMask = value; }
        }

        public abstract Collider[] Overlap(float viewRatio = 1f, Vector3 viewPosition = default(Vector3));

        public abstract int OverlapNonAlloc(Collider[] results, float viewRatio = 1f, Vector3 viewPosition = default(Vector3));

        public abstract bool Cast(out RaycastHit hit, Vector3 direction, float maxDistance);
    }

    /// <summary>
    /// 盒状碰撞检测器
    /// </summary>
    public class OverlapBoxChecker : BaseOverlapChecker
    {
        private Vector3 _halfExtents;
        private Vector3 _center;

        public OverlapBoxChecker(Transform centerTransform, int layerMask, Vector3 halfExtents) : base(centerTransform, layerMask) {
            _halfExtents = halfExtents;
        }

        public OverlapBoxChecker(Transform centerTransform, int layerMask, Vector3 halfExtents, Vector3 center) : this(centerTransform, layerMask, halfExtents) {
            _center = center;
        }

        public override Collider[] Overlap(float viewRatio = 1, Vector3 viewPosition = default(Vector3))
        {
            // A viewRatio other than 1 moves the box to viewPosition, dropping the _center offset,
            // while keeping the transform's rotation.
            var position = Mathf.Abs(viewRatio - 1f) > ViewRatioThreshold ? viewPosition : centerTransform.TransformPoint(_center);
            // Example: half extents (0.5, 1, 0.5), ExtendTimes 2, ExtendSize 0.1 and viewRatio 1
            // give (1.1, 2.1, 1.1).
            return Physics.OverlapBox(position, (_halfExtents * extendTimes + new Vector3(extendSize, extendSize, extendSize)) * viewRatio, centerTransform.rotation, layerMask);
        }

        public override int OverlapNonAlloc(Collider[] results, float viewRatio = 1, Vector3 viewPosition = default(Vector3))
        {
            var position = Mathf.Abs(viewRatio - 1f) > ViewRatioThreshold ? viewPosition : centerTransform.TransformPoint(_center);
            // The caller owns results. The return value is the number of colliders written, and
            // hits beyond the array's length are not reported.
            return Physics.OverlapBoxNonAlloc(position, (_halfExtents * extendTimes + new Vector3(extendSize, extendSize, extendSize)) * viewRatio, results, centerTransform.rotation, layerMask);
        }

        public override bool Cast(out RaycastHit hit, Vector3 direction, float maxDistance)
        {
            // Sweeps the unextended base box from its resting place.
            return Physics.BoxCast(centerTransform.TransformPoint(_center), _halfExtents, direction, out hit, centerTransform.rotation, maxDistance, layerMask);
        }
    }

    /// <summary>
    /// 球形碰撞检测器
    /// </summary>
    public class OverlapSphereChecker : BaseOverlapChecker
    {
        private float _radius;

        public OverlapSphereChecker(Transform centerTransform, int layerMask, float radius) : base(centerTransform, layerMask) {
            _radius = radius;
        }

        public override Collider[] Overlap(float viewRatio = 1, Vector3 viewPosition = default(Vector3))
        {
            var position = Mathf.Abs(viewRatio - 1f) > ViewRatioThreshold ? viewPosition : centerTransform.position;
            // Example: radius 0.5, ExtendTimes 1, ExtendSize 0.2 and viewRatio 2 give 1.4.
            return Physics.OverlapSphere(position, (_radius * extendTimes + extendSize) * viewRatio, layerMask);
        }

        public override int OverlapNonAlloc(Collider[] results, float viewRatio = 1, Vector3 viewPosition = default(Vector3))
        {
            var position = Mathf.Abs(viewRatio - 1f) > ViewRatioThreshold ? viewPosition : centerTransform.position;
            return Physics.OverlapSphereNonAlloc(position, (_radius * extendTimes + extendSize) * viewRatio, results, layerMask);
        }

        public override bool Cast(out RaycastHit hit, Vector3 direction, float maxDistance)
        {
            // The sweep starts at the transform's position with the base radius.
            return Physics.SphereCast(centerTransform.position, _radius, direction, out hit, maxDistance, layerMask);
        }
    }

    /// <summary>
    /// 胶囊性碰撞检测器
    /// </summary>
    public class OverlapCapsuleChecker : BaseOverlapChecker
    {
        private Vector3 _pointUp;
        private Vector3 _pointBottom;
        private float _radius;

        public OverlapCapsuleChecker(Transform centerTransform, int layerMask, Vector3 pointUp, Vector3 pointBottom, float radius) : base(centerTransform, layerMask) {
            _pointUp = pointUp;
            _pointBottom = pointBottom;
            _radius = radius;
        }

        public override Collider[] Overlap(float viewRatio = 1f, Vector3 viewPosition = default(Vector3))
        {
            Vector3 pointUp, pointBottom;
            CalcEndPoints(out pointUp, out pointBottom, viewRatio, viewPosition);
            // Only the radius gets ExtendTimes and ExtendSize; the endpoints are moved and scaled
            // by CalcEndPoints alone.
            return Physics.OverlapCapsule(pointUp, pointBottom, (_radius * extendTimes + extendSize) * viewRatio, layerMask);
        }

        public override int OverlapNonAlloc(Collider[] results, float viewRatio = 1f, Vector3 viewPosition = default(Vector3))
        {
            Vector3 pointUp, pointBottom;
            CalcEndPoints(out pointUp, out pointBottom, viewRatio, viewPosition);
            return Physics.OverlapCapsuleNonAlloc(pointUp, pointBottom, (_radius * extendTimes + extendSize) * viewRatio, results, layerMask);
        }

        public override bool Cast(out RaycastHit hit, Vector3 direction, float maxDistance)
        {
            Vector3 pointUp, pointBottom;
            CalcEndPoints(out pointUp, out pointBottom);
            return Physics.CapsuleCast(pointUp, pointBottom, _radius, direction, out hit, maxDistance, layerMask);
        }

        private void CalcEndPoints(out Vector3 pointUp, out Vector3 pointBottom, float viewRatio = 1f, Vector3 viewPosition = default(Vector3))
        {
            // Endpoints are stored in local space and re-read through the transform on each call,
            // so they follow its position, rotation and scale.
            var worldPointUp = centerTransform.TransformPoint(_pointUp);
            var worldPointBottom = centerTransform.TransformPoint(_pointBottom);
            pointUp = worldPointUp;
            pointBottom = worldPointBottom;

            // With a viewRatio other than 1, each endpoint keeps its direction from the
            // transform's origin, scaled by viewRatio, and is placed around viewPosition. An
            // endpoint 1 unit above the origin with ratio 2 lands 2 units above viewPosition.
            if (Mathf.Abs(viewRatio - 1f) > ViewRatioThreshold)
            {
                var offset1 = worldPointUp - centerTransform.position;
                var offset2 = worldPointBottom - centerTransform.position;
                pointUp = viewPosition + (offset1 * viewRatio);
                pointBottom = viewPosition + (offset2 * viewRatio);
            }
        }
    }

    /// <summary>
    /// 重叠检测器生成工具
    /// </summary>
    public static class OverlapCheckHelper
    {
        /// <summary>
        /// 根据物体上的碰撞器生成重叠检测器
        /// </summary>
        /// <param name="layerMask"></param>
        /// <param name="srcTrans"></param>
        /// <returns></returns>
        public static BaseOverlapChecker GenerateOverlapChecker(int layerMask, Transform srcTrans)
        {
            // Returns null for a missing transform, a transform without a Collider, or an
            // unsupported collider type, so callers must check the result.
            if (null == srcTrans)
            {
                return null;
            }
            // GetComponent returns one collider; any others on the object are not used.
            var collider = srcTrans.GetComponent<Collider>();
            if (null == collider)
            {
                return null;
            }
            BaseOverlapChecker overlap = null;
            if (collider is BoxCollider)
            {
                var bc = collider as BoxCollider;
                var scale = srcTrans.lossyScale;
                // Box half extents are half the size times the absolute lossy scale, so a mirrored
                // axis still gives a positive extent: size (2, 2, 2) and scale (1, -3, 1) give (1,
                // 3, 1). bc.center stays local because the checker transforms it itself.
                overlap = new OverlapBoxChecker(srcTrans, layerMask, Vector3.Scale(bc.size * 0.5f, new Vector3(Mathf.Abs(scale.x), Mathf.Abs(scale.y), Mathf.Abs(scale.z))), bc.center);

            }
            else if (collider is SphereCollider)
            {
                var sp = collider as SphereCollider;
                // The sphere radius is passed as the collider holds it, without the transform's
                // scale, and the checker centres on the transform's position rather than on the
                // collider's center.
                overlap = new OverlapSphereChecker(srcTrans, layerMask, sp.radius);

            }
            else if (collider is CapsuleCollider)
            {
                var cap = collider as CapsuleCollider;
                Vector3 pointUp, pointBottom;
                CalculateCapsulePosition(cap, out pointUp, out pointBottom);
                // The capsule radius is likewise unscaled, while its endpoints are scaled later
                // through TransformPoint.
                overlap = new OverlapCapsuleChecker(srcTrans, layerMask, pointUp, pointBottom, cap.radius);
            }
            else
            {
                Debug.LogWarning("[OverlapCheckHelper] unsupported collider type.");
            }

            return overlap;
        }

        /// <summary>
        /// 计算胶囊碰撞器的端点
        /// </summary>
        /// <param name="capsuleCollider"></param>
        /// <param name="upPoint"></param>
        /// <param name="bottomPoint"></param>
        private static void CalculateCapsulePosition(CapsuleCollider capsuleCollider, out Vector3 upPoint, out Vector3 bottomPoint)
        {
            var fianlCenter = capsuleCollider.center;
            upPoint = fianlCenter;
            bottomPoint = fianlCenter;
            // dis is the distance from the center to each cap's sphere center: height 2 and radius
            // 0.5 give 0.5, so the endpoints sit at center ± 0.5 along the chosen axis.
            float dis = (capsuleCollider.height - 2 * capsuleCollider.radius) * 0.5f;

            // direction values 0, 1 and 2 mean the local x, y and z axes; any other value leaves
            // both endpoints at the center.
            switch (capsuleCollider.direction)
            {
                case 0://x
                    upPoint = fianlCenter + new Vector3(dis, 0f, 0f);
                    bottomPoint = fianlCenter + new Vector3(-dis, 0f, 0f);
                    break;
                case 1:
                    upPoint = fianlCenter + new Vector3(0f, dis, 0f);
                    bottomPoint = fianlCenter + new Vector3(0f, -dis, 0f);
                    break;
                case 2:
                    upPoint = fianlCenter + new Vector3(0f, 0f, dis);
                    bottomPoint = fianlCenter + new Vector3(0f, 0f, -dis);
                    break;
            }
        }
    }
}

/*
 * Marks an object that beams can reflect off or refract through. It holds the reflect and refract
 * percentages, attenuation thresholds, medium, mesh and object type. Start makes sure a collider
 * exists, then registers the reflect and refract callbacks. Each callback takes a RayInfo and
 * returns a BackInfo carrying an alpha, or null when that beam should not be produced. Subclasses
 * override RegisterFunc to change the callbacks and Init to change the setup.
 */
using UnityEngine;
using System;

namespace VLabGeneralAbility.LitComp
{
    [RequireComponent(typeof(Collider))]
    public class ReLitObj : MonoBehaviour
    {
        /// <summary>
        /// Bundles the tracing engine with the ray that reached this object, so callbacks can
        /// inspect the ray's parents.
        /// </summary>
        public class RayInfo
        {
            public LitEngine litEngine;
            public LitEngine.CustomRay ray;
            public RayInfo(LitEngine _le, LitEngine.CustomRay _cr)
            {
                this.litEngine = _le;
                this.ray = _cr;
            }
        }
        public class BackInfo
        {
            public float m_alpha;
        }

        public enum ObjType
        {
            COMMON_GLASS,POLARIZER
        }

        /// <summary>
        /// 用于判断线段打在什么物体上的贴图纹理,可用于获取光路
        /// </summary>
        public string TextureProjecter = "Textures/Arrow&Line/LitProjectTex";

        public float ReflectPercent { get { return reflectPercent; } }

        public float RefractPercent { get { return refractPercent; } }

        public float ReflectInsideCritical
        { get { return reflectInsideCritical; } }

        public float ReflectOuterCritical { get { return reflectOuterCritical; } }

        public float RefractInsideCritical { get { return refractInsideCritical; } }

        public LitUtils.MediumType MediumType { get { return mediumType; } }

        public MeshFilter mMeshFilter { get { return mf; } }

        public System.Guid CompId { get { return compId; } }

        /// <summary>
        /// Multicast delegates: invoking one with several subscribers returns only the last
        /// subscriber's result. Both stay null until Start runs.
        /// </summary>
        public System.Func<RayInfo, BackInfo> refractFunc;

        public System.Func<RayInfo, BackInfo> reflectFunc;

        /// <summary>
        /// Serialized for the inspector; Init clamps it to the same 0..0.99 range.
        /// </summary>
        [SerializeField]
        [Range(0, 0.99f)]
        //反射率
        private float reflectPercent = 0.2f;

        [SerializeField]
        [Range(0, 0.99f)]
        //折射率
        private float refractPercent = 0.7f;

        //内部临界角
        private float reflectInsideCritical = 0.7f;

        //外部临界角
        private float reflectOuterCritical = 0.9f;

        //折射临界角
        private float refractInsideCritical = 0.8f;

        public bool isListenReflectState = true;

        [SerializeField]
        //介质类型
        private LitUtils.MediumType mediumType = LitUtils.MediumType.Glass;
        [SerializeField]
        private MeshFilter mf;

        private System.Guid compId;

        public ObjType objType = ObjType.COMMON_GLASS;

        public virtual bool Init(float _reflectPercent, float _refractPercent, MeshFilter _mf, LitUtils.MediumType _medium = LitUtils.MediumType.Glass, ObjType _objType = ObjType.COMMON_GLASS)
        {
            // A null mesh makes setup fail without changing any field.
            if (_mf == null) return false;
            reflectPercent = Mathf.Clamp(_reflectPercent, 0, 0.99f);
            refractPercent = Mathf.Clamp(_refractPercent, 0, 0.99f);
            mediumType = _medium;
            mf = _mf;
            objType = _objType;
            return true;
        }

        public void SetListenReflectState(bool state)
        {
            isListenReflectState = state;
        }

        /// <summary>
        /// 设置反射率临界角
        /// </summary>
        /// <param name="inside"></param>
        /// <param name="outer"></param>
        public void SetReflectAttenuation(float inside, float outer)
        {
            // Both values are clamped to 0..1, so 1.5 becomes 1.
            reflectInsideCritical = Mathf.Clamp(inside, 0, 1);
            reflectOuterCritical = Mathf.Clamp(outer, 0, 1);
        }

        public void SetRefractAttenuation(float inside)
        {
            refractInsideCritical = Mathf.Clamp(inside, 0, 1);
        }

        protected virtual void Start()
        {
            var comp = GetComponent<Collider>();
            // Adds a BoxCollider if no collider is found on the object.
            if (comp == null)
                comp = gameObject.AddComponent<BoxCollider>();
            RegisterFunc();
        }

        protected virtual void RegisterFunc()
        {
            reflectFunc += (RayInfo _info) =>
            {
                // A percentage of 0 gives null, meaning no beam; otherwise the full alpha of 1 is
                // returned.
                BackInfo _backInfo = ReflectPercent <= 0 ? null : new BackInfo { m_alpha = 1 };
                return _backInfo;
            };

            refractFunc += (RayInfo _info) =>
            {
                BackInfo _backInfo = RefractPercent <= 0 ? null : new BackInfo { m_alpha = 1 };
                return _backInfo;
            };
        }
    }
}

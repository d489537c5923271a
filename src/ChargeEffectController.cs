/*
 * Drives a charge particle system on the same GameObject. Awake finds the system, scales its
 * transform by the global "SuoFangBiLi" ratio and subscribes to that setting's changes.
 * EffectSetting supplies the particle limits and an emission shape, which SetShape writes into the
 * shape module. Play and Stop switch emission and both GameObjects on and off, with the particle
 * cap derived from the charge count. A check repeated every 0.15 s rescales shape sizes when the
 * watched transform's scale changes, using ResetScale.
 */
using UnityEngine;
using RalvoRo.LabFramework;
using Autofac;

namespace VLabGeneralAbility
{
    public class ChargeEffectController : MonoBehaviour
    {
        const float REPEAT_TIME = 0.15f;

        Transform gameObjScale;
        Vector3 lastGameObjectScale = Vector3.one;

        static Color32 colorBlue = new Color32(0, 171, 255, 255);
        static Color32 colorYellow = new Color32(251, 255, 0, 255);

        float _ScaleValue = 1;
        private ChargeEffectGenerator.EffectSetting effectSetting;
        /// <summary>
        /// Assigning null is stored but configures nothing. Otherwise maxParticles takes the
        /// non-induction limit and the setting's shape is applied at ratio 1.
        /// </summary>
        public ChargeEffectGenerator.EffectSetting EffectSetting
        {
            get
            {
                return effectSetting;
            }
            set
            {
                effectSetting = value;
                if (value == null) return;
                if (chargeParticle != null)
                {
                    var main = chargeParticle.main;
                    main.maxParticles = value.maxChargeCount;
                }
                SetShape(value.effectShape);
            }
        }

        public float ScaleValue { get => _ScaleValue; set => _ScaleValue = value; }

        ParticleSystem chargeParticle;

        private Vector3 _Parscale;

        private float _Parstarsize = 0;
        /// <summary>
        /// The original local scale is saved before scaling, so Awake and the listener both
        /// multiply that original and changes never compound. For example, an original of 1 with
        /// ratio 2 gives 2, and a later ratio of 0.5 gives 0.5, not 1.
        /// </summary>
        private void Awake()
        {
            chargeParticle = GetComponent<ParticleSystem>();
            GetScale();
            var globalSetting = Autofac.DependencyInjection.Container.Resolve<IGlobalSetting>();
            // This is an unboxing cast, so the stored setting must be a boxed float.
            ScaleValue = (float)globalSetting.GetValue("SuoFangBiLi");
            _Parscale = chargeParticle.transform.localScale;
            chargeParticle.transform.localScale = _Parscale * ScaleValue;
        }
        private void GetScale()
        {
            //读取保存到本地的属性
            var globalSetting = Autofac.DependencyInjection.Container.Resolve<IGlobalSetting>();
            //当属性改变时调用监听调用的委托方法，用于在实验操作中显示内容，所以在Awake时挂上监听
            globalSetting.AddListener("SuoFangBiLi", IXDERIXSystemSettingListener);
        }
        void IXDERIXSystemSettingListener(object obj)
        {
            var value = (float)obj;
            if (chargeParticle)//为标记为删除的物体添加监听时，显示客户端崩溃
            {
                ScaleValue = value;
                chargeParticle.transform.localScale = _Parscale * ScaleValue;
            }
        }
        private void Start()
        {
            // Starts at once and then repeats every REPEAT_TIME seconds.
            InvokeRepeating("RepeatSetEffectScale", 0, REPEAT_TIME);
        }

        void RepeatSetEffectScale()
        {
            // Rescales only when all three are set and the scale differs from the last one seen.
            // Only the x component is used as the ratio.
            if (gameObjScale != null && chargeParticle != null && effectSetting != null)
            {
                var cur = gameObjScale.localScale;
                if (cur != lastGameObjectScale)
                {
                    lastGameObjectScale = cur;
                    ResetScale(chargeParticle.shape, effectSetting.effectShape, cur.x);
                }
            }
        }
        /// <summary>
        /// 播放电荷光效
        /// </summary>
        /// <param name="count">电荷数</param>
        /// <param name="isInduction">是否是感应起电机</param>
        public void Play(int count, bool isInduction = false)
        {
            if (chargeParticle == null) return;
            if (count == 0)
            {
                Stop();
                return;//电荷数为0时直接返回
            }
            // Stop deactivates this object, so it must be switched on again before the particle
            // system can play.
            gameObject.SetActive(true);

            int amount = Mathf.Abs(count);//分散为整数
            if (isInduction)
            {
                chargeParticle.maxParticles = (amount <= effectSetting.maxChargeCountForInduction) ? amount : effectSetting.maxChargeCountForInduction;
            }
            else
            {
                chargeParticle.maxParticles = (amount <= effectSetting.maxChargeCount) ? amount : effectSetting.maxChargeCount;
            }
            var em = chargeParticle.emission;
            float rate = chargeParticle.maxParticles * 0.8f;
            if (rate < 2)
            {
                rate = 2;
            }
            em.rate = new ParticleSystem.MinMaxCurve(rate);
            if (!chargeParticle.gameObject.activeSelf)
            {
                chargeParticle.gameObject.SetActive(true);
            }
            if (!chargeParticle.isPlaying)
            {
                chargeParticle.Play();
            }
        }
        /// <summary>
        /// 停止发射粒子
        /// </summary>
        public void Stop()
        {
            if (chargeParticle == null) return;
            if (chargeParticle.isPlaying)
            {
                chargeParticle.Stop();
                chargeParticle.gameObject.SetActive(false);
            }
            gameObject.SetActive(false);
        }
        /// <summary>
        /// 切换粒子发射数量
        /// </summary>
        /// <param name="isInductionCharge">是否是感应起电机</param>
        public void ChangeParticleCount(bool isInductionCharge = false)
        {
            if (chargeParticle != null && effectSetting != null)
            {
                chargeParticle.maxParticles = isInductionCharge ? effectSetting.maxChargeCountForInduction : effectSetting.maxChargeCount;
            }
        }

        public void SetMaxParticles(int count)
        {
            if (chargeParticle != null)
            {
                chargeParticle.maxParticles = count;
                // Overwrites both limits on the shared setting object, so later Play and
                // ChangeParticleCount calls use this count.
                effectSetting.maxChargeCount = effectSetting.maxChargeCountForInduction = count;
            }
        }
        public void SetColor(Color c)
        {
            if (chargeParticle != null)
            {
                chargeParticle.startColor = c;
            }
        }
        /// <summary>
        /// A radius thickness of 0 makes Unity emit from the shape's surface only. Sizes are
        /// applied at ratio 1, so they match the shape object unscaled.
        /// </summary>
        void SetShape(BaseEffectShape shape)
        {
            if (shape == null || chargeParticle == null) return;
            var defaultShape = chargeParticle.shape;
            defaultShape.shapeType = shape.shape;
            defaultShape.radiusThickness = 0;
            if (shape.randomDirection == true)
            {
                defaultShape.randomDirectionAmount = 1f;
            }
            else
            {
                defaultShape.randomDirectionAmount = 0;
            }
            ResetScale(defaultShape, shape, 1);
        }
        /// <summary>
        /// The shape helpers below build a shape with its constructor defaults and apply it at
        /// once. Unlike the EffectSetting setter, they do not store it, so the repeating rescale
        /// keeps using effectSetting.effectShape.
        /// </summary>
        public void SetBoxEffectShape(Vector3 boxSize)
        {
            BoxEffectShape effectShape = new BoxEffectShape(boxSize);
            SetShape(effectShape);
        }
        public void SetSphereEffectShape(float radius)
        {
            SphereEffectShape effectShape = new SphereEffectShape(radius);
            SetShape(effectShape);
        }
        public void SetHemisphereEffectShape(float radius)
        {
            HemisphereEffectShape effectShape = new HemisphereEffectShape(radius);
            SetShape(effectShape);
        }
        public void SetConeEffectShape(float angle, float radius, float length)
        {
            ConeEffectShape effectShape = new ConeEffectShape(angle, radius, length);
            SetShape(effectShape);
        }
        public void SetMeshEffectShape(Mesh mesh, float normalOffset)
        {
            MeshEffectShape effectShape = new MeshEffectShape(mesh, normalOffset);
            SetShape(effectShape);
        }
        public void SetMeshRendererEffectShape(GameObject meshRendererGo, float normalOffset)
        {
            MeshRendererEffectShape effectShape = new MeshRendererEffectShape(meshRendererGo, normalOffset);
            SetShape(effectShape);
        }
        public void SetCircleEffectShape(float radius, float arc)
        {
            CircleEffectShape effectShape = new CircleEffectShape(radius, arc);
            SetShape(effectShape);
        }
        public void SetParticleLoacalPosition(Vector3 pos)
        {
            if (chargeParticle != null)
            {
                chargeParticle.transform.localPosition = pos;
            }
        }

        public void SetParticleLocalEuler(Vector3 angle)
        {
            if (chargeParticle != null)
            {
                chargeParticle.transform.localEulerAngles = angle;
            }
        }

        public void SetParticleLocalScale(Vector3 scale)
        {
            if (chargeParticle != null)
            {
                chargeParticle.transform.localScale = scale;
            }
        }

        public void SetParticleActive(bool show)
        {
            if (chargeParticle != null && chargeParticle.transform.gameObject != null)
            {
                chargeParticle.transform.gameObject.SetActive(show);
            }
        }
        /// <summary>
        /// The first matching type test decides, so a class derived from one tested later is
        /// handled by the earlier branch. The cone angle is never scaled, and shapes matching no
        /// branch are left unchanged. ShapeModule is a struct, but its setters write straight to
        /// the particle system.
        /// </summary>
        void ResetScale(ParticleSystem.ShapeModule sm, BaseEffectShape shape, float ratio)
        {
            if (shape is ConeEffectShape)
            {
                ConeEffectShape cone = shape as ConeEffectShape;
                sm.angle = cone.angle;
                sm.radius = cone.radius * ratio;
                sm.length = cone.length * ratio;
            }
            else if (shape is HemisphereEffectShape)
            {
                HemisphereEffectShape hemisphere = shape as HemisphereEffectShape;
                sm.radius = hemisphere.radius * ratio;
            }
            else if (shape is SphereEffectShape)
            {
                SphereEffectShape sphere = shape as SphereEffectShape;
                sm.radius = sphere.radius * ratio;
            }
            else if (shape is MeshRendererEffectShape)
            {
                MeshRendererEffectShape meshRendererEffectShape = shape as MeshRendererEffectShape;
                // If the object or its MeshRenderer is missing, the previous renderer stays, but
                // the offset and type are still set.
                if (meshRendererEffectShape.meshRendererGo != null)
                {
                    MeshRenderer mr = meshRendererEffectShape.meshRendererGo.GetComponent<MeshRenderer>();
                    if (mr != null)
                    {
                        sm.meshRenderer = mr;
                    }
                }
                sm.normalOffset = meshRendererEffectShape.normalOffset * ratio;
                sm.useMeshColors = false;
                sm.meshShapeType = meshRendererEffectShape.meshShapeType;
            }
            else if (shape is MeshEffectShape)
            {
                MeshEffectShape meshEffectShape = shape as MeshEffectShape;
                sm.mesh = meshEffectShape.mesh;
                sm.normalOffset = meshEffectShape.normalOffset * ratio;
                sm.useMeshColors = meshEffectShape.useMeshColors;
                sm.meshShapeType = meshEffectShape.meshShapeType;
            }
            else if (shape is BoxEffectShape)
            {
                BoxEffectShape box = shape as BoxEffectShape;
                sm.box = box.boxSize * ratio;
            }
            else if (shape is CircleEffectShape)
            {
                var circle = shape as CircleEffectShape;
                sm.radius = circle.radius * ratio;
            }
        }
    }
}

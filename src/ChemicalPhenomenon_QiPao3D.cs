/*
 * Runs a 3D bubble effect inside a liquid container. Setup loads the bubble prefab and waits for a
 * LiquidVolume event. That event adds a QiPaoParticleSystem, copies in the count, bubble flag and
 * type chosen so far, sets top and bottom from the liquid mesh and starts it. Afterwards, Update
 * refreshes the bubble count every 2 seconds and the waterLevel event turns ripples off near
 * empty. The setters that touch the particle system need that event to have been handled.
 */
using LiquidVolumeFX;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace VLabGeneralAbility
{
    class ChemicalPhenomenon_QiPao3D : ChemicalPhenomenon
    {
        private QiPaoPhenomenonType _sysType = QiPaoPhenomenonType.Normal;
        private QiPaoParticleSystem _sys;

        private LiquidVolume _liquid;
        private bool _initFlag = false;

        /// <summary>
        /// Bubble count used when the system is built and whenever SetQiPaoCounts changes it.
        /// </summary>
        private int qipaoCounts = 50;
        private Transform LiquidTransform;
        private bool createBubble = false;
        private float timer = 0f;
        /// <summary>
        /// Highest bubble height at the last Surface-mode clear, starting at 0.
        /// </summary>
        private float destroyCheckLevel;
        private bool isMaxHeight = false;
        protected override bool InitParams()
        {
            LiquidTransform = this.transform; 

            GameObject prefab = LoadPrefabInRes("QiPao3DTest");
            if (null == prefab)
            {
                Debug.LogWarning("ChemicalPhenomenon_QiPao3D, no found the 3d qipao model");
                return false;
            }

            AddParam("QiPao3D_EmitParams",null);

            _event.RegisterEvent("LiquidVolume", (data) =>
            {
                try {

                    // A payload that is not a LiquidVolume throws here, and the catch below logs
                    // it.
                    LiquidVolume lq = (LiquidVolume)data;
                    LiquidTransform = lq.transform;
                    // An inactive liquid object is switched on for the build and off again
                    // afterwards, because SetContainerRippleStrength returns early while the
                    // liquid's object is inactive.
                    bool isActive = false;
                    if (!LiquidTransform.gameObject.activeSelf)
                    {
                        LiquidTransform.gameObject.SetActive(true);
                        isActive = true;
                    }
                    _liquid = lq;
                    if (null == _liquid)
                    {
                        Debug.LogWarning("ChemicalPhenomenon_QiPao3D, no found the LiquidVolume");
                        return;
                    }

                    _sys = this.gameObject.AddComponent<QiPaoParticleSystem>();
                    _sys.LiquidTransform = LiquidTransform;
                    _sys._LiquidVolume = lq;
                    _sys.prefab = prefab;
                    _sys.speed = 0f;
                    _sys.startScale = 3;
                    _sys.scaleSpeed = 0.5f;
                    _sys.minScale = 1f;
                    _sys.maxScale = 10f;
                    _sys.qipaoCounts = qipaoCounts;
                    _sys.isCreateBubble = createBubble;
                    UpdateWaterLevel();
                    _sys.SetQiPaoPhenomenonType(_sysType);
                    SetContainerRippleStrength(0.05f);
                    _sys.InitQiPao();
                    _initFlag = true;
                    if (isActive)
                    {
                        LiquidTransform.gameObject.SetActive(false);
                    }

                }
                catch(Exception ex)
                {
                    Debug.LogWarning("event callback fail, err = " + ex.Message);
                }
            });

            _event.RegisterEvent("waterLevel", (data) =>
            {
                try
                {
                    var level = (float)data;
                    if (_initFlag)
                    {
                        // Once built, ripples are turned off when the liquid level drops below
                        // 0.06.
                        if (_liquid.level < 0.06f) {
                            SetContainerRippleStrength(0);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogWarning("event callback fail, err = " + ex.Message);
                }
            });
            return true;
        }

        public void SetCreateType(QiPaoPhenomenonType type) {
            _sysType = type;
        }
        public void SetBubbleState(bool state) {
            createBubble = state;
        }

        public void SetSpeed(float speed) {
            _sys.speed = speed;
        }

        public void SetChangeType(bool change) {
            _sys.changeSmall = change;
        }

        public void Emit(Vector3 pos) {
            Vector3 newPos = LiquidTransform.TransformPoint(pos);
            _sys.Emit(newPos);
        }

        /// <summary>
        /// Named levels map to counts: Strong or Much gives 300 and Little or Week gives 80. Any
        /// other text is parsed as an integer and throws FormatException if it is not one.
        /// </summary>
        public void SetQiPaoCounts(string value) {
            //三挡：strong--300 ， mid--150， little--80
            if (value.Equals("Much") || value.Equals("Strong")) qipaoCounts = 300; 
            else if (value.Equals("Middle") || value.Equals("Middle")) qipaoCounts = 150;
            else if (value.Equals("Little") || value.Equals("Week")) qipaoCounts = 80;
            else qipaoCounts = int.Parse(value);
            if (_sys != null) _sys.qipaoCounts = qipaoCounts;
            // After the build, the ripple strength is re-applied and the particle system's
            // DestroyUnnecessaryParticle runs.
            if (_initFlag) {
                SetContainerRippleStrength(0.05f);
                _sys.DestroyUnnecessaryParticle();
            }
        }

        //设置气泡上下边界值
        public void SetTopAndBottom(float top,float bottom) {
            _sys.top = top;
            _sys.bottom = bottom;
        }

        //气泡消亡实现
        public void DestroyPiPaoParticles() {
            _sys.DestroyPiPaoParticles();
        }

        public void Disappear(){
            this._sys.Disappear();
            SetContainerRippleStrength(0);
        }

        void Update() {
            timer += Time.deltaTime;
            // Subtracting 2 instead of resetting keeps leftover time, so the average period stays
            // 2 s. Time that piles up before the build drains on successive frames: 7 s fires on
            // three frames in a row, leaving 1.
            if (timer >= 2f && _initFlag) {
                FreshQiPaoCounts(); 
                timer -= 2f;
            }
        }

        /// <summary>
        /// In Surface mode, bubbles are cleared whenever the highest bubble has moved at least 0.1
        /// since the last clear, for example from 0.20 to 0.31. They are also cleared once when the
        /// liquid level first reaches 0.95. The count is then refreshed unless the system reports
        /// it is destroyed or full.
        /// </summary>
        private void FreshQiPaoCounts() {
            //气泡消亡处理
            if (_sysType == QiPaoPhenomenonType.Surface) {
                //气泡最高点与上次记录的最高点相差>=0.1时进行气泡清除
                if (Mathf.Abs(destroyCheckLevel - _sys.maxHeight) >= 0.1f) {
                    destroyCheckLevel = _sys.maxHeight;
                    DestroyPiPaoParticles();
                }
                //至0.95f时执行最高点。
                if (!isMaxHeight && _liquid.level >= 0.95f) {
                    isMaxHeight = true;
                    destroyCheckLevel = _sys.maxHeight;
                    DestroyPiPaoParticles();
                }
            }
            if (_sys.isDestroy || _sys.HasMaxCounts()) return;
            _sys.FreshCount();
        }

        //找寻当前水液中的top和bottom
        private void UpdateWaterLevel() {
            Vector3 pos = GetMeshLevelPoint();
        }

        /// <summary>
        /// Finds the mesh's extreme vertices along world up and sends their local y values to the
        /// particle system as top and bottom. It returns the world point at the liquid level
        /// between them: bottom y 0, top y 2 and level 0.5 give y 1.
        /// </summary>
        private Vector3 GetMeshLevelPoint() {
            Vector3 top = Vector3.zero;
            Vector3 bottom = Vector3.zero;
            Mesh mesh = LiquidTransform.GetComponent<MeshFilter>().sharedMesh;
            // World up expressed in mesh space, so top and bottom follow the container's tilt.
            Vector3 up = LiquidTransform.InverseTransformDirection(Vector3.up);
            GetMeshTopBottomVertexs(mesh, up, out top, out bottom);

            Vector3 vTop = LiquidTransform.TransformPoint(top);
            Vector3 vBottom = LiquidTransform.TransformPoint(bottom);

            //刷新顶部和底部边界
            SetTopAndBottom(top.y,bottom.y);

            return Vector3.Lerp(vBottom, vTop, _liquid.level);
        }

        /// <summary>
        /// Ripple strength changes only for the Feiteng type, and only once a liquid is bound and
        /// its object is active. Each call starts its own coroutine delayed by 2 s, so calls apply
        /// in order: 0.05 then 0 ends at 0.
        /// </summary>
        public void SetContainerRippleStrength(float value)
        {
            if(_liquid == null || !LiquidTransform.gameObject.activeSelf) return;
            if(_sysType == QiPaoPhenomenonType.Feiteng){
                StartCoroutine(DelayAppearRip(value));
            }
        }

        IEnumerator DelayAppearRip(float strengthValue)
        {
            yield return new WaitForSeconds(2.0f);
            var adapt = LiquidTransform.GetComponent<LiquidDataAdaptation>();
            adapt.SetLiquidRippleStrength(strengthValue);
        }


        private void GetMeshTopBottomVertexs(Mesh mesh, Vector3 up, out Vector3 topVert, out Vector3 bottomVert)
        {
            // A plane through the origin with normal up makes each distance the vertex's height
            // along up. Strict comparisons keep the first vertex on a tie, and an empty mesh
            // leaves both results at zero.
            Plane topPlane = new Plane(up, Vector3.zero);
            Vector3[] vertices = mesh.vertices;
            float maxHeight = float.NegativeInfinity, minHeight = float.PositiveInfinity;
            topVert = Vector3.zero;
            bottomVert = Vector3.zero;
            for (int n = 0; n < vertices.Length; n++)
            {
                float height = topPlane.GetDistanceToPoint(vertices[n]);
                if (height > maxHeight)
                {
                    maxHeight = height;
                    topVert = vertices[n];
                }
                if (height < minHeight)
                {
                    minHeight = height;
                    bottomVert = vertices[n];
                }
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            _event.RemoveEvent("waterLevel");
            _event.RemoveEvent("LiquidVolume");
        }
    }
}

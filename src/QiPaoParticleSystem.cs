/*
 * Spawns, pools and removes bubble particles inside a liquid container, in one of three modes
 * picked by QiPaoType. InitQiPao either builds a mode from scratch (setting scale and count
 * fields, then emitting) or, once any particle exists, only re-emits through FreshCount. Every
 * spawn goes through Emit, which reuses a particle from the sleeping queue or instantiates the
 * prefab. DestroyParticle sends a particle back to that queue. The liquid surface height from
 * LiquidVolume and the container's renderer bounds limit where bubbles may appear and stay, as
 * CheckPosition tests.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LiquidVolumeFX;

namespace VLabGeneralAbility
{
    public class QiPaoParticleSystem : MonoBehaviour
    {
        public float speed;
        public Transform LiquidTransform;
        public Bounds bound;
        public float startScale;
        public float scaleSpeed;
        public float minScale;
        public float maxScale;
        public GameObject prefab;
        public LiquidVolume _LiquidVolume;
        /// <summary>
        /// Deactivated particles handed back by DestroyParticle; Emit dequeues from here before it
        /// instantiates anything new.
        /// </summary>
        private Queue<QiPaoParticle> _sleepParticles = new Queue<QiPaoParticle>();
        private List<QiPaoParticle> _activeParticles = new List<QiPaoParticle>();
        public Vector3 transformPos = Vector3.zero;
        public float Limitmaxspeed = 0.05f;
        public bool changeSmall = true;
        public bool isDestroy = false;
        /// <summary>
        /// Caps the active particle count in HasMaxCounts and sets the loop length of the spawn
        /// routines; the Create and Refresh methods overwrite it (10 for Normal, 500 for boiling
        /// with isCreateBubble, 800 for TanBang, 500 for the bounds fallback).
        /// </summary>
        public int qipaoCounts = 200;
        public bool isCreateBubble = false;
        /// <summary>
        /// Cleared only while DestroyPiPaoParticles runs, so Emit refuses to spawn during the
        /// teardown loop.
        /// </summary>
        private bool canCreate = true;
        /// <summary>
        /// World-space Y of the liquid surface; without a LiquidVolume it is 0, so Emit then
        /// rejects any position at or above world Y 0.
        /// </summary>
        public float maxHeight 
        { 
            get 
            {
                if(_LiquidVolume != null)
                {
                    return  _LiquidVolume.liquidSurfaceYPosition;
                }
                return 0;
            } 
        }

        public QiPaoPhenomenonType QiPaoType;
        private GameObject ParticlesParent;
        private Mesh mesh;
        /// <summary>
        /// top and bottom are read only by CaculateBolling, which writes FeiTengHeight, QiPaoCenter
        /// and QiPaoRadius for RefreshFeiTengCount.
        /// </summary>
        public float top;
        public float bottom;
        public float QiPaoCenter;
        public float QiPaoRadius;
        public float FeiTengHeight;

        private void Awake()
        {
            // Default parent for spawned particles; Surface mode replaces it with a separate
            // object.
            ParticlesParent = gameObject;
        }
        void Start()
        {
            if (LiquidTransform != null)
            {
                // Renderer bounds are in world space, so this caches the container volume as it is
                // at start-up.
                bound = LiquidTransform.GetComponent<Renderer>().bounds;
                _LiquidVolume = LiquidTransform.GetComponent<LiquidVolume>();
            }
        }

        // Update is called once per frame
        void Update()
        {
            // The bounds are recomputed only when this object moves; moving the liquid object by
            // itself does not refresh them.
            if (this.transform.position != transformPos)
            {
                bound = LiquidTransform.GetComponent<Renderer>().bounds;
                transformPos = this.transform.position;
            }
        }

        /// <summary>
        /// 根据不同类型初始化气泡
        /// </summary>
        public void InitQiPao()
        {
            // A rebuild would reset the parent and the settings, so existing particles only
            // trigger a re-emit. Normal mode emits nothing here.
            if (_sleepParticles.Count + _activeParticles.Count > 0)
                FreshCount();
            else
            {
                switch (QiPaoType)
                {
                    case QiPaoPhenomenonType.Surface:
                        CreateSurfaceQiPao(this.gameObject);
                        break;
                    case QiPaoPhenomenonType.Feiteng:
                        CreateFeiTengQiPao();
                        break;
                    case QiPaoPhenomenonType.Normal:
                        CreateNormalQiPao();
                        break;
                }
            }
        }

        /// <summary>
        /// 删除场景中过多的粒子
        /// </summary>
        public void DestroyUnnecessaryParticle()
        {
            // The excess counts sleeping particles too, but only active ones are destroyed.
            // Example: 250 active plus 10 sleeping with a cap of 200 gives 60. Any particle with
            // canEmit is removed whatever the count; surface particles are removed only until 60
            // are gone.
            int delte = (_activeParticles.Count + _sleepParticles.Count - qipaoCounts);
            if (delte > 0)
            {
                int count = 0;
                for (int i = 0; i < _activeParticles.Count; i++)
                {
                    if (true == _activeParticles[i].canEmit || (true == _activeParticles[i].isInSurface && count < delte))
                    {
                        GameObject obj = _activeParticles[i].gameObject;
                        _activeParticles.Remove(_activeParticles[i]);
                        Destroy(obj);
                        count++;
                        // Remove shifts later items down one slot, so the index steps back to
                        // avoid skipping the next particle.
                        i--;
                    }
                }
            }
            // With particles left this re-emits up to the cap; with none left it runs the full
            // Create path for the current type.
            InitQiPao();
        }

        /// <summary>
        /// 刷新粒子数量
        /// </summary>
        public void FreshCount()
        {
            switch (QiPaoType)
            {
                case QiPaoPhenomenonType.Surface:
                    RefreshSurfaceCount(this.gameObject);
                    break;
                case QiPaoPhenomenonType.Feiteng:
                    RefreshFeiTengCount();
                    break;
                case QiPaoPhenomenonType.Normal:
                    break;
                default:
                    break;
            }
        }

        public void Emit(Vector3 pos)
        {
            // Checks run cheapest first; a rejected position costs no pool or instantiate work.
            if (false == canCreate)
                return;
            if (pos.y >= maxHeight)
                return;
            if (HasMaxCounts())
            {
                return;
            }
            QiPaoParticle particle;
            Vector3 localPos;
            // Pooled particles keep the scale and speed values they were given when instantiated,
            // so later changes to startScale, maxScale and the like reach only newly created
            // particles.
            if (_sleepParticles.Count > 0)
            {
                particle = _sleepParticles.Dequeue();
            }
            else
            {
                if (null == prefab)
                {
                    return;
                }
                GameObject obj = Instantiate(prefab, ParticlesParent.transform);
                particle = obj.AddComponent<QiPaoParticle>();
                // A particle whose Init fails is discarded rather than pooled.
                if (false == particle.Init(this))
                {
                    Destroy(obj);
                    return;
                }
                particle.startScale = startScale;
                // World up expressed in the particle's own local axes.
                particle.Dirction = particle.transform.InverseTransformDirection(Vector3.up);
                particle.scaleSpeed = scaleSpeed;
                particle.minScale = minScale;
                particle.maxScale = maxScale;
                particle.originalSpeed = speed;
            }
            particle.gameObject.SetActive(true);
            // originPos is stored relative to ParticlesParent, while currentPos holds the
            // resulting world position.
            localPos = ParticlesParent.transform.InverseTransformPoint(pos);
            particle.originPos = particle.gameObject.transform.localPosition = localPos;
            particle.currentPos = particle.gameObject.transform.position;
            particle.canMove = true;
            particle.OnLoad();

            _activeParticles.Add (particle);
        }

        public bool HasMaxCounts()
        {
            // Only active particles count here; sleeping ones in the queue do not block spawning.
            if (_activeParticles.Count >= qipaoCounts)
            {
                return true;
            }
            return false;
        }

        public void SetQiPaoPhenomenonType(QiPaoPhenomenonType type)
        {
            QiPaoType = type;
        }

        /// <summary>
        /// 创建普通气泡
        /// </summary>
        public void CreateNormalQiPao()
        {
            // Only sets the parameters; no particle is emitted.
            ParticlesParent = this.gameObject;

            SetQiPaoPhenomenonType(QiPaoPhenomenonType.Normal);
            changeSmall = false;
            isDestroy = true;
            qipaoCounts = 10;
            scaleSpeed = 2.5f;
            startScale = 20;
            maxScale = 25;
        }

        /// <summary>
        /// 创建表面气泡
        /// </summary>
        public void CreateSurfaceQiPao(GameObject solidObj)
        {
            // A new sibling of solidObj with the same position and rotation and unit scale. Emit's
            // local positions are relative to it, and each call creates another such object.
            ParticlesParent = new GameObject("ParticlesParent");
            ParticlesParent.transform.SetParent(solidObj.transform.parent);
            ParticlesParent.transform.position = solidObj.transform.position;
            ParticlesParent.transform.localEulerAngles = solidObj.transform.localEulerAngles;
            ParticlesParent.transform.localScale = Vector3.one;

            SetQiPaoPhenomenonType(QiPaoPhenomenonType.Surface);
            RefreshSurfaceCount(solidObj);
        }

        /// <summary>
        /// 创建飞腾气泡
        /// </summary>
        public void CreateFeiTengQiPao()
        {
            ParticlesParent = this.gameObject;
            changeSmall = false;
            scaleSpeed = 6;
            // The bubble variant gets smaller particles and a larger cap; otherwise qipaoCounts
            // keeps its current value.
            if (isCreateBubble)
            {
                startScale = 1;
                maxScale = 4;
                qipaoCounts = 500;
            }
            else
            {
                startScale = 2;
                maxScale = 14;
            }
            SetQiPaoPhenomenonType(QiPaoPhenomenonType.Feiteng);
            // Must run before RefreshFeiTengCount, which builds its spawn area from the values
            // this writes.
            CaculateBolling();
            isDestroy = false;
            RefreshFeiTengCount();
        }

        /// <summary>
        /// 刷新表面气泡数量
        /// </summary>
        /// <param name="solidObj"></param>
        public void RefreshSurfaceCount(GameObject solidObj)
        {
            // Uses the first MeshFilter found on solidObj or its children, and the shared mesh as
            // stored.
            MeshFilter solidShape = solidObj.transform.GetComponentInChildren<MeshFilter>();
            GameObject targetObj = solidShape.gameObject;
            mesh = solidShape.sharedMesh;

            if (targetObj.name.Equals("TanBang"))
            {
                qipaoCounts = 800;
                CaculateMeshPoPo(mesh, targetObj);
            }
            else
            {
                // Range(0, 10) yields 0 to 9, so only 9 passes and each vertex has a one-in-ten
                // chance. Emit's cap still applies.
                if (mesh.vertexCount > qipaoCounts)
                {
                    foreach (var vertex in mesh.vertices)
                    {
                        int flag = UnityEngine.Random.Range(0, 10);
                        if (flag > 8)
                        {
                            Vector3 vv = targetObj.transform.TransformPoint(vertex);
                            Emit(vv);
                        }
                    }
                }
                else
                {
                    // Unlike the branch above, this reads solidShape.mesh, not the sharedMesh held
                    // in the mesh field.
                    var bounds = solidShape.mesh.bounds;
                    var center = bounds.center;
                    var min = bounds.min;
                    var max = bounds.max;

                    int i = 0;
                    qipaoCounts = 500;
                    // Runs exactly 500 times; positions that Emit rejects are not retried.
                    while (i < qipaoCounts)
                    {
                        Vector3 pos = CreateRandomPos(min, max);
                        Vector3 posV = targetObj.transform.TransformPoint(pos);
                        i++;
                        Emit(posV);
                    }
                }
                isDestroy = false;
            }
        }

        /// <summary>
        /// 刷新飞腾气泡数量
        /// </summary>
        public void RefreshFeiTengCount()
        {
            // x and z share one extent, radius plus center, scaled by a random factor in [-1, 1].
            // Example: center 0 and radius 0.1 give x in [-0.1, 0.1]. Points are in the liquid's
            // local space.
            Vector3 qiPaoMaxAbovePos = new Vector3(QiPaoRadius + QiPaoCenter, FeiTengHeight, QiPaoRadius + QiPaoCenter);
            int i = 0;
            while (i < qipaoCounts)
            {
                Vector3 pos = qiPaoMaxAbovePos;
                float value = UnityEngine.Random.Range(-1f, 1f);
                // Factors beyond ±0.7 are dropped 70% of the time (Range(0, 10) < 7), which thins
                // bubbles toward the rim. A dropped try does not advance i.
                if ((value > 0.7f || value < -0.7f) && (UnityEngine.Random.Range(0, 10) < 7)) continue;
                pos.x = pos.x * value;

                float value2 = UnityEngine.Random.Range(-1f, 1f);
                // Height stays within ±0.002 of the boiling layer.
                pos.y = pos.y + value2 * 0.002f;

                float value3 = UnityEngine.Random.Range(-1f, 1f);
                if ((value3 > 0.7f || value3 < -0.7f) && (UnityEngine.Random.Range(0, 10) < 7)) continue;
                pos.z = pos.z * value3;

                Vector3 vv = LiquidTransform.transform.TransformPoint(pos);
                Vector3 localPos = ParticlesParent.transform.InverseTransformPoint(vv);
                Emit(vv);
                // i counts accepted positions, not successful emits, so a full or blocked Emit
                // still uses up an iteration.
                i++;
            }
        }

        /// <summary>
        /// 检查气泡运动后的位置是否符合要求
        /// </summary>
        /// <param name="particle"> The particle. </param>
        /// <returns> True if the position is valid, false if not. </returns>
        public bool CheckPosition(QiPaoParticle particle)
        {
            // 超过液面高度移除
            if (particle.currentPos.y >= maxHeight)
            {
                // Compares the cached world position, not the transform's position used for the
                // bounds test below.
                return false;
            }
            // 不在容器内移除
            if (!bound.Contains(particle.transform.position))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 回收一个active Particle
        /// </summary>
        public void DestroyParticle(QiPaoParticle particle)
        {
            // Clears the state flags before pooling, so a reused particle starts idle until Emit
            // sets canMove.
            particle.gameObject.SetActive(false);
            particle.isInSurface = false;
            particle.canEmit = false;
            particle.canMove = false;
            _activeParticles.Remove(particle);
            _sleepParticles.Enqueue(particle);
        }

        private Vector3 GetMinVertics(Mesh _mesh)
        {
            // Returns the whole vertex with the lowest local y. Mesh.vertices returns a new array
            // on each access, so the loop works on a separate copy.
            if (null == _mesh) return Vector3.zero;
            Vector3 min = _mesh.vertices[0];
            foreach (var item in _mesh.vertices)
            {
                if (item.y < min.y)
                {
                    min = item;
                }
            }
            return min;
        }

        private void CaculateBolling()
        {
            List<Vector3> vec3 = new List<Vector3>();
            // Example: bottom 0 and top 1 give a target of 0.07, and vertices with local y
            // strictly within 0.03 of that are collected.
            float target = bottom + (top - bottom) * 0.07f;
            mesh = LiquidTransform.GetComponent<MeshFilter>().sharedMesh;
            foreach (var item in mesh.vertices)
            {
                if (item.y - target < 0.03f && item.y-target>-0.03f)
                {
                    vec3.Add(item);
                }
            }
            FeiTengHeight = target;
            // Both extremes start at the origin, so x = 0 always lies within the span. With
            // collected x from 0.2 to 0.4, minX stays 0, giving a center of 0.2 and a radius of
            // 0.4 × 0.5 × 0.65 = 0.13.
            Vector3 maxX = Vector3.zero;
            Vector3 minX = Vector3.zero;
            foreach (var item in vec3)
            {
                if (item.x > maxX.x)
                    maxX = item;
                if (item.x < minX.x)
                    minX = item;
            }
            QiPaoCenter = (maxX.x + minX.x) * 0.5f;
            QiPaoRadius = Mathf.Abs(maxX.x - minX.x) * 0.5f * 0.65f;
        }

        /// <summary>
        /// 沿网格三角形的边生成气泡
        /// </summary>
        /// <param name="mesh"> The mesh. </param>
        private void CaculateMeshPoPo(Mesh mesh,GameObject _solidObj)
        {
            // Lowest vertex in world space; points at or below it plus 0.001 are skipped below.
            Vector3 min = GetMinVertics(mesh);
            min = _solidObj.transform.TransformPoint(min);
            
            int[] ts = mesh.triangles;
            Vector3[] vertices = mesh.vertices;
            // Each group of three indices is one triangle; edges go 0→1, 1→2 and 2→0 through the
            // wrap of next.
            for (int i = 0; i < ts.Length; i += 3)
            {
                int point1 = ts[i];
                int point2 = ts[i + 1];
                int point3 = ts[i + 2];
                Vector3[] arrPos = new Vector3[3];
                arrPos[0] = _solidObj.transform.TransformPoint(vertices[point1]);
                arrPos[1] = _solidObj.transform.TransformPoint(vertices[point2]);
                arrPos[2] = _solidObj.transform.TransformPoint(vertices[point3]);
                for (int j = 0; j < arrPos.Length; j++)
                {
                    int next = j + 1;
                    if (next >= arrPos.Length)
                    {
                        next = 0;
                    }
                    float length = Vector3.Distance(arrPos[j], arrPos[next]);
                    // Edges shorter than 0.005 get no bubbles.
                    if (length < 0.005)
                        continue;
                    for (int k = 0; k < 8; k++)
                    {
                        // k from 0 to 7 places points at fractions 0 to 0.875, so each edge's end
                        // vertex is left out but is reached as the start of another edge. Shared
                        // edges are sampled once per triangle.
                        Vector3 v = arrPos[j] + (arrPos[next] - arrPos[j]) * (float)k * 0.125f;
                        float value = UnityEngine.Random.Range(-1f, 1f);
                        v.y = v.y + value * 0.002f;
                        float value2 = UnityEngine.Random.Range(-0.5f, 0.5f);
                        v.x = v.x + value2 * 0.002f;
                        if (v.y <= min.y+0.001)
                            continue;
                        Emit(v);
                    }
                }
            }
        }
        
        /// <summary>
        /// Picks a random point in the box, then pins the axis with the smallest extent to begin or
        /// end. The point therefore lies on one of the two largest faces. If extents tie, every
        /// tied axis is pinned.
        /// </summary>
        private Vector3 CreateRandomPos(Vector3 begin, Vector3 end)
        {
            float randomPosX = UnityEngine.Random.Range(0f, 1f);
            float randomPosY = UnityEngine.Random.Range(0f, 1f);
            float randomPosZ = UnityEngine.Random.Range(0f, 1f);
            float randomAxisY = UnityEngine.Random.Range(-1f, 1f);
            Vector3 vec3 = Vector3.zero;
            float lengthX = end.x - begin.x;
            float lengthY = end.y - begin.y;
            float lengthZ = end.z - begin.z;
            float min = calculateMinValue(lengthX, lengthY, lengthZ);
            vec3.x = lengthX * randomPosX + begin.x;
            vec3.y = lengthY * randomPosY + begin.y;
            vec3.z = lengthZ * randomPosZ + begin.z;
            // The sign of randomAxisY chooses the face: zero or above takes begin, below takes
            // end.
            Vector3 changeV3 = randomAxisY >= 0 ? begin : end;
            vec3.x = (lengthX == min) ? changeV3.x : vec3.x;
            vec3.y = (lengthY == min) ? changeV3.y : vec3.y;
            vec3.z = (lengthZ == min) ? changeV3.z : vec3.z;
            return vec3;
        }


        /// <summary>
        /// 求最小值
        /// </summary>
        /// <param name="x"> The x coordinate. </param>
        /// <param name="y"> The y coordinate. </param>
        /// <param name="z"> The z coordinate. </param>
        /// <returns> A float. </returns>
        private float calculateMinValue(float x, float y, float z)
        {
            // Returns the smallest of the three; equal values return the same number.
            float temp = x;
            temp = (temp > y ? y : temp);
            temp = (temp > z ? z : temp);
            return temp;
        }


        /// <summary>
        /// 销毁所有粒子
        /// </summary>
        public void DestroyPiPaoParticles()
        {
            // Only active particles are destroyed; sleeping ones stay queued and are reused by
            // later Emit calls.
            canCreate = false;
            for (int i = 0; i < _activeParticles.Count; i++)
            {
                GameObject obj = _activeParticles[i].gameObject;
                _activeParticles.Remove(_activeParticles[i]);
                Destroy(obj);
                // Keeps the index steady after Remove shifts the list down.
                i--;
            }
            canCreate = true;
        }

        /// <summary>
        /// 消失
        /// </summary>
        public void Disappear()
        {
            // Sets isDestroy and gives each currently active particle a 0.5 maxWaitTime; particles
            // emitted later are not changed.
            isDestroy = true;
            foreach (var qipao in _activeParticles)
            {
                qipao.maxWaitTime = 0.5f;
            }
        }
    }
}

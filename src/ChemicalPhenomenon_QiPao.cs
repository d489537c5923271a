/*
 * Bubble phenomenon for a container that carries a LiquidVolume. InitParams instantiates the QiPao
 * prefab, finds its daqipao and daqipao/Level children, and registers the size and emit handlers
 * on daqipao. Update re-aligns the prefab and re-places the Level marker only when the liquid
 * level or the container's rotation has changed. The marker sits between the lowest and highest
 * mesh vertices measured along world up.
 */
using UnityEngine;
using LiquidVolumeFX;

namespace VLabGeneralAbility
{
    class ChemicalPhenomenon_QiPao : ChemicalPhenomenon
    {
        private GameObject resGo;
        private Transform psTrans;
        private Transform levelTrans;

        /// <summary>
        /// Level and rotation from the last placement; Update compares the current values with
        /// these each frame.
        /// </summary>
        private float lastLevel = 0;
        private LiquidVolume lq;
        Quaternion lastRotate;

        protected override bool InitParams()
        {
            resGo = GenerateResource("QiPao");
            if (!resGo)
            {
                Debug.LogWarning("GenerateResource fail");
                return false;
            }
            psTrans = resGo.transform.Find("daqipao");
            levelTrans = resGo.transform.Find("daqipao/Level");
            if (!psTrans || !levelTrans)
            {
                Debug.LogWarning("no found daqipao or daqipao/Level");
                return false;
            }

            // Any missing piece makes InitParams return false, which makes Init fail before sound
            // setup.
            lq = GetComponent<LiquidVolume>();
            if (!lq)
            {
                Debug.LogWarning("no found LiquidVolume");
                return false;
            }

            //前门气泡大小取决于整体的Y轴（无视XZ）
            AddParam("ParticleSizeScaleParams", psTrans.gameObject);
            AddParam("QiPaoEmitParams", psTrans.gameObject);

            UpdateQiPaoUpDir();
            UpdateWaterLevel();

            return true;
        }

        void Update()
        {
            if (lastLevel != lq.level || lastRotate != transform.rotation)
            {
                UpdateQiPaoUpDir();
                UpdateWaterLevel();
            }
        }

        private void UpdateQiPaoUpDir()
        {
            // Keeps the prefab's up axis in the upper half; when the container is upside down, its
            // up axis is negated.
            if (transform.up.y >= 0)
            {
                resGo.transform.up = transform.up;
            }
            else
            {
                resGo.transform.up = -transform.up;
            }
        }

        private void UpdateWaterLevel()
        {
            lastLevel = lq.level;
            lastRotate = transform.rotation;
            Vector3 dest = GetMeshLevelPoint(lastLevel);
            levelTrans.position = dest;
            // The marker's world rotation is fixed and does not follow the container's tilt.
            levelTrans.rotation = Quaternion.LookRotation(Vector3.forward, Vector3.down);
        }

        private Vector3 GetMeshLevelPoint(float level)
        {
            Vector3 topVert = Vector3.zero;
            Vector3 bottomVert = Vector3.zero;
            Mesh mesh = GetComponent<MeshFilter>().sharedMesh;
            // World up is expressed in mesh space, so the vertex extremes are measured along world
            // up even when the container is tilted.
            Vector3 up = transform.InverseTransformDirection(Vector3.up);
            GetMeshTopBottomVertexs(mesh, up, out topVert, out bottomVert);
            Vector3 top = transform.TransformPoint(topVert);
            Vector3 bottom = transform.TransformPoint(bottomVert);

            // With lq.level at 0.5, the point lies 0.55 of the way from the bottom vertex to the
            // top vertex.
            return Vector3.Lerp(bottom, top, lq.level + 0.05f);
        }

        private void GetMeshTopBottomVertexs(Mesh mesh, Vector3 up, out Vector3 topVert, out Vector3 bottomVert)
        {
            // Signed distances are taken from a plane through the mesh origin; a mesh with no
            // vertices leaves both results at zero.
            Plane p = new Plane(up, Vector3.zero);
            Vector3[] vertices = mesh.vertices;

            float maxDistance = float.NegativeInfinity;
            float minDistance = float.PositiveInfinity;
            topVert = Vector3.zero;
            bottomVert = Vector3.zero;
            for (int i = 0; i < vertices.Length; ++i)
            {
                float d = p.GetDistanceToPoint(vertices[i]);
                if (d > maxDistance)
                {
                    maxDistance = d;
                    topVert = vertices[i];
                }

                if (d < minDistance)
                {
                    minDistance = d;
                    bottomVert = vertices[i];
                }
            }
        }


        public override void OnDestroy()
        {
            base.OnDestroy();
            if (resGo)
            {
                GameObject.Destroy(resGo);
            }
        }
    }
}

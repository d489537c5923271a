/*
 * Feeds per-point positions and angles to shader materials on one or more child meshes. CoInit
 * gives each listed child a material and scatters 2000 random points per child over the first
 * child's world x–z bounds. It then uploads the points to each material in two halves of 1000.
 * GetTargertRotation keeps sampling the electric field at those points to set target angles.
 * Update eases the angles toward those targets, places the points on the mesh again and re-uploads
 * the arrays every frame.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using VlabMechanicEngine.InDeepForce.MagneticField;
using Nd.Vlab.ElectrofieldEngine;
using Debug = UnityEngine.Debug;
using VLabFramework;
using VLabFramework.Mechanic;

namespace VLabGeneralAbility
{
    public class TouFaXieCtrl : MonoBehaviour
    {
        /// <summary>
        /// World positions of the sample points, rebuilt each frame from tmpUVPosition and the
        /// current bounds. The field is sampled at these positions.
        /// </summary>
        private List<Vector3> tmpv3Position = new List<Vector3>(2000);
        /// <summary>
        /// Each point's fixed place within the bounds, scaled to 0–1 in the x and z components.
        /// </summary>
        private List<Vector4> tmpUVPosition = new List<Vector4>(2000);
        /// <summary>
        /// Current angle of each point, held in the x component and eased toward tarRotation in
        /// Update.
        /// </summary>
        private List<Vector4> tmpRotation = new List<Vector4>(2000);

        private List<Vector4> tarPosition = new List<Vector4>(2000);
        private List<Vector4> tarRotation = new List<Vector4>(2000);

        /// <summary>
        /// CoInit replaces this with 2000 per path. Every per-point list holds this many entries.
        /// </summary>
        private int Count = 2000;
        /// <summary>
        /// Points queried per frame by GetTargertRotation. It must not be 0, because i % 0 throws.
        /// </summary>
        public int DelayValue = 200;

        List<Vector4> uv01Position = new List<Vector4>(2000);
        List<Vector4> uv02Position = new List<Vector4>(2000);
        private Transform mainObject;

        private Vector3 worldminValue = Vector3.zero;
        private Vector3 worldmaxValue = Vector3.zero;


        /// <summary>
        /// Vertex indices, not coordinates, of the mesh's world extremes in x and z, so the bounds
        /// can be recomputed after the object moves.
        /// </summary>
        private int minx = 0;
        private int maxx = 0;
        private int minz = 0;
        private int maxz = 0;

        List<Material> matList = new List<Material>();
        Vector3[] points;

        /// <summary>
        /// For each material index, four lists of 1000: [0] and [2] hold the positions and angles
        /// of the first 1000 points in that material's block, and [1] and [3] hold those of the
        /// second 1000.
        /// </summary>
        Dictionary<int, List<List<Vector4>>> data = new Dictionary<int, List<List<Vector4>>>();

        public void Init(List<string> paths)
        {
            StartCoroutine(CoInit(paths));
        }

        public IEnumerator CoInit(List<string> paths)
        {
            yield return null;
            Shader motionS = ResourceHelper.LoadShader("ToufaXie/Motion");
            Count = 2000 * paths.Count;
            for (int i = 0; i < paths.Count; i++)
            {
                Transform tran = transform.Find(paths[i]);
                Material mat = new Material(motionS);
                tran.GetComponent<MeshRenderer>().material = mat;
                tran.GetComponent<MeshRenderer>().material.renderQueue = 3100;
                matList.Add(tran.GetComponent<MeshRenderer>().material);
                List<List<Vector4>> tmpList = new List<List<Vector4>>();
                tmpList.Add(new List<Vector4>());
                tmpList.Add(new List<Vector4>());
                tmpList.Add(new List<Vector4>());
                tmpList.Add(new List<Vector4>());
                data.Add(i, tmpList);
            }
            mainObject = transform.Find(paths[0]);
            GetMeshInfo(mainObject.gameObject.GetComponent<MeshFilter>());
            // The height comes from the object's pivot, not from a vertex, so all points lie in
            // one horizontal plane.
            worldminValue = new Vector3(mainObject.TransformPoint(points[minx]).x, mainObject.position.y, mainObject.TransformPoint(points[minz]).z);
            worldmaxValue = new Vector3(mainObject.TransformPoint(points[maxx]).x, mainObject.position.y, mainObject.TransformPoint(points[maxz]).z);
            for (int i = 0; i < Count; i++)
            {
                Vector3 v = new Vector3(Random.Range(worldminValue.x, worldmaxValue.x), worldminValue.y, Random.Range(worldminValue.z, worldmaxValue.z));
                tmpv3Position.Add(v);
                // If the bounds have zero width in x or z, this division gives NaN.
                Vector4 uv = new Vector4(Mathf.Abs(v.x - worldminValue.x) / Mathf.Abs(worldmaxValue.x - worldminValue.x), 0, Mathf.Abs(v.z - worldminValue.z) / Mathf.Abs(worldmaxValue.z - worldminValue.z), 0);
                Vector4 rot = new Vector4(Random.Range(-1f, 1f), 0, 0, 0);
                tmpUVPosition.Add(uv);
                tmpRotation.Add(rot);
                tarPosition.Add(uv);
                tarRotation.Add(rot);
            }
            for (int i = 0; i < Count; i++)
            {
                // Example: i = 3500 goes to material 1 at offset 1500, so its position goes into
                // list 1 and its angle into list 3.
                int index = Mathf.FloorToInt(i / 2000);
                int changeIndexPos = Mathf.FloorToInt((i - 2000 * index) / 1000);
                int changeIndexRot = 2 + Mathf.FloorToInt((i - 2000 * index) / 1000);
                data[index][changeIndexPos].Add(tmpUVPosition[i]);
                data[index][changeIndexRot].Add(tmpRotation[i]);
            }
            foreach (var item in data)
            {
                Material mat = matList[item.Key];
                mat.SetInt("_Points_Num", 1000);
                mat.SetVectorArray("_Points", item.Value[0]);
                mat.SetVectorArray("_Points02", item.Value[1]);
                mat.SetVectorArray("_PointsRota", item.Value[2]);
                mat.SetVectorArray("_PointsRota02", item.Value[3]);
            }
            StartCoroutine(GetTargertRotation());
        }

        public void Stop()
        {
            // Holds every mark at the angle it has now reached.
            for (int i = 0; i < tarRotation.Count; i++)
            {
                tarRotation[i] = tmpRotation[i];
            }
        }

        public void OnDestroy()
        {
            this.StopAllCoroutines();
        }

        public List<Vector3[]> DrawElectricFieldTouFaXie(List<Vector3> list, int maxPoints, float stepDistance)
        {
            // Passes the caller's arguments, together with the current sample positions, to the
            // field engine and returns its result as it is.
            List<Vector3[]> newrot = ElectricfieldEngine.Instance.GetElectricFieldLineWithHair(list, maxPoints, stepDistance, tmpv3Position, CallBackDate);
            return newrot;
        }

        private void CallBackDate(int start, int end, List<Vector3> points, List<Vector3> rotation)
        {
        }

        private void Update()
        {
            // Skips frames until CoInit has filled the lists, which also means mainObject and
            // points are set.
            if (tmpRotation.Count <= 0) return;

            // The bounds are recomputed every frame so the points follow the mesh if it moves or
            // scales.
            worldminValue = new Vector3(mainObject.TransformPoint(points[minx]).x, mainObject.position.y, mainObject.TransformPoint(points[minz]).z);
            worldmaxValue = new Vector3(mainObject.TransformPoint(points[maxx]).x, mainObject.position.y, mainObject.TransformPoint(points[maxz]).z);
            for (int i = 0; i < Count; i++)
            {
                Vector4 cValue = tarRotation[i] - tmpRotation[i];
                // Each frame closes 1% of the remaining gap. Going from 0 toward 1, the value
                // becomes 0.01, then 0.0199, and so on, approaching the target geometrically.
                tmpRotation[i] = tmpRotation[i] + cValue * 0.01f;

                tmpv3Position[i] = new Vector3(worldminValue.x + Mathf.Abs(worldmaxValue.x - worldminValue.x) * tmpUVPosition[i].x, worldminValue.y, worldminValue.z + Mathf.Abs(worldmaxValue.z - worldminValue.z) * tmpUVPosition[i].z);

                // Same mapping as in CoInit. indexTmp is the slot within the 1000-entry list; for
                // example, i = 3500 gives slot 500.
                int indexTmp = i % 1000;
                int index = Mathf.FloorToInt(i / 2000);
                int changeIndexPos = Mathf.FloorToInt((i - 2000 * index) / 1000);
                int changeIndexRot = 2 + Mathf.FloorToInt((i - 2000 * index) / 1000);
                List<List<Vector4>> tmpList = data[index];
                tmpList[changeIndexPos][indexTmp] = tmpUVPosition[i];
                tmpList[changeIndexRot][indexTmp] = tmpRotation[i];

            }
            foreach (var item in data)
            {
                Material mat = matList[item.Key];
                mat.SetVectorArray("_Points", item.Value[0]);
                mat.SetVectorArray("_Points02", item.Value[1]);
                mat.SetVectorArray("_PointsRota", item.Value[2]);
                mat.SetVectorArray("_PointsRota02", item.Value[3]);
            }
        }

        IEnumerator GetTargertRotation()
        {
            while (true)
            {
                for (int i = 0; i < Count; i++)
                {
                    Vector3 signalPssetPoint = ElectricfieldEngine.Instance.GetElectricField(tmpv3Position[i]);

                    // A new target is set only when the field's x component and the sum of its
                    // components are both non-zero; otherwise the previous target stays. Example:
                    // field (2, 1, 4) gives (4 + 1·0.2) / 2 = 2.1.
                    if (signalPssetPoint.z + signalPssetPoint.x + signalPssetPoint.y != 0 && signalPssetPoint.x != 0)
                        tarRotation[i] = new Vector4((signalPssetPoint.z + signalPssetPoint.y * 0.2f) / signalPssetPoint.x, 0, 0, 0);

                    // This also yields at i = 0, so with 4000 points and DelayValue 200 one sweep
                    // takes 20 frames plus the one below.
                    if (i % DelayValue == 0)
                        yield return null;
                }
                yield return null;

            }
        }

        private void GetMeshInfo(MeshFilter mf)
        {
            points = mf.mesh.vertices;
            // Integer extremes serve as starting sentinels, so the first vertex sets all four
            // values.
            float minX = System.Int32.MaxValue;
            float maxX = System.Int32.MinValue;
            float minZ = System.Int32.MaxValue;
            float maxZ = System.Int32.MinValue;
            for (int i = 0; i < points.Length; i++)
            {
                Vector3 p = mainObject.TransformPoint(points[i]);
                if (p.x > maxX)
                {
                    maxX = p.x;
                    maxx = i;
                }
                if (p.x < minX)
                {
                    minX = p.x;
                    minx = i;
                }
                if (p.z > maxZ)
                {
                    maxZ = p.z;
                    maxz = i;
                }
                if (p.z < minZ)
                {
                    minZ = p.z;
                    minz = i;
                }
            }
        }

        private void OnApplicationFocus(bool focus)
        {
            // Sends the count and all four arrays again on every focus change, whether focus is
            // gained or lost. Before CoInit has run, data is empty and nothing is sent.
            foreach (var item in data)
            {
                Material mat = matList[item.Key];
                mat.SetInt("_Points_Num", 1000);
                mat.SetVectorArray("_Points", item.Value[0]);
                mat.SetVectorArray("_Points02", item.Value[1]);
                mat.SetVectorArray("_PointsRota", item.Value[2]);
                mat.SetVectorArray("_PointsRota02", item.Value[3]);
            }
        }
    }
}

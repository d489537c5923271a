/*
 * Deforms a line-shaped mesh each physics step by adding wave displacements to its vertices. Init
 * groups the vertices into slices along the spread axis (x, y or z), measures the line's length
 * and slice spacing, and registers the GameObject with MechanicEngine; it must run first, because
 * the waves are attached to the object it registers. SetHandOfLineShock adds a ChangShengBoXing
 * wave at the head (0) or tail (1) end. After StartZhenDong, FixedUpdate steps the engine, sums
 * the head wave with the reversed tail wave per slice, offsets each slice along the LineShock
 * axis, and records hand and arbitrary-point values for the getters. StopZhenDong restores the
 * original vertices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VlabMechanicEngine;
using UnityEngine;

namespace VLabGeneralAbility
{
    public class LongLineAbility : MonoBehaviour
    {
        /// <summary>
        /// Untouched vertex positions taken in Init; each frame offsets are applied to these, and
        /// StopZhenDong writes a copy of them back.
        /// </summary>
        private Vector3[] oldlist;
        /// <summary>
        /// Working vertex buffer that FixedUpdate fills and assigns to the mesh.
        /// </summary>
        private Vector3[] newlist;
        public MeshFilter filer;
        /// <summary>
        /// Object returned by MechanicEngine in Init; the wave components are added to it.
        /// </summary>
        private MechanicObject ballForceObject;
        // 0 头手方向，1 尾手方向
        private ChangShengBoXing HeadChangShengBoXing;

        private ChangShengBoXing TrailChangShengBoXing;

        private float HeadHandofDirection; // 头手的方向 
        private float HeadHandofPosition; // 头手的位置 
        private float TrailHandofDirection; // 尾手的方向 
        private float TrailHandofPosition; // 尾手的位置 
        private float AnyPosition; // 任意处位置

        /// <summary>
        /// Slice index chosen by SetAnyPosition; FixedUpdate samples the wave arrays at it.
        /// </summary>
        private int anyIndex;

        /// <summary>
        /// Fraction of the line length, clamped to 0..1, at which the arbitrary point sits.
        /// </summary>
        private float anyRatio;

        private float VertexDictance; // 顶点不同素线之间距离

        private string LineDict = ""; // 弦线展开方向 x,y,z
        private int LineShock; // 弦线震动方向
        private bool isStart;
        /// <summary>
        /// Distinct spread-axis coordinates kept in ascending order by Calculate; entry i pairs
        /// with points[i], which lists the vertex indices of that slice.
        /// </summary>
        private List<float> dict = new List<float>();
        private List<List<int>> points = new List<List<int>>();
        private List<string> LineDictType = new List<string>(new string[] {"x", "y", "z"});
        /// <summary>
        /// Span from the first to the last slice; it stays 0 when there are fewer than two slices.
        /// </summary>
        private float distance = 0;
        public void Init(string lineDict, int lineShock)
        {
            filer = gameObject.GetComponent<MeshFilter>();
            // When the MeshFilter or mesh is missing, or lineDict is not x, y or z in any case,
            // Init logs and returns before anything else is set up.
            if (filer == null || !LineDictType.Contains(lineDict.ToLower()) || filer.mesh == null)
            {
                Debug.LogError("LongLineAbility error : MeshFilter Component is no or lineDict is not x ,y, z");
                return;
            }

            LineShock = lineShock;
            LineDict = lineDict.ToLower();

            oldlist = filer.mesh.vertices.ToArray();
            newlist = filer.mesh.vertices.ToArray();

            Calculate(oldlist, lineDict);
            if (dict.Count >= 2)
                distance = Mathf.Abs(dict[0] - dict[dict.Count - 1]);
            // Spacing is measured from the middle slice to the next one. With 10 slices tempIndex
            // is 5, so VertexDictance = |dict[5] - dict[6]|; with 2 slices slices 0 and 1 are
            // used, and with one slice it is 0.
            var tempIndex  = dict.Count <= 2 ? 0 : Mathf.FloorToInt(dict.Count * 0.5f);
            VertexDictance = dict.Count <= 1 ? 0 : Mathf.Abs(dict[tempIndex] - dict[tempIndex + 1]);
            ballForceObject = MechanicEngine.GetInstance().AddObject(-1, gameObject, true);
        }

        // 设置手方向的弦线震动
        public void SetHandOfLineShock(int position, float zhenFu, int handDict, bool moveMode = false,
            float speed = 0.12f, bool isReduct = false)
        {
            // The request is rejected while the line is moving, and for a non-positive speed, a
            // negative amplitude or a handDict other than 0 or 1.
            if (speed <= 0f)
            {
                Debug.LogError("绳子的速度要大于0");
                return;
            }

            if (isStart)
            {
                Debug.LogError("绳子在运动不能切换");
                return;
            }

            if (zhenFu < 0 || (handDict != 0 && handDict != 1))
            {
                Debug.LogError("振幅要大于等于0或者手的方向不是0或者1");
                return;
            }


            switch (position)
            {
                case 0:
                    // The amplitude is divided by 100. The wave is told the slice count and
                    // spacing because FixedUpdate reads one value per slice from its array.
                    HeadChangShengBoXing = ballForceObject.AddComponent<ChangShengBoXing>();
                    HeadChangShengBoXing.Init(speed, zhenFu / 100, dict.Count, VertexDictance, handDict, moveMode,
                        isReduct);
                    break;
                case 1:
                    // The tail wave is set up the same way; FixedUpdate reads its array back to
                    // front, so its index 0 falls on the far end of the line.
                    TrailChangShengBoXing = ballForceObject.AddComponent<ChangShengBoXing>();
                    TrailChangShengBoXing.Init(speed, zhenFu / 100, dict.Count, VertexDictance, handDict, moveMode,
                        isReduct);

                    break;
                default:
                    Debug.LogError("传入正确的位置");
                    break;
            }
        }

        /// <summary>
        /// 移除手/颈之间的震动
        /// </summary>
        /// <param name="position"></param>
        public void RemoveHandOfLineShock(int position)
        {
            switch (position)
            {
                case 0:
                    // Only the reference is cleared; FixedUpdate and the getters then treat this
                    // end as having no wave.
                    HeadChangShengBoXing = null;
                    break;
                case 1:
                    TrailChangShengBoXing = null;
                    break;
                default:
                    Debug.LogError("传入正确的位置");
                    break;
            }
        }

        public void SetLineZhenFu(int position, float zhenFu)
        {
            // Negative amplitudes are ignored silently. Like SetHandOfLineShock, the value is
            // divided by 100, and the wave for that position must already exist.
            if (zhenFu < 0) return;
            switch (position)
            {
                case 0:
                    HeadChangShengBoXing.ZhenFu = zhenFu / 100;
                    break;
                case 1:
                    TrailChangShengBoXing.ZhenFu = zhenFu / 100;
                    break;
                default:
                    Debug.LogError("传入正确的位置");
                    break;
            }
        }

       

        public void StartZhenDong()
        {
            if (filer == null) return;

            // The engine is started even when no wave is attached. Setting isStart lets
            // FixedUpdate run and blocks further SetHandOfLineShock calls until StopZhenDong.
            MechanicEngine.GetInstance().StartSimulation();
            if (HeadChangShengBoXing != null) HeadChangShengBoXing.StartZhenDong();
            if (TrailChangShengBoXing != null) TrailChangShengBoXing.StartZhenDong();
            isStart = true;
        }

        public void StopZhenDong()
        {
            if (filer == null) return;
            if (HeadChangShengBoXing != null) HeadChangShengBoXing.StopZhenDong();
            if (TrailChangShengBoXing != null) TrailChangShengBoXing.StopZhenDong();
            isStart = false;
            // A copy of oldlist is assigned, so oldlist itself is never handed to the mesh and
            // stays the rest shape.
            filer.mesh.vertices = oldlist.ToArray();
            filer.mesh.RecalculateNormals();
            filer.mesh.RecalculateBounds();
            // Hand values are zeroed so that the getters report the rest pose.
            HeadHandofDirection = 0f;
            HeadHandofPosition = 0f;
            TrailHandofDirection = 0f;
            TrailHandofPosition = 0f;
        }

        // 获取方向
        public Vector3 GetHandofDiection(int position)
        {
            // The tail value is negated because TrailHandofDirection is taken from the tail slice
            // toward its inner neighbour. Positions other than 0 and 1 give Vector3.zero.
            switch (position)
            {
                case 0:
                    return GetDiection(HeadHandofDirection);
                case 1:
                    return GetDiection(-TrailHandofDirection);
         
            }

            return Vector3.zero;
        }

        // 获取位置
        public Vector3 GetHandofPosition(int position)
        {
            // The head is placed at 0 and the tail at distance along the spread axis, with the
            // wave offset on the shake axis. Other positions give Vector3.zero.
            switch (position)
            {
                case 0:
                    return GetPosition(HeadHandofPosition, 0);
                case 1:
                    return GetPosition(TrailHandofPosition, distance);
          
            }

            return Vector3.zero;
        }

        public Vector3 GetAnyPosition()
        {
            // The spread-axis offset is the ratio times the length, not the exact coordinate of
            // slice anyIndex.
            return GetPosition(AnyPosition, distance * anyRatio);
        }

        public void SetAnyPosition(float value)
        {
            // Picks the first slice past the given fraction of the length; with 10 slices spanning
            // 0.9 and a value of 0.5, that is the first slice beyond 0.45 from the head slice.
            anyRatio = Mathf.Clamp(value, 0, 1);
            var v = distance * anyRatio;
            for (int i = 0; i < dict.Count; i++)
            {
                if (dict[i] - dict[0] > v)
                {
                    anyIndex = i;
                    return;
                }
            }

            // No slice lies past v when value is 1 (or the slices are too coarse), so the last
            // slice is used.
            anyIndex = dict.Count - 1;
        }

        void FixedUpdate()
        {
            // Nothing happens until StartZhenDong. The engine is stepped with the fixed timestep
            // before the wave arrays are read.
            if (!isStart) return;
            MechanicEngine.GetInstance().Update(Time.fixedDeltaTime);
            float[] HeadPos = null;
            if (HeadChangShengBoXing != null)
            {
                HeadPos = HeadChangShengBoXing.GetAllPosition();
            }

            float[] TrailPos = null;
            if (TrailChangShengBoXing != null)
            {
                TrailPos = TrailChangShengBoXing.GetAllPosition();
            }

            for (int i = 0; i < dict.Count; i++)
            {
                var temp = points[i];
                for (int j = 0; j < temp.Count; j++)
                {
                    var tem = oldlist[temp[j]];
                    // The head wave contributes index i and the tail wave the mirrored index. For
                    // example, with 10 slices and a 10-long tail array, slice 9 reads TrailPos[0].
                    var curPostion = (HeadChangShengBoXing != null ? HeadPos[i] : 0) +
                                     (TrailChangShengBoXing != null ? TrailPos[TrailPos.Length - 1 - i] : 0);
                    // LineShock 1, 2 or 3 moves the slice along x, y or z; any other value leaves
                    // that newlist entry as it was.
                    switch (LineShock)
                    {
                        case 1:
                            newlist[temp[j]] = new Vector3(tem.x + curPostion
                                , tem.y, tem.z);
                            break;
                        case 2:
                            newlist[temp[j]] = new Vector3(tem.x, tem.y + curPostion
                                , tem.z);

                            break;
                        case 3:
                            newlist[temp[j]] = new Vector3(tem.x, tem.y
                                , tem.z + curPostion);
                            break;
                    }
                }
            }

            // Hand and arbitrary-point values come from the same arrays as the vertex offsets, so
            // they match the shape shown this step.
            SetPositionAndDirection(HeadPos, TrailPos);
            SetAnyPosition(HeadPos, TrailPos);

            filer.mesh.vertices = newlist;
            // Normals and bounds are recomputed after every vertex update so that lighting and
            // culling follow the moved shape.
            filer.mesh.RecalculateNormals();
            filer.mesh.RecalculateBounds();
        }

        /// <summary>
        /// Reads the axis component of each vertex through Vector3's x/y/z field and puts vertices
        /// within 0.001 of an existing slice into that slice; new values are inserted so that dict
        /// stays ascending. For example, values 0, 0.5, 0.0004, 0.2 give slices 0 (vertices 0 and
        /// 2), 0.2 (vertex 3) and 0.5 (vertex 1).
        /// </summary>
        private void Calculate(Vector3[] pos, string axis)
        {
            Type type = typeof(Vector3);
            for (int i = 0; i < pos.Length; i++)
            {
                float value = (float) type.GetField(axis.ToLower()).GetValue(pos[i]);
                if (dict.Count == 0)
                {
                    dict.Add(value);
                    points.Add(new List<int>() {i});
                }
                else
                {
                    var key = float.MinValue;
                    foreach (var temp in dict)
                    {
                        // The first slice within 0.001 wins, so matching is against that slice's
                        // first stored value.
                        if (Mathf.Abs(temp - value) < 0.001f)
                        {
                            key = temp;
                            break;
                        }
                    }

                    if (key != float.MinValue)
                    {
                        if (dict.Contains(key))
                        {
                            var idx = dict.IndexOf(key);
                            points[idx].Add(i);
                        }
                    }
                    else
                    {
                        for (int j = 0; j < dict.Count; j++)
                        {
                            if (value < dict[j])
                            {
                                dict.Insert(j, value);
                                points.Insert(j, new List<int>() {i});
                                break;
                            }

                            if (j == dict.Count - 1)
                            {
                                dict.Add(value);
                                points.Add(new List<int>() {i});
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a vector whose spread-axis component is the slice spacing and whose shake-axis
        /// component is the given slope; when the two axes coincide only the spacing is set. An
        /// unknown axis or mode gives Vector3.zero.
        /// </summary>
        private Vector3 GetDiection(float value)
        {
            if (LineDict == "y")
            {
                switch (LineShock)
                {
                    case 1:
                        return new Vector3(value, VertexDictance, 0);

                    case 3:
                        return new Vector3(0, VertexDictance, value);

                    case 2:
                        return new Vector3(0, VertexDictance, 0);
                }
            }
            else if (LineDict == "x")
            {
                switch (LineShock)
                {
                    case 1:
                        return new Vector3(VertexDictance, 0, 0);

                    case 2:
                        return new Vector3(VertexDictance, value, 0);

                    case 3:
                        return new Vector3(VertexDictance, 0, value);
                }
            }else if (LineDict == "z")
            {
                switch (LineShock)
                {
                    case 3:
                        return new Vector3(0, 0, VertexDictance);

                    case 2:
                        return new Vector3(0, value, VertexDictance);

                    case 1:
                        return new Vector3(value, 0, VertexDictance);
                }
            }

            return Vector3.zero;
        }

        /// <summary>
        /// Puts distance on the spread axis and value on the shake axis, and sums them when the
        /// axes coincide. For example, spread x, mode 2, value 0.1 and distance 0.9 give (0.9, 0.1,
        /// 0).
        /// </summary>
        private Vector3 GetPosition(float value, float distance)
        {
            if (LineDict == "y")
            {
                switch (LineShock)
                {
                    case 1:
                        return new Vector3(value, distance, 0);

                    case 3:
                        return new Vector3(0, distance, value);

                    case 2:
                        return new Vector3(0, value + distance, 0);
                }
            }
            else if (LineDict == "x")
            {
                switch (LineShock)
                {
                    case 1:
                        return new Vector3(value + distance, 0, 0);

                    case 3:
                        return new Vector3(distance, 0, value);

                    case 2:
                        return new Vector3(distance, value, 0);
                }
            } else if (LineDict == "z")
            {
                switch (LineShock)
                {
                    case 1:
                        return new Vector3(value, 0, distance);

                    case 3:
                        return new Vector3(0, 0, value + distance);

                    case 2:
                        return new Vector3(0, value, distance);
                }
            }

            return Vector3.zero;
        }

        /// <summary>
        /// Sums the head wave with the mirrored tail wave at anyIndex. If both waves exist but
        /// their arrays differ in length, AnyPosition keeps its previous value.
        /// </summary>
        private void SetAnyPosition(float[] HeadPos, float[] TrailPos)
        {
            if (HeadPos != null && TrailPos != null &&  HeadPos.Length == TrailPos.Length)
            {
                AnyPosition = HeadPos[anyIndex] +
                              TrailPos[TrailPos.Length - 1 - anyIndex];
            }

            if (HeadPos != null && TrailPos == null)
            {
                AnyPosition = HeadPos[anyIndex];
            }

            if (HeadPos == null && TrailPos != null)
            {
                AnyPosition = TrailPos[TrailPos.Length - 1 - anyIndex];
            }
        }

        /// <summary>
        /// With both waves present, each end adds the other wave's value at that same end (head
        /// index 0 pairs with the tail's last index). Direction is the end slice's neighbour minus
        /// the end slice. Arrays shorter than 2 leave the values unchanged.
        /// </summary>
        private void SetPositionAndDirection(float[] HeadPos, float[] TrailPos)
        {
            if (HeadPos != null && HeadPos.Length >= 2 && TrailPos != null && TrailPos.Length >= 2)
            {
                HeadHandofDirection = HeadPos[1] + TrailPos[TrailPos.Length - 2] -
                                      (HeadPos[0] + TrailPos[TrailPos.Length - 1]);
                HeadHandofPosition = HeadPos[0] + TrailPos[TrailPos.Length - 1];
                TrailHandofDirection = TrailPos[1] + HeadPos[HeadPos.Length - 2] - (TrailPos[0] + HeadPos[HeadPos.Length - 1]);
                TrailHandofPosition = TrailPos[0] + HeadPos[HeadPos.Length - 1];
            }

            if (HeadPos != null &&  TrailPos == null && HeadPos.Length >= 2)
            {
                HeadHandofDirection = HeadPos[1] - HeadPos[0];
                HeadHandofPosition = HeadPos[0];
            }

            if (HeadPos == null &&  TrailPos != null && TrailPos.Length >= 2)
            {
                TrailHandofDirection = TrailPos[1] - TrailPos[0];
                TrailHandofPosition = TrailPos[0];
            }
        }
    }
}

/*
 * Lays out pooled instances of the prefab at RES_PATH on a square grid under this transform. Only
 * grid points that fit within the outer radius are kept, and each instance's first blend shape is
 * set from how far its point lies beyond the inner radius. Init clamps the radii, and
 * UpdateLineLayout rebuilds the grid whenever the spacing changes. Instances are deactivated and
 * reused between rebuilds rather than destroyed. OnDrawGizmos outlines both radii as wire
 * cylinders.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VLabGeneralAbility
{
    public class LorentzForce : MonoBehaviour
    {
        /// <summary>
        /// 磁铁的半径
        /// </summary>
        public float innerCircleRadius; 
        
        /// <summary>
        /// 磁铁延长后形成的半径
        /// </summary>
        public float outsideCircleRadius;

        /// <summary>
        /// 弯曲倍率
        /// </summary>
        public float BendMultiple = 1;

        /// <summary>
        /// 记录当前渲染磁铁的礼帽的物体
        /// </summary>
        private List<GameObject> LineList = new List<GameObject>();

        /// <summary>
        /// 记录回收的磁铁
        /// </summary>
        private List<GameObject> RecycleList = new List<GameObject>();

        /// <summary>
        /// 上一次设置的帽子高度
        /// </summary>
        private float curInterval = 0f;

        /// <summary>
        /// 是否向外提
        /// </summary>
        private bool outward = true;

        /// <summary>
        /// 磁铁材质路径
        /// </summary>
        private const string RES_PATH = "CiGanXian";

        /// <summary>
        /// 显示的Gizmos的模型
        /// </summary>
        private Mesh gizmosMesh;

        /// <summary>
        /// 设置最大的帽子的宽度
        /// </summary>
        private const float MaxWidth = 0.05f;

        /// <summary>
        /// 设置最小的帽子的高度
        /// </summary>
        private const float MinWidth = 0f;

        public void Init(float innerCircleRadius, float outsideCircleRadius)
        {
            // The inner radius is clamped into 0.00001..1. The outer radius is clamped to lie
            // above the innerCircleRadius argument and at most 1.
            this.innerCircleRadius = Mathf.Clamp(innerCircleRadius, 0.00001f, 1);
            this.outsideCircleRadius = Mathf.Clamp(outsideCircleRadius,innerCircleRadius + 0.000001f, 1);
        }

        /// <summary>
        /// 设置弯曲倍率
        /// </summary>
        /// <param name="value"></param>
        public void SetBendMultiple(float value)
        {
            BendMultiple = value;
        }

        /// <summary>
        /// 更新所有磁铁的布局
        /// </summary>
        public void UpdateLineLayout(float interval)
        {
            interval = Mathf.Max(interval, 0.01f); // 防止过小
            // The layout is rebuilt only when the spacing differs from the last one, so changing
            // BendMultiple or outward alone shows no change until a different interval arrives.
            if (interval != curInterval)
            {
                curInterval = interval;
                SetAllLinePoints(interval);
            }
        }

        /// <summary>
        /// 设置磁铁是向外还是向里面提
        /// </summary>
        /// <param name="outward"></param>
        public void SetLineOutWard(bool outward)
        {
            this.outward = outward;
        }
		/// <summary>
		/// 是否显示磁感线
		/// </summary>
		/// <param name="state"></param>
		public void SetAllLineEnable(bool state)
		{
			// Only instances in the current layout are switched; recycled ones stay inactive.
			for (int i = 0; i < LineList.Count; i++)
			{
				var line = LineList[i];
                line.SetActive(state);
			}
		}

        /// <summary>
        /// 设置所有磁铁的布局
        /// </summary>
        /// <param name="interval"></param>
        private void SetAllLinePoints(float interval)
        {
            if (interval == 0) return;
            float x = 0;
            float y = 0;
            // The sign flips the direction each instance's right axis points, outward or inward.
            var outWard = outward ? 1 : -1;
            RecycleAllLineObject();
            // Walks the quadrant x, y >= 0 in steps of interval and mirrors each point. For
            // example, with inner 0.1, outer 0.5 and BendMultiple 1, point (0.3, 0) has lineValue
            // 0.2/0.4 = 0.5; since 0.3 + 0.05*0.5 < 0.5, it is placed.
            while (x < outsideCircleRadius)
            {
                y = 0;
                while (y < outsideCircleRadius)
                {
                    var distance = CalculateCirclePoint( x, y);
                    // The value is 0 inside the inner radius and rises linearly to BendMultiple at
                    // the outer radius.
                    var lineValue = Mathf.Max(distance - innerCircleRadius, 0) / (outsideCircleRadius - innerCircleRadius) * BendMultiple;
                    // The first point along y that would reach past the outer radius ends that
                    // column.
                    if (distance + MaxWidth * lineValue > outsideCircleRadius)
                    {
                        break;
                    }

                    SetPoint(x, y, lineValue, outWard);
                    // Mirroring avoids duplicates: the origin is placed once, and points on an
                    // axis get only their opposite point, not four copies.
                    if (x != 0 || y != 0) SetPoint(-x, -y, lineValue, outWard);
                    if (x != 0 && y != 0) SetPoint(x, -y, lineValue, outWard);
                    if (x != 0 && y != 0) SetPoint(-x, y, lineValue, outWard);
                    y += interval;
                }

                x += interval;
            }
        }

        /// <summary>
        /// 对某一点设置磁引线
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="value"></param>
        /// <param name="outWard"></param>
        private void SetPoint(float y, float x, float value, int outWard)
        {
            // The parameters are declared as (y, x), so a call SetPoint(x, y) places the instance
            // at local (y, x).
            var light = NewLineObject();
            light.transform.localPosition = new Vector3(x, y, 0);
            // The right axis points radially away from the centre, or toward it when outWard is
            // -1.
            light.transform.right = new Vector3(x, y, 0) * outWard;
            var curSkin = light.GetComponent<SkinnedMeshRenderer>();
            // The blend shape weight is 100 times the value, so with BendMultiple 1 it runs from 0
            // at the inner radius toward 100 at the outer.
            curSkin.SetBlendShapeWeight(0, 100 * value);
        }

        /// <summary>
        /// 创建一份磁引线
        /// </summary>
        /// <returns></returns>
        private GameObject NewLineObject()
        {
            // The oldest recycled instance is reused first; new instances are parented under this
            // transform.
            if (RecycleList.Count > 0)
            {
                var curLine = RecycleList[0];
                curLine.SetActive(true);
                RecycleList.RemoveAt(0);
                LineList.Add(curLine);
                return curLine;
            }
            else
            {
                var curLine = GameObject.Instantiate(ResourceHelper.Load<GameObject>(RES_PATH), transform);
                LineList.Add(curLine);
                return curLine;
            }
        }

        /// <summary>
        /// 回收所有的磁引线
        /// </summary>
        private void RecycleAllLineObject()
        {
            // Walking backwards keeps RemoveAt from shifting entries that have not yet been
            // visited.
            for (int i = LineList.Count - 1; i >= 0; i--)
            {
                var curLine = LineList[i];
                curLine.SetActive(false);
                LineList.RemoveAt(i);
                RecycleList.Add(curLine);
            }
        }

        /// <summary>
        /// 用勾股定理计算像素点的距离
        /// </summary>
        /// <param name="y"></param>
        /// <param name="x"></param>
        /// <returns></returns>
        private float CalculateCirclePoint( float y ,float x)
        {
            return Mathf.Sqrt( x * x   + y * y );
        }
        private void OnDrawGizmos()
        {
            if (gizmosMesh == null)
            {
                // A cylinder primitive is created once to borrow its shared mesh, then destroyed
                // straight away.
                MeshFilter sphere = GameObject.CreatePrimitive(PrimitiveType.Cylinder).GetComponent<MeshFilter>();
                if (sphere != null)
                {
                    gizmosMesh = sphere.sharedMesh;
                }
                DestroyImmediate(sphere.gameObject);
            }

            Gizmos.color = Color.yellow;
            // The 90-degree turn about x aligns the cylinder's axis with local z, normal to the
            // grid plane. The scale is twice the radius because the primitive is one unit across.
            Gizmos.DrawWireMesh(gizmosMesh, this.transform.position, this.transform.rotation * Quaternion.Euler(90f, 0f, 0f),
                  Vector3.one * innerCircleRadius * 2);
            Gizmos.color = Color.red;
            Gizmos.DrawWireMesh(gizmosMesh, this.transform.position, this.transform.rotation * Quaternion.Euler(90f, 0f, 0f),
                Vector3.one * outsideCircleRadius * 2);
        }
    }
}

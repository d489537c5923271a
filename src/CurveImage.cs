using UnityEngine;
using UnityEngine.UI;

namespace VLabGeneralAbility
{
    /// <summary>
    /// 弧形图片: bends an Image around the cylinder whose axis is the canvas's grandparent, as CurveText
    /// bends a text.
    /// </summary>
    [RequireComponent(typeof(Image))]
    public class CurveImage : BaseCurve
    {
        private Transform canvasParent;
        private Image image;

        protected override void Awake()
        {
            base.Awake();
            image = GetComponent<Image>();
            canvasParent = canvasRectTransform.parent.parent;
        }

        /// <summary>Each vertex keeps its height and is put on the circle at the angle it makes with the axis.</summary>
        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsBend || !canvasParent)
            {
                return;
            }
            myWorldToLocal = rectTransform.worldToLocalMatrix;
            Vector3 axis = myWorldToLocal.MultiplyPoint3x4(canvasParent.position);
            float radius = Mathf.Abs(myWorldToLocal.MultiplyPoint3x4(canvasRectTransform.position).z - axis.z);
            Vector3 reference = Vector3.back * radius;
            vh.GetUIVertexStream(TempUIVertices);
            vh.Clear();
            for (int i = 0; i < TempUIVertices.Count; i++)
            {
                UIVertex vertex = TempUIVertices[i];
                Vector3 offset = vertex.position - axis;
                float angle = Vector3.Angle(new Vector3(offset.x, 0, offset.z), reference) * Mathf.Deg2Rad;
                vertex.position = axis + new Vector3(Mathf.Sin(angle) * radius * Mathf.Sign(offset.x), offset.y, Mathf.Cos(angle) * radius * Mathf.Sign(offset.z));
                TempUIVertices[i] = vertex;
            }
            vh.AddUIVertexTriangleStream(TempUIVertices);
            TempUIVertices.Clear();
        }

        public override void ForceRefresh()
        {
            image?.SetAllDirty();
        }
    }
}

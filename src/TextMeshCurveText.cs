/*
 * TextMeshPro UGUI text that, when IsBend is set, bends its generated vertices around a vertical
 * axis after the base class has built the mesh. Awake caches the RectTransform, the parent Canvas,
 * and the canvas's grandparent transform, which serves as the bend center. Each GenerateTextMesh
 * call builds the mesh, rewrites its vertices, recomputes bounds, pushes the mesh to the
 * CanvasRenderer and raises the text-changed event.
 */
using UnityEngine;
using TMPro;
using System.Linq;

namespace VLabGeneralAbility
{
/// <summary>
/// 弧形文本
/// Text为弧形类型，下面这些参数在编辑器中需要和Text组件同步
/// 水平对齐：居中
/// 垂直对齐：居中
/// 水平、垂直一定符合内容尺寸适配
/// 富文本支持
/// RectTransform Pivot (0.5,0.5) 也需要一致
/// RectTransform Position (0,0) 也需要一致
/// 注：用在3D场景下
/// </summary>
class TextMeshCurveText : TextMeshProUGUI
{
    protected RectTransform rectTransform;    //用于RectTransformPoint的自定坐标转换
    private Transform canvasParent;			 //用于测量父容器的距离（主要用于测量图片和不受弧形距离影响）
    protected Matrix4x4 myWorldToLocal;          //世界到Rect坐标转换
    protected Canvas canvas;               //文本Canvas组件
    protected RectTransform canvasRectTransform;  //canvas坐标
    public bool IsBend = false;            //是否启用
    private CanvasRenderer _canvasRenderer;

    private Vector3 _center;
    private float _radius;

    /// <summary>
    /// 设置变形
    /// </summary>
    /// <param name="Vertices"></param>
    private void SetVerticesBlend(ref Vector3[] Vertices)
    {
        if (IsBend)
        {
            //变换坐标
            myWorldToLocal = rectTransform.worldToLocalMatrix;

            //设置Radius  结点在本地坐标中的坐标值
            Vector3 centerLocalPostion = myWorldToLocal.MultiplyPoint3x4(canvasParent.position);
            // The radius is the z-distance, in the text's local space, between the canvas and the
            // bend center.
            Vector3 leftPostion = myWorldToLocal.MultiplyPoint3x4(canvasRectTransform.position);
            //本地坐标系中的半径
            float radius1 = Mathf.Abs(leftPostion.z - centerLocalPostion.z);
            //方向向量
            Vector3 dir0 = -Vector3.forward * radius1;//-Vector3.forward,世界原点方向向量
            Vector3 tempDir = Vector3.zero;


            for (int i = 0; i < Vertices.Count(); i++)
            {
                Vector3 vert = Vertices[i];
                Vector3 dir = vert - centerLocalPostion;
                tempDir.Set(dir.x, 0, dir.z);
                // Each vertex keeps its height, and its horizontal offset from the center is moved
                // onto a circle of radius radius1. For a vertex with dir = (r, y, -r), the angle
                // to -forward is 45°, giving x ≈ 0.707r and z ≈ -0.707r. A vertex at (0, y, -r)
                // stays where it is.
                float angle = Vector3.Angle(tempDir, dir0) * Mathf.Deg2Rad;
                //弧长x轴坐标
                float x = Mathf.Sin(angle) * radius1 * Mathf.Sign(dir.x);
                //弧长z轴坐标
                float z = Mathf.Cos(angle) * radius1 * Mathf.Sign(dir.z);

                tempDir.Set(x, dir.y, z);
                vert = tempDir + centerLocalPostion;
                Vertices[i] = vert;
            }
        }
    }

    protected override void GenerateTextMesh()
    {
        base.GenerateTextMesh();
        var verts = m_mesh.vertices;
        if (verts != null)
        {
            SetVerticesBlend(ref verts);
        }
        // Vertices are written back whether or not bending ran; RecalculateBounds keeps culling in
        // step with the bent shape.
        m_mesh.vertices = verts;


        m_mesh.RecalculateBounds();

        _canvasRenderer.SetMesh(m_mesh);


        TMPro_EventManager.ON_TEXT_CHANGED(this);
    }

    /// <summary>
    /// Marks everything dirty so the mesh is regenerated, for example after IsBend changes.
    /// </summary>
    public void ForceRefresh()
    {
        SetAllDirty();
    }

    protected override void Awake()
    {
        base.Awake();
        rectTransform = GetComponent<RectTransform>();
        canvas = GetComponentInParent<Canvas>();
        canvasRectTransform = canvas.GetComponent<RectTransform>();
        _canvasRenderer = GetComponent<CanvasRenderer>();
        // Requires the canvas RectTransform to have a parent and a grandparent; otherwise Awake
        // throws.
        canvasParent = canvasRectTransform.parent.parent;
    }
}
}

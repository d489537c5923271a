/*
 * Bends a UI element's mesh around a vertical axis. Awake caches the element's RectTransform, its
 * parent Canvas and the canvas's grandparent transform. When IsBend is set, ModifyMesh moves each
 * vertex onto a circle around that grandparent, keeping each vertex's height. Subclasses supply
 * ForceRefresh.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace VLabGeneralAbility
{
/// <summary>
/// 曲线抽象类
/// </summary>
public abstract class BaseCurve : BaseMeshEffect
{
    protected RectTransform rectTransform;
    protected Canvas canvas;
    protected RectTransform canvasRectTransform;
    /// <summary>
    /// Grandparent of the canvas transform and the centre of the bend; while it is null, ModifyMesh
    /// leaves the mesh untouched.
    /// </summary>
    protected Transform canvasParent;

    public bool IsBend = false;

    private List<UIVertex> tempUIVertices;
    /// <summary>
    /// Created on first use and reused by every ModifyMesh call; it is emptied after each bend.
    /// </summary>
    protected List<UIVertex> TempUIVertices
    {
        get
        {
            if (null == tempUIVertices)
            {
                tempUIVertices = new List<UIVertex>();
            }
            return tempUIVertices;
        }
    }

    protected Matrix4x4 myWorldToLocal;

    protected override void Awake()
    {
        base.Awake();

        rectTransform = GetComponent<RectTransform>();
        canvas = GetComponentInParent<Canvas>();
        canvasRectTransform = canvas.GetComponent<RectTransform>();
        // Awake expects a Canvas above this object whose transform has both a parent and a
        // grandparent.
        canvasParent = canvasRectTransform.parent.parent;
    }

    public override void ModifyMesh(VertexHelper vh)
    {
        if (IsBend && canvasParent)//将UI的几何顶点转换到以原点为中心的坐标系然后再拉伸变换
        {
            myWorldToLocal=rectTransform.worldToLocalMatrix;
            Vector3 localCanvasParentPosition = myWorldToLocal.MultiplyPoint3x4(canvasParent.position);
            Vector3 canvasPosition = myWorldToLocal.MultiplyPoint3x4(canvasRectTransform.position);

            // The radius is the z gap, in this element's local space, between the canvas and its
            // grandparent.
            var radius = Mathf.Abs(canvasPosition.z - localCanvasParentPosition.z);//半径

            vh.GetUIVertexStream(TempUIVertices);
            var theCount = TempUIVertices.Count;
            Vector3 menberVecs = Vector3.back * radius;
            Vector3 temp = new Vector3();
            // The builder is emptied before the rebuild, so an empty vertex stream leaves an empty
            // mesh.
            vh.Clear();
            if (theCount > 0)
            {
                for (var i = 0; i < theCount; i++)
                {
                    var position = TempUIVertices[i];
                    var worldSpace = position.position - localCanvasParentPosition;
                    temp.Set(worldSpace.x, 0, worldSpace.z);//将x和z方向的值赋值给虚数temp,temp用作坐标系转换的临时变量
                    // For a radius of 10 and an offset of (5, y, -10), the angle to (0, 0, -10) is
                    // about 26.6 degrees. That gives a length of 4.47 and a height of -8.94, so
                    // the point keeps its direction and lands on the circle.
                    float tmpRadius = Vector3.Angle(temp, menberVecs) * Mathf.Deg2Rad;//计算角度
                    float length = Mathf.Sin(tmpRadius) * radius * Mathf.Sign(worldSpace.x);
                    float height = Mathf.Cos(tmpRadius) * radius * Mathf.Sign(worldSpace.z);
                    temp.Set(length, worldSpace.y, height);
                    position.position = temp + localCanvasParentPosition;
                    TempUIVertices[i] = position;
                }

                vh.AddUIVertexTriangleStream(TempUIVertices);
            }

            TempUIVertices.Clear();
        }
    }

    public abstract void ForceRefresh();
}
}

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

    public bool IsBend = false;

    private List<UIVertex> tempUIVertices;
    /// <summary>
    /// Created on first use and then reused between mesh rebuilds.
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
        // Throws in Awake if no parent Canvas exists.
        canvas = GetComponentInParent<Canvas>();
        canvasRectTransform = canvas.GetComponent<RectTransform>();
    }

    public abstract void ForceRefresh();
}
}

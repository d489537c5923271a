// Stand-in for VRTK's outline highlighter, which outlines an object by drawing a copy of its mesh with a
// stencil-outline material. It draws nothing: Initialise makes the copy as a hidden child object, and
// Highlight and Unhighlight show and hide it and keep the outline colour. Global namespace, where the
// callers look for it.
using System.Collections.Generic;
using UnityEngine;

public class VRTK_OutlineObjectCopyHighlighter : MonoBehaviour
{
    /// <summary>The outline material the copies draw with; made by Initialise if not set before.</summary>
    public Material stencilOutline;
    /// <summary>The outline copies; Initialise makes one, [0].</summary>
    public GameObject[] highlightModels = new GameObject[0];

    bool m_Highlighted;
    Color m_Color;

    public bool IsHighlighted => m_Highlighted;
    /// <summary>The last colour given to Initialise or Highlight.</summary>
    public Color HighlightColor => m_Color;

    /// <summary>
    /// Makes highlightModels[0]: a hidden child of affectObject (this object if null) with a MeshFilter
    /// sharing that object's mesh and a MeshRenderer drawing stencilOutline. The options are not used.
    /// </summary>
    public void Initialise(Color? color = null, GameObject affectObject = null, Dictionary<string, object> options = null)
    {
        GameObject source = affectObject != null ? affectObject : gameObject;
        foreach (GameObject old in highlightModels)
        {
            if (old != null) Destroy(old);
        }

        if (stencilOutline == null) stencilOutline = new Material(Shader.Find("Outline/Stencil"));

        var model = new GameObject(source.name + "_HighlightModel", typeof(MeshFilter), typeof(MeshRenderer));
        model.transform.SetParent(source.transform, false);
        MeshFilter sourceFilter = source.GetComponent<MeshFilter>();
        model.GetComponent<MeshFilter>().sharedMesh = sourceFilter != null ? sourceFilter.sharedMesh : null;
        model.GetComponent<MeshRenderer>().sharedMaterial = stencilOutline;
        model.SetActive(false);
        highlightModels = new[] { model };

        m_Highlighted = false;
        if (color.HasValue) SetColor(color.Value);
    }

    /// <summary>Shows the outline copies, in the given colour if one is given. There is no fade, so duration is not used.</summary>
    public void Highlight(Color? color = null, float duration = 0f)
    {
        if (color.HasValue) SetColor(color.Value);
        SetModelsActive(true);
        m_Highlighted = true;
    }

    /// <summary>Hides the outline copies.</summary>
    public void Unhighlight(Color? color = null, float duration = 0f)
    {
        SetModelsActive(false);
        m_Highlighted = false;
    }

    void SetColor(Color color)
    {
        m_Color = color;
        if (stencilOutline != null) stencilOutline.SetColor("_OutlineColor", color);
    }

    void SetModelsActive(bool active)
    {
        foreach (GameObject model in highlightModels)
        {
            if (model != null) model.SetActive(active);
        }
    }
}

/*
 * Builds a translucent "ghost" copy of a model. Create merges every mesh under a source transform
 * into one mesh on a new GameObject, then adds a GhostComponent. The component's Awake gives that
 * object a shared X-ray material and excludes it from highlighting. Recycle destroys both the
 * ghost GameObject and the combined mesh it owns.
 */
using System;

using UnityEngine;
using UnityEngine.Rendering;
using HighlightingSystem;
using NDVLab.LabFramework;

namespace VLabGeneralAbility
{
public class GhostComponent : MonoBehaviour
{
    public const string GHOST_MATERIAL_PATH = "Material/GhostMaterial/GhostMaterial";

    /// <summary>
    /// Shared by all ghosts and created lazily on first use.
    /// </summary>
    private static Material ghostMaterial;

    public string GhostTag { get; private set; }

    public static Material GhostMaterial
    {
        get
        {
            // If shader loading throws, the error is logged and null is returned; the next access
            // tries again because the field stays null.
            if (ghostMaterial == null)
            {
                try
                {
                    // The rim color and _Intension values are written to the new material's shader
                    // properties.
                    ghostMaterial = new Material(ResourceHelper.LoadShader("Effect/Xray"));
                    Color mColor = new Color(0.0901f, 0.0862f, 0.0862f, 1);
                    ghostMaterial.SetColor("_RimColor", mColor);
                    ghostMaterial.SetFloat("_Intension", 1);
                    
                }
                catch (Exception ex)
                {
                    NDVLab.U3DUtil.LogAppError(string.Format("GhostComponent Load GhostMaterial is null. Error = {0}", ex.Message));
                }
            }
            return ghostMaterial;
        }


    }

    public Transform CachedTransform { get; private set; }

    /// <summary>
    /// Runs inside AddComponent in Create, after the MeshFilter and MeshRenderer were added, so
    /// GetComponent finds the renderer there.
    /// </summary>
    void Awake()
    {
        CachedTransform = transform;
        var renderer = GetComponent<MeshRenderer>();
        renderer.material = GhostMaterial;
        gameObject.AddComponent<NonHighlighter>();
    }

    /// <summary>
    /// 生成一个模型的虚化
    /// </summary>
    /// <param name="ghostRootTrans"></param>
    /// <param name="attachTrans"></param>
    /// <returns></returns>
    public static GhostComponent Create(Transform ghostRootTrans, Transform attachTrans)
    {
        // Collects every MeshFilter under the source, the root's own included, before the ghost
        // object exists, so the ghost's own filter is not picked up.
        var meshFilters = ghostRootTrans.gameObject.GetComponentsInChildren<MeshFilter>();
        var ghostRoot = new GameObject(string.Format("{0}-Ghost", ghostRootTrans.name));
        Transform ghostRootTrans_inst = ghostRoot.transform;
        // The ghost is placed under the source's parent with the source's local pose, so its
        // transform matches the source in world space. CombineMesh relies on this when it bakes
        // vertices into the ghost's local space.
        ghostRootTrans_inst.SetParent(ghostRootTrans.parent);
        ghostRootTrans_inst.localPosition = ghostRootTrans.localPosition;
        ghostRootTrans_inst.localRotation = ghostRootTrans.localRotation;
        ghostRootTrans_inst.localScale = ghostRootTrans.localScale;
        var child = ghostRootTrans_inst.gameObject.AddComponent<MeshFilter>();
        var childMr = ghostRootTrans_inst.gameObject.AddComponent<MeshRenderer>();
        childMr.reflectionProbeUsage = ReflectionProbeUsage.BlendProbes;
        childMr.lightProbeUsage = LightProbeUsage.BlendProbes;
        childMr.receiveShadows = false;
        childMr.shadowCastingMode = ShadowCastingMode.Off;
        // The combined mesh is expressed in the ghost root's local space.
        child.mesh = CombineMesh(ghostRootTrans_inst, meshFilters);
        ghostRoot.layer = LayerUtility.GetLayerMask("LabObject");
        var ghostComponent = ghostRoot.AddComponent<GhostComponent>();
        // SetParent keeps the world pose by default, so the ghost stays over the source after
        // moving under attachTrans.
        ghostRootTrans_inst.SetParent(attachTrans);

        return ghostComponent;
    }


    private static Mesh CombineMesh(Transform attachTrans, MeshFilter[] mfs)
    {
        CombineInstance[] combines = new CombineInstance[mfs.Length];
        // copy mesh data from ghost meshes
        for (int i = 0; i < mfs.Length; i++)
        {
            combines[i].mesh = mfs[i].sharedMesh;
            // Maps each mesh from its own local space to world space, then into the ghost root's
            // space. Drawing the merged mesh with the ghost's transform then reproduces each
            // part's world position.
            combines[i].transform = attachTrans.worldToLocalMatrix * mfs[i].transform.localToWorldMatrix;
        }

        var mesh = new Mesh();
        // With default arguments the submeshes are merged into one, so the single ghost material
        // covers all parts.
        mesh.CombineMeshes(combines);
        
        return mesh;
    }

    /// <summary>
    /// 销毁虚化对象
    /// </summary>
    public static void Recycle(GhostComponent ghostComponent)
    {

        // The mesh is read before the GameObject is destroyed. The mesh was created with new Mesh
        // and is not freed with its GameObject, so it is destroyed separately.
        var combinedMesh = ghostComponent.GetComponent<MeshFilter>().sharedMesh;
        DestroyImmediate(ghostComponent.gameObject);
        if (combinedMesh != null)
        {
            DestroyImmediate(combinedMesh);
        }
    }
}
}

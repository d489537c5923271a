/*
 * Holds the GameObject carrying the mesh renderer, a normal offset and a mesh shape type for a
 * MeshRenderer emission shape. Placement defaults to Vertex, and the MeshRenderer shape type and
 * random-direction flag go to BaseEffectShape.
 */
namespace VLabGeneralAbility
{
using UnityEngine;

/// <summary>
/// Effect Shape Mesh Renderer .
/// </summary>
public class MeshRendererEffectShape : BaseEffectShape {

    public GameObject meshRendererGo;
    public float normalOffset;
    public ParticleSystemMeshShapeType meshShapeType;

    public MeshRendererEffectShape(
        GameObject meshRendererGo,
        float normalOffset,
        ParticleSystemMeshShapeType meshShapeType = ParticleSystemMeshShapeType.Vertex,
        ParticleSystemShapeType shape = ParticleSystemShapeType.MeshRenderer,
        bool randomDirection = true
    ) : base(shape, randomDirection) {
        this.meshRendererGo = meshRendererGo;
        this.normalOffset = normalOffset;
        this.meshShapeType = meshShapeType;
    }

}
}

/*
 * Holds the mesh, normal offset, mesh shape type and vertex-colour flag for a mesh emission shape.
 * Defaults are Vertex placement, no mesh colours, the Mesh shape type and random direction, and
 * the last two are passed to BaseEffectShape.
 */
namespace VLabGeneralAbility
{
using UnityEngine;

/// <summary>
/// Effect Shape Mesh .
/// </summary>
public class MeshEffectShape : BaseEffectShape {

    public Mesh mesh;
    public float normalOffset;
    public ParticleSystemMeshShapeType meshShapeType;
    public bool useMeshColors;

    public MeshEffectShape(
        Mesh mesh,
        float normalOffset,
        ParticleSystemMeshShapeType meshShapeType = ParticleSystemMeshShapeType.Vertex,
        bool useMeshColors = false,
        ParticleSystemShapeType shape = ParticleSystemShapeType.Mesh,
        bool randomDirection = true
    ) : base(shape, randomDirection) {
        this.mesh = mesh;
        this.normalOffset = normalOffset;
        this.useMeshColors = useMeshColors;
        this.meshShapeType = meshShapeType;
    }

}
}

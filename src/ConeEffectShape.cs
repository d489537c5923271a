/*
 * Holds an angle, a radius and a length for a cone emission shape; the shape type defaults to
 * ConeVolume and random direction to true, and both are handed to BaseEffectShape.
 */
namespace VLabGeneralAbility
{
using UnityEngine;

/// <summary>
/// Effect Shape Cone .
/// </summary>
public class ConeEffectShape : BaseEffectShape {

    public float angle;
    public float radius;
    public float length;

    public ConeEffectShape(
        float angle,
        float radius,
        float length,
        ParticleSystemShapeType shape = ParticleSystemShapeType.ConeVolume,
        bool randomDirection = true
    ) : base(shape, randomDirection) {
        this.angle = angle;
        this.radius = radius;
        this.length = length;
    }
}

}

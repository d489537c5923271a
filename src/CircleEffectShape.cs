/*
 * Holds a radius and an arc for a circle emission shape, passing the shape type (Circle by
 * default) and the random-direction flag (true by default) to BaseEffectShape.
 */
namespace VLabGeneralAbility
{
using UnityEngine;

/// <summary>
/// Effect Shape Circle .
/// </summary>
public class CircleEffectShape : BaseEffectShape {

    public float radius;
    public float arc;

    public CircleEffectShape(float radius, float arc, 
        ParticleSystemShapeType shape = ParticleSystemShapeType.Circle, 
        bool randomDirection = true
    ) : base(shape, randomDirection) {
        this.radius = radius;
        this.arc = arc;
    }
}

}

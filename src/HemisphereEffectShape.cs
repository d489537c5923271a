using UnityEngine;

namespace VLabGeneralAbility
{
    /// <summary>
    /// Emits from a hemisphere of the given radius; by default particles use random directions.
    /// </summary>
    public class HemisphereEffectShape : BaseEffectShape
    {
        public float radius;

        public HemisphereEffectShape(float radius, ParticleSystemShapeType shape = ParticleSystemShapeType.Hemisphere, bool randomDirection = true) : base(shape, randomDirection)
        {
            this.radius = radius;
        }
    }
}

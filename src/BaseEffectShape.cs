/*
 * Holds the values a particle system's shape module is configured from: the Unity shape type,
 * whether emission directions are randomized, and the box size or sphere radius of a subclass,
 * which ChargeEffectController later multiplies by a scale ratio.
 */
using UnityEngine;

namespace VLabGeneralAbility
{
    public class BaseEffectShape
    {
        public ParticleSystemShapeType shape;
        public bool randomDirection;
        public BaseEffectShape(ParticleSystemShapeType shape, bool randomDirection)
        {
            this.shape = shape;
            this.randomDirection = randomDirection;
        }
    }
    public class BoxEffectShape:BaseEffectShape
    {
        public Vector3 boxSize;
        /// <summary>
        /// With the defaults a caller passes only the size; the shape type then matches the
        /// subclass and directions are fully randomized.
        /// </summary>
        public BoxEffectShape(Vector3 boxSize, ParticleSystemShapeType shape = ParticleSystemShapeType.Box, bool randomDirection = true) : base(shape, randomDirection)
        {
            this.boxSize = boxSize;
        }
    }
    public class SphereEffectShape : BaseEffectShape
    {
        public float radius;
        /// <summary>
        /// Same defaults as the box: only the radius is needed, and ResetScale scales it by the
        /// ratio it is given.
        /// </summary>
        public SphereEffectShape(float radius, ParticleSystemShapeType shape = ParticleSystemShapeType.Sphere, bool randomDirection = true) : base(shape, randomDirection)
        {
            this.radius = radius;
        }
    }
}

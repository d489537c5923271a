/*
 * Charge component variant that only reports its material as Nonconductor and inherits everything
 * else.
 */
namespace VLabGeneralAbility
{
    public class NonconductorChargeComponent : BaseChargeComponent
    {
        public override EObjectMaterial ObjectMaterial
        {
            get { return EObjectMaterial.Nonconductor; }
        }
    }
}

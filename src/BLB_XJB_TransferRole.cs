/*
 * Transfer role that ConcreteTransferRole gives to both the GlassStick and RubberStick types.
 * Transferable charge and writes use only the given trigger, while the induction total sums the
 * charge of the owning component's touched triggers.
 */
using UnityEngine;

namespace VLabGeneralAbility
{
    // 玻璃棒、橡胶棒和铁的碰撞器是在一起的。绒布上插入两根玻璃棒，但总量守恒并没有变。
    class BLB_XJB_TransferRole : SimpleChargeTransferRole
    {
        public BLB_XJB_TransferRole(BaseChargeComponent bcc) : base(bcc)
        {
        }

        public override float GetTotalTransferableChargeQuantity(ChargeTriggerComponent tct)
        {
            if (null == tct)
                return 0;

            return tct.ChargeQuantity;
        }

        public override float GetTotalEffectForInductionChargeQuantity(ChargeTriggerComponent tct)
        {
            if (null == tct)
                return 0;
            // A trigger holding exactly zero contributes nothing, even when other triggers of the
            // same component are charged.
            if(tct.ChargeQuantity == 0)
            {
                return 0;
            }
            // 这里是非导体，也是用求和原理
            float inductionChargeQuantity = 0;
            // Example: touched triggers holding 2 and -0.5 give an induction total of 1.5.
            foreach (var item in bcc.touchChargeTriggerables)
            {
                inductionChargeQuantity += item.ChargeQuantity;
            }
            return inductionChargeQuantity;
        }

        public override void SetChargeQuantity(ChargeTriggerComponent tct, float chargeQuantity)
        {
            if (null != tct)
                tct.ChargeQuantity = chargeQuantity;
        }
    }
}

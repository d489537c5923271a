/*
 * Transfer role for the ZhenXingDaoTi type. Both totals equal the given trigger's own charge,
 * writes go to that trigger, and induction is passed unchanged to SimpleChargeTransferRole.
 */
using UnityEngine;

namespace VLabGeneralAbility
{
    class ZXDT_TransferRole : SimpleChargeTransferRole
    {
        public ZXDT_TransferRole(BaseChargeComponent bcc) : base(bcc)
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
            //实际导体
            return tct.ChargeQuantity;
        }

        public override void SetChargeQuantity(ChargeTriggerComponent tct, float chargeQuantity)
        {
            if (null != tct)
                tct.ChargeQuantity = chargeQuantity;
        }

        /// <summary>
        /// Pure pass-through, so induced charge on this type is handled exactly as in the base
        /// role.
        /// </summary>
        public override void SetInductionChargeQuantity(ChargeTriggerComponent tct, float inductionChargeQuantity, Vector3 nearPoint)
        {
            base.SetInductionChargeQuantity(tct, inductionChargeQuantity, nearPoint);
        }
    }
}

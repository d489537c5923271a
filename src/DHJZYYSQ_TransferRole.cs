/*
 * Transfer role for the DianHeJianZuoYongLiYanShiQi type. Both totals are simply the given
 * trigger's own charge, and writes go to that trigger; a null trigger gives zero and is skipped
 * when writing.
 */
using UnityEngine;

namespace VLabGeneralAbility
{
    class DHJZYYSQ_TransferRole : SimpleChargeTransferRole
    {
        public DHJZYYSQ_TransferRole(BaseChargeComponent bcc) : base(bcc)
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

            return tct.ChargeQuantity;
        }

        public override void SetChargeQuantity(ChargeTriggerComponent tct, float chargeQuantity)
        {
            if (null != tct)
                tct.ChargeQuantity = chargeQuantity;
        }
    }
}

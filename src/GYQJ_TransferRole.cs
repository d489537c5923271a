/*
 * Transfer role for the GanYingQiDianJi type. Charge reads and writes use only the given trigger,
 * and induced charge is never applied.
 */
using UnityEngine;

namespace VLabGeneralAbility
{
    class GYQJ_TransferRole : SimpleChargeTransferRole
    {
        public GYQJ_TransferRole(BaseChargeComponent bcc) : base(bcc)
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

        /// <summary>
        /// Every induction result handed over, for example by a conductor pass, is discarded here,
        /// so this object's triggers never take on induced charge.
        /// </summary>
        public override void SetInductionChargeQuantity(ChargeTriggerComponent tct, float inductionChargeQuantity, Vector3 nearPoint)
        {
            // 感应起电不改变电子式感应起电机
        }
    }
}

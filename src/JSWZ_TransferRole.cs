/*
 * Transfer role for the JinShuWangZhao type, in which the trigger with index 0 stands for the
 * whole component. Through that trigger, both totals sum the charge of every trigger in
 * touchChargeTriggerables. Any other trigger reports its own charge as transferable but adds
 * nothing to induction. Writes set only the given trigger, and induction goes straight to the base
 * role.
 */
using UnityEngine;

namespace VLabGeneralAbility
{
    class JSWZ_TransferRole : SimpleChargeTransferRole
    {
        public JSWZ_TransferRole(BaseChargeComponent bcc) : base(bcc)
        {
        }

        public override float GetTotalTransferableChargeQuantity(ChargeTriggerComponent tct)
        {
            if (null == tct && bcc.touchChargeTriggerables != null)
                return 0;

            // Example: triggers holding 1, 2 and -0.5 give 2.5 when asked through index 0, and
            // each trigger's own value otherwise.
            if (tct.index == 0)
            {
                int count = bcc.touchChargeTriggerables.Count;
                float totalChargeQuantity = 0;
                for (int i = 0; i != count; ++i)
                {
                    totalChargeQuantity += bcc.touchChargeTriggerables[i].ChargeQuantity;
                }

                return totalChargeQuantity;
            }
            else
            {
                return tct.ChargeQuantity;
            }
        }

        public override float GetTotalEffectForInductionChargeQuantity(ChargeTriggerComponent tct)
        {
            if (null == tct && bcc.touchChargeTriggerables != null)
                return 0;

            if (tct.index == 0)
            {
                int count = bcc.touchChargeTriggerables.Count;
                float totalChargeQuantity = 0;
                for (int i = 0; i != count; ++i)
                {
                    totalChargeQuantity += bcc.touchChargeTriggerables[i].ChargeQuantity;
                }

                return totalChargeQuantity;
            }
            else
            {
                // Non-zero indices count for nothing in induction, so the component's total enters
                // only once, through index 0.
                return 0;
            }
        }

        public override void SetChargeQuantity(ChargeTriggerComponent tct, float chargeQuantity)
        {
            if (null == tct && bcc.touchChargeTriggerables != null)
                return;

            tct.ChargeQuantity = chargeQuantity;
        }

        public override void SetInductionChargeQuantity(ChargeTriggerComponent tct, float inductionChargeQuantity, Vector3 nearPoint)
        {
            base.SetInductionChargeQuantity(tct, inductionChargeQuantity, nearPoint);
        }
    }
}

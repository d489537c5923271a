/*
 * Transfer role for the KongXinJinShuQiu type, which can be linked to a second, combined trigger.
 * While one is linked, its charge adds to the induction total, and induced charge is mirrored onto
 * it before the original trigger is updated. With no link, every override falls back to
 * SimpleChargeTransferRole.
 */
using UnityEngine;

namespace VLabGeneralAbility
{
    internal class CombineTCT_TransferRole : SimpleChargeTransferRole
    {
        public ChargeTriggerComponent CombinedChargeTriggerComponent
        {
            set { combinedTriggerComponent = value; }
            get { return combinedTriggerComponent; }
        }

        /// <summary>
        /// Optional link; null means no combination, and both the induction total and the induction
        /// write use the base role alone.
        /// </summary>
        private ChargeTriggerComponent combinedTriggerComponent;

        public CombineTCT_TransferRole(BaseChargeComponent bcc) : base(bcc)
        {
        }

        public override float GetTotalTransferableChargeQuantity(ChargeTriggerComponent tct)
        {
            return base.GetTotalTransferableChargeQuantity(tct);
        }

        public override float GetTotalEffectForInductionChargeQuantity(ChargeTriggerComponent tct)
        {
            // Example: a combined trigger holding 3 plus a base induction total of 1 gives 4.
            if (null == combinedTriggerComponent)
                return base.GetTotalEffectForInductionChargeQuantity(tct);
            else
                return combinedTriggerComponent.ChargeQuantity + base.GetTotalEffectForInductionChargeQuantity(tct);
        }

        public override void SetInductionChargeQuantity(ChargeTriggerComponent tct,
            float inductionChargeQuantity, Vector3 nearPoint)
        {
            if (null != combinedTriggerComponent)
            {
                // 首先8个分的tct变换到世界坐标系，然后变换到空心金属球tct的本地坐标系下
                Vector3 worldNearPoint = tct.transform.localToWorldMatrix.MultiplyPoint3x4(
                    new Vector3(nearPoint.x, nearPoint.y, nearPoint.z));

                Vector3 internalNearPoint = combinedTriggerComponent.transform.worldToLocalMatrix.MultiplyPoint3x4(worldNearPoint);

                // The combined trigger is notified first; the original trigger then gets the same
                // quantity with its own unconverted near point.
                combinedTriggerComponent.ForceNotifyInductionCharge(inductionChargeQuantity, internalNearPoint, true);
                base.SetInductionChargeQuantity(tct, inductionChargeQuantity, nearPoint);
            }
            else
            {
                base.SetInductionChargeQuantity(tct, inductionChargeQuantity, nearPoint);
            }
        }
    }
}

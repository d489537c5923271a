/*
 * Treats every ChargeTriggerComponent in the owning BaseChargeComponent's touchChargeTriggerables
 * list as one shared charge pool. Reads add up the whole pool, but fall back to the given
 * trigger's own charge when the list is null or holds at most one entry. Writes and rubbing split
 * the amount evenly across the listed triggers and ignore the given trigger. Induction is passed
 * only to the given trigger through OnInductionCharge.
 */
using UnityEngine;

namespace VLabGeneralAbility
{
    public class SimpleChargeTransferRole : AbsChargeTransferRole
    {
        public SimpleChargeTransferRole(BaseChargeComponent bcc) : base(bcc)
        {
        }

        /// <summary>
        /// The transfer amount and the induction source both come from the same pooled sum.
        /// </summary>
        public override float GetTotalTransferableChargeQuantity(ChargeTriggerComponent tct)
        {
            return PooledChargeQuantity(tct);
        }
        public override float GetTotalEffectForInductionChargeQuantity(ChargeTriggerComponent tct)
        {
            return PooledChargeQuantity(tct);
        }

        /// <summary>
        /// The pool's charge, which both a transfer and an induction take.
        /// </summary>
        private float PooledChargeQuantity(ChargeTriggerComponent tct)
        {
            // A null list or null tct never throws here: a null tct gives 0.
            if (bcc.touchChargeTriggerables!=null)
            {
                // With zero or one listed trigger the result is tct's own charge, even if the
                // single listed entry is a different component.
                if (bcc.touchChargeTriggerables.Count<=1)
                {
                    return tct == null ? 0 : tct.ChargeQuantity;
                }else
                {
                    // Raw charges are added with their signs, so +3 and -1 give 2.
                    float totalEffect = 0;
                    foreach (var chargeTriggerComponent in bcc.touchChargeTriggerables)
                    {
                        totalEffect += chargeTriggerComponent.ChargeQuantity;
                    }

                    return totalEffect;
                }
            }
            else
            {
                return tct == null ? 0 : tct.ChargeQuantity;
            }
        }
        /// <summary>
        /// The value goes to the listed triggers rather than to tct, and nothing changes when the
        /// list is null or empty.
        /// </summary>
        public override void SetChargeQuantity(ChargeTriggerComponent tct, float chargeQuantity)
        {
            if (bcc.touchChargeTriggerables!=null&&bcc.touchChargeTriggerables.Count>0)
            {
                if (bcc.touchChargeTriggerables.Count==1)
                {
                    bcc.touchChargeTriggerables[0].ChargeQuantity = chargeQuantity;
                }else if (bcc.touchChargeTriggerables.Count > 1)
                {
                    // Even split: 6 across 3 triggers sets each to 2, so a later pooled read gives
                    // back 6.
                    float value = chargeQuantity / bcc.touchChargeTriggerables.Count;
                    foreach (var chargeTriggerComponent in bcc.touchChargeTriggerables)
                    {
                        chargeTriggerComponent.ChargeQuantity = value;
                    }
                }
            }
        }

        public override void PlayChargeEffect(ChargeTriggerComponent tct, float chargeQuantity)
        {
            if (tct== null) return;
            if (bcc.touchChargeTriggerables!=null&&bcc.touchChargeTriggerables.Count>0)
            {
                int effectCount = ChargeCalculateHelper.ChargeQuantityToChargeCount(chargeQuantity, true);
            }
        }

        /// <summary>
        /// Induction is not spread across the pool; only tct receives it.
        /// </summary>
        public override void SetInductionChargeQuantity(ChargeTriggerComponent tct,
            float inductionChargeQuantity, Vector3 nearPoint)
        {
            if (tct==null) return;
            tct.OnInductionCharge(inductionChargeQuantity,nearPoint, true);
        }

        public override void PlayInductionChargeEffect(ChargeTriggerComponent tct, float chargeQuantity, Vector3 nearPoint)
        {
            if (tct== null) return;
            int effectCount = ChargeCalculateHelper.InductionChargeQuantityToChargeCount(chargeQuantity, true);
        }
        
        /// <summary>
        /// True as soon as any listed trigger's ChargeQuantity is not approximately zero; induction
        /// charge is not checked.
        /// </summary>
        public override bool HasCharge()
        {
            if (bcc.touchChargeTriggerables==null) return false;
            foreach (var chargeTriggerComponent in bcc.touchChargeTriggerables)
            {
                if(!Mathf.Approximately(chargeTriggerComponent.ChargeQuantity,0)) return true;
            }

            return false;
        }

        /// <summary>
        /// All triggers' fields are zeroed before any ClearCharge call runs, so each call finds the
        /// whole pool already empty.
        /// </summary>
        public override void ClearCharge()
        {
            if (bcc.touchChargeTriggerables==null) return;
            foreach (var chargeTriggerComponent in bcc.touchChargeTriggerables)
            {
                chargeTriggerComponent.ChargeQuantity = 0;
                chargeTriggerComponent.InductionChargeQuantity = 0;
                chargeTriggerComponent.InductionChargeNearPoint = Vector3.zero;
            }

            foreach (var chargeTriggerComponent in bcc.touchChargeTriggerables)
            {
                chargeTriggerComponent.ClearCharge();
            }
        }

        /// <summary>
        /// A rub adds its charge evenly on top of the existing charges: 2.0 across 4 triggers adds
        /// 0.5 to each, and with a null or empty list the rubbed charge is dropped.
        /// </summary>
        public override void OnRub(float rubedChargeQuantity)
        {
            if (bcc.touchChargeTriggerables != null&&bcc.touchChargeTriggerables.Count>=1)
            {
                float chargeQuantity = rubedChargeQuantity / bcc.touchChargeTriggerables.Count;
                foreach (var chargeTriggerComponent in bcc.touchChargeTriggerables)
                {
                    chargeTriggerComponent.ChargeQuantity += chargeQuantity;
                }
            }
        }

    }

}

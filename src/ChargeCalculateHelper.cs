/*
 * Static helpers with no state for the charge system. They compute induced charge from a source's
 * effective charge and the surface distance, turn charge into particle counts, and convert between
 * charge, capacitance and voltage through CHARGE_QUANTITY_UNIT.
 */
using UnityEngine;

namespace VLabGeneralAbility
{
    public class ChargeCalculateHelper
    {
        private const string EFFECT_CHARGE = "ElectricCharge";  // 特效 路径/名.


        // 感应距离取值范围初略确定.
        public const float MIN_INDUCTION_DISTANCE = 0.001f;
        /// <summary>
        /// ChargeQuantityByInduction multiplies this upper bound by the caller's scale, so the cap
        /// on reach grows with scale.
        /// </summary>
        public const float MAX_INDUCTION_DISTANCE = 0.13f;


        /// <summary>
        /// Used below both to multiply charge into a count and as the count given to small charges
        /// that are not zero.
        /// </summary>
        private const float MIN_INDUCTION_CHARGEQUANTITY = 5;


        private const float START_SIZE = 0.02f;

        /// <summary>
        /// The four conversions below multiply or divide by this same factor, so each pair inverts
        /// the other.
        /// </summary>
        private const float CHARGE_QUANTITY_UNIT = 0.00000001f;

        public static float ChargeQuantityByInduction(TriggerableInteractionItem tii, float scale)
        {
            // No induction from a missing source, a source charge that
            // CalculateUtility.IsApproaching treats as zero, or surfaces within
            // MIN_INDUCTION_DISTANCE.
            if (tii == null || tii.chargeItem == null || CalculateUtility.IsApproaching(tii.chargeItem.ChargeQuantity, 0f, MIN_INDUCTION_DISTANCE))
            {
                return 0;
            }
            if (tii.surfaceDistance <= MIN_INDUCTION_DISTANCE)
            {
                return 0;
            }

            float chargeQuantity = tii.chargeItem.chargeComponent.ChargeTransferRole.GetTotalEffectForInductionChargeQuantity(tii.chargeItem);

            // Reach grows with charge. An effective charge of 10 reaches 0.1; 50 would reach 0.5
            // but is capped at 0.13 times scale.
            float maxInductionDistance = Mathf.Abs(chargeQuantity) * 0.01f;

            if (maxInductionDistance < MIN_INDUCTION_DISTANCE)
            {
                return 0;
            }

            if (maxInductionDistance > MAX_INDUCTION_DISTANCE * scale)
            {
                maxInductionDistance = MAX_INDUCTION_DISTANCE * scale;
            }

            // If reach equals MIN_INDUCTION_DISTANCE, this returns 0 before the rate's divisor
            // could be zero.
            if (tii.surfaceDistance > maxInductionDistance)
            {
                return 0;
            }


            // Example: charge 10, scale 1 and distance 0.0505 give a rate of
            // (0.0505-0.001)/(0.1-0.001) = 0.5, so the result is 0.75 × 10 = 7.5. The result falls
            // from the full charge near the surface to half of it at the edge of reach, and keeps
            // the source's sign.
            float chargeQuantityChangeRate = (tii.surfaceDistance - MIN_INDUCTION_DISTANCE) / (maxInductionDistance - MIN_INDUCTION_DISTANCE);

            return (1 - chargeQuantityChangeRate * 0.5f) * chargeQuantity;
        }

        /// <summary>
        /// 电量转下落微粒数量
        /// </summary>
        /// <param name="chargeQuantity"></param>
        /// <param name="chargeQuantityNotZeroRemiander5">非零电量限余5</param>
        /// <returns></returns>
        public static int ChargeQuantityToChargeCount(float chargeQuantity, bool chargeQuantityNotZeroRemiander5 = false)
        {
            // With the flag, zero stays 0, magnitudes above 1 are multiplied by 5 and cut toward
            // zero, and everything in between gets ±5. So 0.3 gives 5, 2.5 gives 12 and -0.3 gives
            // -5; without the flag, 0.3 gives 1.
            if (chargeQuantityNotZeroRemiander5)
            {
                if (Mathf.Approximately(chargeQuantity, 0f))
                {
                    return 0;
                }
                else if (Mathf.Abs(chargeQuantity) > 1)
                {
                    return (int)(chargeQuantity * MIN_INDUCTION_CHARGEQUANTITY);
                }

                return (int)Mathf.Sign(chargeQuantity) * (int)MIN_INDUCTION_CHARGEQUANTITY;
            }

            return (int)(chargeQuantity * MIN_INDUCTION_CHARGEQUANTITY);
        }

        public static int InductionChargeQuantityToChargeCount(float inductionChargeQuantity, bool chargeQuantityNotZeroRemiander5 = false)
        {
            // Gives the same count as ChargeQuantityToChargeCount for every input; only the order
            // of the tests differs.
            if (chargeQuantityNotZeroRemiander5)
            {
                if (Mathf.Abs(inductionChargeQuantity) <= 1)
                {
                    if (Mathf.Approximately(inductionChargeQuantity, 0f))
                    {
                        return 0;
                    }
                    return (int)Mathf.Sign(inductionChargeQuantity) * (int)MIN_INDUCTION_CHARGEQUANTITY;
                }
                else
                {
                    return (int)(inductionChargeQuantity * MIN_INDUCTION_CHARGEQUANTITY);
                }
            }
            else
            {
                return (int)(inductionChargeQuantity * MIN_INDUCTION_CHARGEQUANTITY);
            }
        }

        /// <summary>
        /// 根据电荷量与电压值计算电容值
        /// </summary>
        /// <param name="chargeQuantity">电荷量</param>
        /// <param name="voltage">电压(V)</param>
        /// <returns></returns>
        public static float ChargeQuantityToCapacitance(float chargeQuantity, float voltage = 5)
        {
            // A zero voltage falls back to 5, so the division never uses zero. Example: charge 100
            // at 5 V gives 100 × 1e-8 / 5 = 2e-7.
            if (voltage == 0)
                voltage = 5;

            return (float)(chargeQuantity * CHARGE_QUANTITY_UNIT / voltage);
        }

        /// <summary>
        /// 根据电容值与电压值计算电荷量
        /// </summary>
        /// <param name="capacitance">电容</param>
        /// <param name="voltage">电压</param>
        /// <returns></returns>
        public static float CapacitanceToChargeQuantity(float capacitance, float voltage)
        {
            // Inverse of ChargeQuantityToCapacitance: 2e-7 at 5 V gives back 100.
            return (float)(capacitance * voltage / CHARGE_QUANTITY_UNIT);
        }

        /// <summary>
        /// 根据电荷量和电容量计算电压值
        /// </summary>
        /// <param name="chargeQuantity"></param>
        /// <param name="capacitance"></param>
        /// <returns></returns>
        public static float ChargeQuantityToVoltage(float chargeQuantity, float capacitance = 0.00000001f)
        {
            // The inverse of VoltageToChargeQuantity; a zero capacitance yields infinity or NaN.
            return chargeQuantity * CHARGE_QUANTITY_UNIT / capacitance;
        }

        /// <summary>
        /// 根据电压值和电容量计算电荷量
        /// </summary>
        /// <param name="voltage"></param>
        /// <param name="capacitance"></param>
        /// <returns></returns>
        public static float VoltageToChargeQuantity(float voltage, float capacitance = 0.00000001f)
        {
            // With the default capacitance, which equals CHARGE_QUANTITY_UNIT, the charge equals
            // the voltage: 5 V gives 5.
            return voltage * capacitance / CHARGE_QUANTITY_UNIT;
        }
    }
}

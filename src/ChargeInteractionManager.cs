/*
 * A scene-wide singleton that, on a repeating timer, turns charged objects about the world Y axis.
 * Each tick it gathers every BaseChargeComponent that reports charge. For each object it sums a
 * signed torque over pairs formed by one of its triggers and one trigger of another nearby object.
 * It then rotates the object by that torque times the period. For the same layout, like and
 * opposite charges turn the object in opposite directions.
 */
using UnityEngine;

namespace VLabGeneralAbility
{
    public class ChargeInteractionManager : MonoSingleton<ChargeInteractionManager>
    {
        /// <summary>
        /// /最大最小扭矩，作用范围.
        /// </summary>
        const float MAX_EFFECT_DISTANCE = 0.3f;
        /// <summary>
        /// Below MIN_POINT_EFFECT_DISTANCE the distance is clamped, so the torque stays finite.
        /// </summary>
        const float POINT_EFFECT_DISTANCE = 0.1f;
        const float MIN_POINT_EFFECT_DISTANCE = 0.02f;

        /// <summary>
        /// Used both as the timer period and as the time step in the rotation, so a torque value
        /// gives the same degrees per second whatever the period.
        /// </summary>
        float EFFECT_CALCULATE_TIME = 0.05f;

        void Start()
        {
            // The string must match the method name. The first run comes after one period.
            InvokeRepeating("DoChargeInteraction", EFFECT_CALCULATE_TIME, EFFECT_CALCULATE_TIME);
        }

        /// <summary>
        /// Turns each charged object about Y under the pull of the charged objects whose centres lie
        /// within MAX_EFFECT_DISTANCE on the XZ plane: every pair of charged triggers within
        /// POINT_EFFECT_DISTANCE adds a torque, read as degrees per second over one period.
        /// </summary>
        void DoChargeInteraction()
        {
            // Searches the whole scene every tick and keeps only components with charge that is
            // not zero.
            BaseChargeComponent[] charged = System.Array.FindAll(FindObjectsOfType<BaseChargeComponent>(), c => c.HasCharge());
            foreach (BaseChargeComponent self in charged)
            {
                Vector3 center = self.transform.position;
                float torque = 0;
                foreach (BaseChargeComponent other in charged)
                {
                    if (other == self || GetDistanceByXZ(center, other.transform.position) > MAX_EFFECT_DISTANCE)
                    {
                        continue;
                    }

                    foreach (ChargeTriggerComponent mine in self.touchChargeTriggerables)
                    {
                        foreach (ChargeTriggerComponent theirs in other.touchChargeTriggerables)
                        {
                            float distance = GetDistanceByXZ(mine.transform.position, theirs.transform.position);
                            // A pair counts only if both triggers carry charge and lie within
                            // POINT_EFFECT_DISTANCE on the XZ plane.
                            if (mine.ChargeQuantity == 0 || theirs.ChargeQuantity == 0 || distance > POINT_EFFECT_DISTANCE)
                            {
                                continue;
                            }

                            torque += DistanceToTorque(center, mine.transform.position, theirs.transform.position, distance,
                                Mathf.Abs(mine.ChargeQuantity) + Mathf.Abs(theirs.ChargeQuantity),
                                Mathf.Sign(mine.ChargeQuantity) == Mathf.Sign(theirs.ChargeQuantity));
                        }
                    }
                }

                if (torque != 0)
                {
                    // The rotation is applied inside the loop, so objects handled later in the
                    // same tick read trigger positions already moved for earlier objects.
                    self.transform.Rotate(0, torque * EFFECT_CALCULATE_TIME, 0, Space.World);
                }
            }
        }

        /// <summary>
        /// 转换距离为扭矩
        /// </summary>
        /// <param name="center"></param>
        /// <param name="point0"></param>
        /// <param name="point1"></param>
        /// <returns></returns>
        float DistanceToTorque(Vector3 center, Vector3 point0, Vector3 point1, float distance, float totalChargeCount, bool sameTypeOfCharge)
        {
            var p0ToCenter = point0 - center;
            var p1ToCenter = point1 - center;


            // Which way the pair sits around the centre picks the sign. Like charges keep it and
            // opposite charges flip it.
            var clockWise = CalculateUtility.IsClockwiseByRightHandedCoordinate(RotateAxis.Y, center, point0, point1);

            if (sameTypeOfCharge)
            {
                if (clockWise)
                {
                    return DistanceToTorque(distance, totalChargeCount);
                }
                else
                {
                    return -DistanceToTorque(distance, totalChargeCount);
                } 
            }
            else
            {
                if (clockWise)
                {
                    return -DistanceToTorque(distance, totalChargeCount);
                }
                else
                {
                    return DistanceToTorque(distance, totalChargeCount);
                }
            }
        }

        float DistanceToTorque(float distance, float totalChargeCount)
        {
            float multiple;

            if (distance <= MIN_POINT_EFFECT_DISTANCE)
            {
                multiple = MIN_POINT_EFFECT_DISTANCE * MIN_POINT_EFFECT_DISTANCE;
            }
            else
            {
                multiple = distance * distance;
            }

            // Example: charges 1 and 2 at distance 0.05 give 3/32/0.0025 = 37.5, which is 1.875
            // degrees per 0.05 s tick. At distance 0.01 the distance is clamped to 0.02 and the
            // value becomes 234.375.
            return totalChargeCount / 32f / multiple;
        }

        float GetDistanceByXZ(Vector3 position1, Vector3 position2)
        {
            float pointX = position1.x - position2.x;
            float pointZ = position1.z - position2.z;

            // Horizontal distance only; height differences are ignored.
            return Mathf.Sqrt(pointX * pointX + pointZ * pointZ);
        }
    }
}

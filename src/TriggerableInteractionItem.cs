/*
 * Describes one charge trigger relative to another. ChargeQuantityByInduction reads its chargeItem
 * and surfaceDistance.
 */
using UnityEngine;

namespace VLabGeneralAbility
{
    public class TriggerableInteractionItem
    {
        public ChargeTriggerComponent chargeItem;
        public Vector3 nearPoint;
        public float surfaceDistance;
        public float chargeQuantityByInduction;
    }
}

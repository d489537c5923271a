/*
 * Supplies Unity's fixed physics time step as the step length on each call.
 */
using UnityEngine;

namespace VLabGeneralAbility
{
    public class BulletClock
    {
        public float Update()
        {
            return Time.fixedDeltaTime;
        }
    }
}

/*
 * Keeps two maps from an int key to lists of ChargeTriggerComponent, along with the
 * ConductorChargeComponent found on the same GameObject at Start. When the object is destroyed,
 * every list is emptied.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VLabGeneralAbility
{
    /// <summary>
    /// 处理管线的一些特效
    /// </summary>
    public class ChargeTransferByEleline : MonoBehaviour
    {
        const float REPEAT_TIME = 0.25f;
        ConductorChargeComponent chargeComponent;

        /// <summary>
        /// 键值对 管线头ID对应CTC组件.
        /// </summary>
        Dictionary<int, List<ChargeTriggerComponent>> leapAndTcts = new Dictionary<int, List<ChargeTriggerComponent>>();

        /// <summary>
        /// 限制充电项.
        /// </summary>
        Dictionary<int, List<ChargeTriggerComponent>> leapAndLimitedTcts = new Dictionary<int, List<ChargeTriggerComponent>>();

        void Start()
        {
            chargeComponent = GetComponent<ConductorChargeComponent>();
        }

        /// <summary>
        /// Empties each list in place but leaves every key in both dictionaries.
        /// </summary>
        void ClearLeapAndTcts()
        {
            foreach (var item in leapAndTcts)
            {
                item.Value.Clear();
            }

            foreach (var item in leapAndLimitedTcts)
            {
                item.Value.Clear();
            }
        }

        void OnDestroy()
        {
            ClearLeapAndTcts();
        }
    }
}

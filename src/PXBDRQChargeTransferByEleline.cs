/*
 * Unity component keeping, per index key, a set of touched triggers. When destroyed, it empties
 * each set but leaves the keys in the dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VLabGeneralAbility
{
    /// <summary>
    /// 平行板电容器感应验电器电荷中转
    /// </summary>
    public class PXBDRQChargeTransferByEleline : MonoBehaviour
    {
        private const float REPEAT_TIME = 0.1f;

        // key:leap index value:leap上触碰的tct信息
        private Dictionary<int, HashSet<ChargeTriggerComponent>> leapAndTcts = new Dictionary<int, HashSet<ChargeTriggerComponent>>();

        // 清空dic
        private void ClearLeapAndTcts()
        {
            foreach (var item in leapAndTcts)
            {
                item.Value.Clear();
            }
        }

        private void OnDestroy()
        {
            ClearLeapAndTcts();
        }
    }
}

/*
 * Unity component holding, per index key, a set of touched triggers, plus a record of the
 * strongest effect. When destroyed, it empties every set while keeping the keys, and resets that
 * record.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VLabGeneralAbility
{
    /// <summary>
    /// 静电计感应验电器电荷中转
    /// </summary>
    public class JDJChargeTransferByEleline : MonoBehaviour
    {
        private const float REPEAT_TIME = 0.2f;

        // key:leap index value:leap上触碰的tct信息
        private Dictionary<int, HashSet<ChargeTriggerComponent>> leapAndTcts = new Dictionary<int, HashSet<ChargeTriggerComponent>>();
        // 感应电荷量最多的下降沿
        private MaxEffectPxbdrq maxEffectPxbdrq = new MaxEffectPxbdrq();

        // 清空dic
        private void ClearLeapAndTcts()
        {
            foreach (var item in leapAndTcts)
            {
                item.Value.Clear();
            }
            // Reset sets the indices and id to -1; the field's initial new MaxEffectPxbdrq()
            // leaves them at zero, because a parameterless new on a struct does not run the
            // optional-argument constructor.
            maxEffectPxbdrq.Reset();
        }

        private void OnDestroy()
        {
            ClearLeapAndTcts();
        }
    }
}

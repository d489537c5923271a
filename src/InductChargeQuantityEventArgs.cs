/*
 * Event payload carrying an induced charge quantity, its near point, the matching trigger index
 * and an instance id.
 */
using System;
using UnityEngine;

namespace VLabGeneralAbility
{
    /// <summary>
    /// 感应电荷量参数
    /// </summary>
    public class InductChargeQuantityEventArgs : EventArgs
    {
        // 与该充放电模块相匹配的触发器index
        public int index;
        // 感应电荷量
        public float inductionChargeQuantity;
        // 摩擦/感应的最近点
        public Vector3 nearPoint;

        public int instanceId;
    }
}

/*
 * Holds per-trigger charge settings as auto-properties with defaults: not ground, an unlimited
 * charge cap, 2.0 charge per rub, induction in both directions and charge transfer enabled,
 * rubbing disabled, the outside side and both polarities. The one property with behaviour is
 * NeedAddRigidbody, which adds or removes a Rigidbody on the same GameObject when assigned.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using RalvoRo.LabFramework;

namespace VLabGeneralAbility
{
    /// <summary>
    ///     1.电荷载荷上限（可修改，介电强度，默认为INF）
    ///     2.是否是参考地（可修改，默认为false，FALSE视作VREF,TRUE视作参考地）
    ///     3.是否允许感应起电（可修改默认为TRUE）
    ///     4.是否允许被感应起电（可修改默认为TRUE）
    ///     5.是否允许电荷转移（可修改，默认为TRUE）
    ///     6.是否允许摩擦起电（可修改默认为FALSE）
    ///     7.能产生摩擦的物体类型（默认为LABOBJ）
    /// </summary>
    public class ChargeTrigger : MonoBehaviour
    {
        public int Index { get; set; }
        /// <summary>
        /// 表示Trigger是否独立与BaseChargeComponent，独立时会保留电容目标之间发生的电荷交换
        /// </summary>
        public bool Independence { get; set; } = false;
        /// <summary>
        /// 是否为参考地
        /// </summary>
        public bool Ground { get; set; } = false;
        /// <summary>
        /// 电荷载荷上限
        /// </summary>
        public float MaxChargeQuantity { get; set; } = float.PositiveInfinity;
        /// <summary>
        /// 每次摩擦产生的电荷总量
        /// </summary>
        public float OnceRubProduceChargeQuantity { get; set; } = 2.0f;
        /// <summary>
        /// 是否可以以Trigger为施动者进行感应起电
        /// </summary>
        public bool EnableInductForOthers { get; set; } = true;
        /// <summary>
        /// 是否可以以为Trigger为受感应者进行感应起电
        /// </summary>
        public bool EnableBeInductedByOthers { get; set; } = true;
        /// <summary>
        /// 电荷转移
        /// </summary>
        public bool EnableChargeTransfer { get; set; } = true;
        /// <summary>
        /// 电荷摩擦
        /// </summary>
        public bool EnableRub { get; set; } = false;
        /// <summary>
        /// 触发器面
        /// </summary>
        public ESide Side { get; set; } = ESide.OutSide;
        /// <summary>
        /// 感应电荷极性
        /// </summary>
        public ChargeType ChargeType { get; set; } = ChargeType.PositiveAndNegative;

        /// <summary>
        /// 能产生摩擦的物体类型
        /// </summary>
        public int RubMatchLabObjType { get; set; } = Singleton<LabObjTypeDict>.Instance.Get("LabOBJ");
        /// <summary>
        ///     是否需要添加解决碰撞问题的刚体
        /// </summary>
        public bool NeedAddRigidbody
        {
            // Write-only: true makes sure a Rigidbody exists on this GameObject, false removes it,
            // and since there is no getter the current state has to be read with
            // GetComponent<Rigidbody>().
            set
            {
                var rigibody = GetComponent<Rigidbody>();
                if (value)
                {
                    // Checking first means assigning true again keeps the existing Rigidbody
                    // instead of adding another.
                    if (rigibody == null) rigibody = gameObject.AddComponent<Rigidbody>();
                }
                else
                {
                    // Unity's Destroy takes effect at the end of the current frame, so
                    // GetComponent<Rigidbody>() can still return this component until then.
                    if (rigibody != null) Destroy(rigibody);
                }
            }
        }
        
    }
}

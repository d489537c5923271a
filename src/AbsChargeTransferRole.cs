/*
 * Defines the contract every charge transfer role implements for one charge component. A role
 * answers, for a given trigger, how much charge can be transferred and how much counts toward
 * induction. It writes plain or induced charge back onto that trigger and plays the matching
 * effects. ConcreteTransferRole picks the subclass from the object type, and
 * ConductorChargeComponent pushes its induction results through SetInductionChargeQuantity.
 */
using UnityEngine;

namespace VLabGeneralAbility
{
    public abstract class AbsChargeTransferRole
    {
        /// <summary>
        /// The charge component this role serves; several subclasses sum charge across its
        /// touchChargeTriggerables.
        /// </summary>
        public BaseChargeComponent bcc;
        public AbsChargeTransferRole(BaseChargeComponent bcc)
        {
            this.bcc = bcc;
        }

        // 得到所有的可转移的电荷量，默认返回触发器上的电荷量，
        // 而对于平板电容器这种通过电场耦合方式来影响验电器的模块，返回触发器上的电荷量 + 充放电模块上的电荷量
        // 对于静电计，会根据验电器上接触到的触发器的数量而返回不同的值
        public abstract float GetTotalTransferableChargeQuantity(ChargeTriggerComponent tct);

        // 得到所有的参数电荷量，使用时传入充放电的非导体一端的最近的地方
        // 对于非导体，需要计算空间感应，默认返回触发器上的电荷量，而对于部分模块，
        // 返回触发器上电荷量 + 充放电模块的电荷量
        public abstract float GetTotalEffectForInductionChargeQuantity(ChargeTriggerComponent tct);

        // 将触发器上的电荷量改为传进来的值
        public abstract void SetChargeQuantity(ChargeTriggerComponent tct, float chargeQuantity);

        // 播放对应特效
        public abstract void PlayChargeEffect(ChargeTriggerComponent tct, float chargeQuantity);

        // 将触发器上的感应电荷量改为传进来的值
        public abstract void SetInductionChargeQuantity(ChargeTriggerComponent tct, float inductionChargeQuantity, Vector3 nearPoint);

        // 播放对应特效
        public abstract void PlayInductionChargeEffect(ChargeTriggerComponent tct, float chargeQuantity, Vector3 nearPoint);

        // 是否有电荷
        public abstract bool HasCharge();

        // 泄放电荷
        public abstract void ClearCharge();

        public abstract void OnRub(float rubedChargeQuantity);
    }
}

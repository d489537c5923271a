/*
 * A MonoBehaviour that gives a lab object its charge behaviour through a list of
 * ChargeTriggerComponent instances, the CTCs of the method names. AddChargeTriggerComponent puts
 * each CTC on a child transform found by path and numbers it from a counter that only goes up.
 * Every other per-CTC call finds its target by that number through GetByIndex, so a number keeps
 * pointing at the same CTC after others are removed. Each CTC's change events come back into this
 * component, which passes them on to callbacks added through the Register methods. Clearing and
 * combining go through the transfer role created when LabObjType is first set. Two ignore sets let
 * types or single CTCs be left out of induction.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using RalvoRo.LabFramework;

namespace VLabGeneralAbility
{
    /// <summary>
    /// Implements JingDianComponent. The members in the region below act either on one CTC found
    /// through GetByIndex or on the whole CTC list.
    /// </summary>
    public class BaseChargeComponent : MonoBehaviour, JingDianComponent
    {
        /// <summary>
        /// Object type number. It selects the transfer role and is compared against the
        /// ZhenXingDaoTi type in IsIgnoreInduction.
        /// </summary>
        protected int labObjType = 0;
        public int LabObjType
        {
            get
            {
                return labObjType;
            }
            set
            {
                labObjType = value;
                // Only the first assignment that finds no role creates one. Later assignments
                // change the number but keep the role built for the earlier type.
                if (ChargeTransferRole == null)
                {
                    ChargeTransferRole = ConcreteTransferRole.GetTransferRole(this, value);
                }
            }
        }

        /// <summary>
        /// Kept in creation order. Once any CTC has been removed, positions in this list no longer
        /// equal CTC indices.
        /// </summary>
        public readonly List<ChargeTriggerComponent> touchChargeTriggerables = new List<ChargeTriggerComponent>();

        /// <summary>
        /// Next index to hand out. It grows only on a successful add and is never decremented, so
        /// indices are not reused after RemoveChargeTriggerComponent.
        /// </summary>
        protected int total = 0;
        protected AbsChargeTransferRole chargeTransferRole;
        /// <summary>
        /// Only the LabObjType setter assigns it. ChargeCalculateHelper reaches it through a CTC's
        /// chargeComponent.
        /// </summary>
        public AbsChargeTransferRole ChargeTransferRole
        {
            get
            {
                return chargeTransferRole;
            }
            private set
            {
                chargeTransferRole = value;
            }
        }

        /// <summary>
        /// 组件材料
        /// </summary>
        public virtual EObjectMaterial ObjectMaterial {
			// The base component always reports Conductor; subclasses may override this.
			get
			{
				return EObjectMaterial.Conductor;
			}
		}

        /// <summary>
        /// 在指定路径的子节点上添加 CTC
        /// </summary>
        /// <param name="attachTransPath"></param>
        /// <returns>CTC 索引</returns>
        public int AddChargeTriggerComponent(string attachTransPath)
        {
            // An empty path returns -1 without logging. A missing child logs an error and also
            // returns -1. Neither case uses up an index.
            if (string.IsNullOrEmpty(attachTransPath))
            {
                return -1;
            }
            // The path is looked up under this component's own transform.
            var att = FindUtility.FindChild(transform, attachTransPath);
            if (att == null)
            {
                UnityEngine.Debug.LogErrorFormat("[BaseChargeComponent AddChargeTriggerComponent could not find transform. path = {0}]", attachTransPath);
                return -1;
            }

            // The CTC goes on the child's GameObject, not on this one. Its back-reference to this
            // component is what Combine_CTC later reaches through ctc.chargeComponent.
            var component = att.gameObject.AddComponent<ChargeTriggerComponent>();
            component.chargeComponent = this;
            // Both listeners send the CTC's changes to the handlers below, which pass them on to
            // this component's own subscribers.
            component.OnChargeQuantityChangeEvent.AddListener(OnChargeQuantityChange);
            component.OnInductionChargeQuantityChangeEvent.AddListener(OnInductionChargeQuantityChange);
            // Example: three adds return 0, 1 and 2; after removing 1, the next add returns 3.
            component.index = total;
            touchChargeTriggerables.Add(component);
            // The fixed settings include adding a rigidbody, the PositiveAndNegative charge type,
            // float.PositiveInfinity and ESide.OutSide. The overload below takes the rigidbody
            // flag, charge type and seventh argument from the caller.
            var ctcSettings = new ChargeTriggerComponent.TriggerableSetting(true, ChargeType.PositiveAndNegative, float.PositiveInfinity, true, true, ESide.OutSide, true, false);
            component.Setting = ctcSettings;
            total++;
            return component.index;
        }

        /// <summary>
        /// Same steps as the one-argument overload. Only the rigidbody flag, the charge-transfer
        /// flag and the charge type come from the caller.
        /// </summary>
        public int AddChargeTriggerComponent(string attachTransPath, bool addRigidbody, bool chargeTransfer, int chargeTypeEnum)
        {
            if (string.IsNullOrEmpty(attachTransPath))
            {
                return -1;
            }
            var att = FindUtility.FindChild(transform, attachTransPath);
            if (att == null)
            {
                UnityEngine.Debug.LogErrorFormat("[BaseChargeComponent AddChargeTriggerComponent could not find transform. path = {0}]", attachTransPath);
                return -1;
            }

            var component = att.gameObject.AddComponent<ChargeTriggerComponent>();
            component.chargeComponent = this;
            component.OnChargeQuantityChangeEvent.AddListener(OnChargeQuantityChange);
            component.OnInductionChargeQuantityChangeEvent.AddListener(OnInductionChargeQuantityChange);
            component.index = total;
            touchChargeTriggerables.Add(component);

            ChargeType ty = ChargeType.PositiveAndNegative;
            try
            {
                ty = (ChargeType)chargeTypeEnum;
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("[BaseChargeComponent AddChargeTriggerComponent parse enum error, ex = {0}]", e.Message);
            }

            var ctcSettings = new ChargeTriggerComponent.TriggerableSetting(addRigidbody, ty, float.PositiveInfinity, true, true, ESide.OutSide, chargeTransfer, false);
            component.Setting = ctcSettings;
            total++;
            return component.index;
        }

        /// <summary>
        /// Runs whenever any CTC's charge changes. The index argument is used only in the log, and
        /// listeners get a fresh copy of every CTC's charge.
        /// </summary>
        protected void OnChargeQuantityChange(int index, float chargeQuantity)
        {
            UnityEngine.Debug.LogErrorFormat("[静电元器件 objType = {0}, instanceId = {1} 【电荷】 CTC_Index = {2}, chargeQuantity = {3} ]", labObjType.ToString(), GetInstanceID().ToString(), index.ToString(), chargeQuantity.ToString());
            // With no subscribers, no copy is built.
            if (chargeQuantityEvent == null)
            {
                return;
            }

            // Positions follow touchChargeTriggerables order. With CTCs 0 and 2 left after
            // removing 1, chargeQuantities has length 2 and chargeQuantities[1] holds CTC 2's
            // charge.
            ChargeQuantityEventArgs args = new ChargeQuantityEventArgs();
            args.chargeQuantities = new float[touchChargeTriggerables.Count];
            for (int i = 0; i < touchChargeTriggerables.Count; i++)
            {
                args.chargeQuantities[i] = touchChargeTriggerables[i].ChargeQuantity;
            }
            chargeQuantityEvent(this, args);
        }

        /// <summary>
        /// Passes on one CTC's induced charge and nearest point unchanged.
        /// </summary>
        protected void OnInductionChargeQuantityChange(int index, float inductionChargeQuantity, Vector3 nearPoint)
        {
            UnityEngine.Debug.LogErrorFormat("[静电元器件 objType = {0}, instanceId = {1} 【感应电荷】 CTC_Index = {2}, inductionChargeQuantity = {3}, nearPoint x = {4}, y = {5}, z = {6} ]", labObjType.ToString(), GetInstanceID().ToString(), index, inductionChargeQuantity, nearPoint.x, nearPoint.y, nearPoint.z);
            if (inductChargeQuantiyEvent == null)
            {
                return;
            }

            InductChargeQuantityEventArgs args = new InductChargeQuantityEventArgs();
            args.index = index;
            args.inductionChargeQuantity = inductionChargeQuantity;
            args.nearPoint = nearPoint;
            // This is the instance ID of this component, not of the CTC that changed.
            args.instanceId = GetInstanceID();
            inductChargeQuantiyEvent(this, args);
        }

        /// <summary>
        /// 按索引查找 CTC
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        private ChargeTriggerComponent GetByIndex(int index)
        {
            // Compares stored index values, not list positions. Returns the first match, or null,
            // which every caller treats as an unknown index.
            for (int i = 0, count = touchChargeTriggerables.Count; i < count; i++)
            {
                if (index == touchChargeTriggerables[i].index)
                {
                    return touchChargeTriggerables[i];
                }
            }
            return null;
        }

        #region JingDianComponent
        /// <summary>
        /// 把组件的电清空
        /// </summary>
        public void ClearCharge()
        {
            // With no transfer role, for example before LabObjType is first set, this does
            // nothing.
            if (chargeTransferRole != null)
            {
                chargeTransferRole.ClearCharge();
            }
        }

        /// <summary>
        /// 设置索引对应的 CTC 是否添加刚体.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="enable"></param>
        /// <returns></returns>
        public bool Enable_CTC_AddRigidbody(int index, bool enable)
        {
            // Returns the requested flag on success and false for an unknown index. A call with
            // enable false therefore returns false either way; the sibling Enable methods behave
            // the same.
            var comp = GetByIndex(index);
            if (comp == null)
            {
                return false;
            }
            comp.AddRigidbody = enable;
            return enable;
        }

        /// <summary>
        /// 设置索引对应的 CTC 是否可以被感应充电的
        /// </summary>
        /// <param name="index"></param>
        /// <param name="enable"></param>
        /// <returns></returns>
        public bool Enable_CTC_BeInductByOthers(int index, bool enable)
        {
            var comp = GetByIndex(index);
            if (comp == null)
            {
                return false;
            }
            comp.CanBeInductionChargeByOthers = enable;
            return enable;
        }

        /// <summary>
        /// 设置索引对应的 CTC 是否会改变电量
        /// </summary>
        /// <param name="index"></param>
        /// <param name="enable"></param>
        /// <returns></returns>
        public bool Enable_CTC_ChargeTransfer(int index, bool enable)
        {
            var ctc = GetByIndex(index);
            if (ctc == null)
            {
                return false;
            }
            // Unlike the sibling setters, this writes into the CTC's Setting object instead of
            // through a property.
            ctc.Setting.enableChargeTransfer = enable;
            return enable;
        }

        /// <summary>
        /// 设置索引对应的 CTC 是否接地
        /// </summary>
        /// <param name="index"></param>
        /// <param name="enable"></param>
        /// <returns></returns>
        public bool Enable_CTC_Grounded(int index, bool enable)
        {
            var comp = GetByIndex(index);
            if (comp == null)
            {
                return false;
            }
            comp.Grounded = enable;
            return enable;
        }

        /// <summary>
        /// 设置索引对应的 CTC 跟其他物体是否独立
        /// </summary>
        /// <param name="index"></param>
        /// <param name="enable"></param>
        /// <returns></returns>
        public bool Enable_CTC_Independence(int index, bool enable)
        {
            var comp = GetByIndex(index);
            if (comp == null)
            {
                return false;
            }
            comp.Independence = enable;
            return enable;
        }

        /// <summary>
        /// 设置索引对应的 CTC 是否可以给其他物体产生感应电量
        /// </summary>
        /// <param name="index"></param>
        /// <param name="enable"></param>
        /// <returns></returns>
        public bool Enable_CTC_InductForOthers(int index, bool enable)
        {
            ChargeTriggerComponent comp = GetByIndex(index);
            if (comp == null)
            {
                return false;
            }
            comp.ProduceInductionChargeForOthers = enable;
            return enable;
        }

        /// <summary>
        /// 设置索引对应的 CTC 是否可以摩擦
        /// </summary>
        /// <param name="index"></param>
        /// <param name="enable"></param>
        /// <returns></returns>
        public bool Enable_CTC_Rub(int index, bool enable)
        {
            ChargeTriggerComponent comp = GetByIndex(index);
            if (comp == null)
            {
                return false;
            }
            comp.EnableRub = enable;
            return enable;
        }

        /// <summary>
        /// 获取组件所有 CTC 的电量之和
        /// </summary>
        /// <returns>电量之和</returns>
        public float GetChargeQuantity()
        {
            // An empty list sums to 0.
            float charge = 0f;
            for (int i = 0; i < touchChargeTriggerables.Count; i++)
            {
                charge += touchChargeTriggerables[i].ChargeQuantity;
            }
            return charge;
        }

        /// <summary>
        /// 获取索引对应的 CTC 电量
        /// </summary>
        /// <param name="index">索引 </param>
        /// <returns>索引所在的 CTC 电量值 </returns>
        public float Get_CTC_ChargeQuantity(int index)
        {
            // An unknown index reads as 0, the same as an uncharged CTC.
            ChargeTriggerComponent comp = GetByIndex(index);
            if (comp == null)
            {
                return 0f;
            }
            return comp.ChargeQuantity;
        }

        /// <summary>
        /// 组件是否带电
        /// </summary>
        /// <returns></returns>
        public bool HasCharge()
        {
            bool hasCharge = false;
            // Stops at the first CTC with any charge other than exactly 0, so even a tiny leftover
            // counts. ChargeInteractionManager uses this to choose which components take part each
            // tick.
            for (int len = touchChargeTriggerables.Count - 1; len >= 0; len--)
            {
                if (touchChargeTriggerables[len].ChargeQuantity != 0)
                {
                    hasCharge = true;
                    break;
                }
            }

            return hasCharge;
        }

        /// <summary>
        /// Protected, so outside code subscribes only through the Register and Unregister methods.
        /// </summary>
        protected event EventHandler<ChargeQuantityEventArgs> chargeQuantityEvent;
        /// <summary>
        ///  电量发生变化的事件. 
        /// </summary>
        /// <param name="callback"></param>
        public void RegisterChargeQuantityCallback(EventHandler<ChargeQuantityEventArgs> callback)
        {
            chargeQuantityEvent += callback;
        }

        protected event EventHandler<InductChargeQuantityEventArgs> inductChargeQuantiyEvent;
        /// <summary>
        /// 感应电荷量发生变化的事件. 
        /// </summary>
        /// <param name="callback"></param>
        public void RegisterInductChargeQuantityCallback(EventHandler<InductChargeQuantityEventArgs> callback)
        {
            // A delegate registered twice is added twice and then runs twice per change. Each
            // Unregister call removes one copy.
            inductChargeQuantiyEvent += callback;
        }

        /// <summary>
        /// 移除索引对应的 CTC .
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public bool RemoveChargeTriggerComponent(int index)
        {
            // Destroys only the CTC component and leaves its child GameObject in place. Returns
            // true even when no CTC had that index.
            var com = GetByIndex(index);
            if (com != null)
            {
                touchChargeTriggerables.Remove(com);
                Destroy(com);
            }
            return true;
        }

        /// <summary>
        /// 设置索引对应的 CTC 电量
        /// </summary>
        /// <param name="index">索引</param>
        /// <param name="chargeQuantity">电量</param>
        /// <returns>设置后的电量，索引无效时为 0</returns>
        public float Set_CTC_ChargeQuantity(int index, float chargeQuantity)
        {
            // An unknown index returns 0, which cannot be told apart from setting a charge of 0.
            ChargeTriggerComponent comp = GetByIndex(index);
            if (comp == null)
            {
                return 0f;
            }
            comp.ChargeQuantity = chargeQuantity;
            return chargeQuantity;
        }

        /// <summary>
        /// 设置索引对应的 CTC 的电荷类型.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="chargeTypeEnum"></param>
        public void Set_CTC_ChargeType(int index, int chargeTypeEnum)
        {
            // An unknown index does nothing and logs nothing.
            var com = GetByIndex(index);
            if (com != null)
            {
                try
                {
                    ChargeType ty = (ChargeType)chargeTypeEnum;
                    com.Setting.chargeType = ty;
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogErrorFormat("[BaseChargeComponent Set_CTC_ChargeType Enum parse error = {0}]", e.Message);
                }
            }
        }

        /// <summary>
        /// 设置索引对应的 CTC , 当发生一次真实摩擦后的电量
        /// </summary>
        /// <param name="index"></param>
        /// <param name="chargeQuantity">电量</param>
        public void Set_CTC_OnceRubProduceChargeQuantity(int index, float chargeQuantity)
        {
            var comp = GetByIndex(index);
            if (comp != null)
            {
                // An unknown index leaves everything unchanged.
                comp.Setting.onceRubProduceChargeQuantity = chargeQuantity;
            }
        }

        /// <summary>
        /// 设置索引对应的 CTC , 能与其摩擦产生电子转移的物质
        /// </summary>
        /// <param name="index"></param>
        /// <param name="labObjTypeEnum"></param>
        public void Set_CTC_RubMatchLabObjType(int index, int labObjTypeEnum)
        {
            var com = GetByIndex(index);
            if (com != null)
            {
                try
                {
                    com.Setting.rubMatchLabObjType = labObjTypeEnum;
                }
                catch (Exception e)
                {
                    Debug.LogErrorFormat("[BaseChargeComponent Set_CTC_RubMatchLabObjType Enum parse error = {0}]", e.Message);
                }
            }
        }

        /// <summary>
        /// 设置索引对应的 CTC 的作用侧面
        /// </summary>
        /// <param name="index"></param>
        /// <param name="sideEnum"></param>
        public void Set_CTC_Side(int index, int sideEnum)
        {
            var com = GetByIndex(index);
            if (com != null)
            {
                try
                {
                    // The side goes through the CTC's Side property, not through its Setting.
                    ESide _side = (ESide)sideEnum;
                    com.Side = _side;
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogErrorFormat("[BaseChargeComponent Set_CTC_Side Enum parse error = {0}]", e.Message);
                }
            }
        }

        /// <summary>
        /// 取消电量发生变化的事件. 
        /// </summary>
        /// <param name="callback"></param>
        public void UnregisterChargeQuantityCallback(EventHandler<ChargeQuantityEventArgs> callback)
        {
            chargeQuantityEvent -= callback;
        }

        /// <summary>
        ///  取消感应电荷量发生变化的事件.
        /// </summary>
        /// <param name="callback"></param>
        public void UnregisterInductChargeQuantityCallback(EventHandler<InductChargeQuantityEventArgs> callback)
        {
            inductChargeQuantiyEvent -= callback;
        }

        /// <summary>
        /// Dragging has no effect on the base component.
        /// </summary>
        public void OnLabObjBeginDrag()
        {
            // nothing
        }

        public void OnLabObjEndDrag()
        {
        }
        #endregion
        #region  拖尾问题依赖的接口 : Tag All
        /// <summary>
        /// Returns the requested maximum even when the index is unknown and nothing was stored.
        /// </summary>
        public float Set_CTC_MaxChargeQuantity(int index, float maxChargeQuantity)
        {
            var com = GetByIndex(index);
            if (com != null)
            {
                com.Setting.maxChargeQuantity = maxChargeQuantity;
            }
            return maxChargeQuantity;
        }
        #endregion

        #region "对静电感应的处理"
        /// <summary>忽略静电感应的对象类型集合（用于把某些对象排除出静电感应的范围）</summary>
        protected HashSet<int> ignoreInductionObjTypes;

        /// <summary>
        /// Instance IDs of single CTCs left out of induction. Combine_CTC adds entries for combined
        /// pairs and RemoveCombine_CTC takes them out again.
        /// </summary>
        protected HashSet<int> ignoreInductionInstanceIDs;

        /// <summary>向处理静电感应的忽略列表中添加某一对象类型</summary>
        /// <param name="objType">要忽略的对象的 objType 编号</param>
        public void AddIgnoreInductObjType(int objType)
        {
            // Both ignore sets are created on first use. The Remove and Clear methods use ?. so
            // they do nothing while a set is still null.
            if (ignoreInductionObjTypes == null)
            {
                ignoreInductionObjTypes = new HashSet<int>();
            }

            ignoreInductionObjTypes.Add(objType);
        }

        public void RemoveIgnoreInductObjType(int objType)
        {
            ignoreInductionObjTypes?.Remove(objType);
        }

        public void RemoveAllIgnoreInductObjTypes()
        {
            ignoreInductionObjTypes?.Clear();
        }

        /// <summary>判断指定的静电触发组件是否忽略处理静电感应</summary>
        /// <param name="myChargeQuantity">正在进行计算的中心静电组件的电量</param>
        /// <param name="objType">该触发器组件模块所在对象的对象类型编号</param>
        /// <param name="instanceId">该触发器组件模块的 InstanceID</param>
        /// <returns>如果该触发器组件模块需要忽略静电感应处理时返回 true，否则返回 false</returns>
        public bool IsIgnoreInduction(float myChargeQuantity, int objType, int instanceId)
        {
            // The result is true if either set excludes the CTC: the type set by objType, or the
            // instance set by instanceId.
            bool isIgnore = false;

            if (ignoreInductionObjTypes != null)
            {
                // The type number is looked up only when a type set exists.
                int zhenXingDaoTiObjType = Singleton<LabObjTypeDict>.Instance.Get("ZhenXingDaoTi");

                // Special case when both sides are ZhenXingDaoTi. If this side's charge is
                // approximately zero, the method returns false at once and skips the instance-ID
                // check too. Otherwise the normal type check applies.
                if (labObjType == zhenXingDaoTiObjType && objType == zhenXingDaoTiObjType)
                {
                    if (Mathf.Approximately(myChargeQuantity, 0f))
                    {
                        return false;
                    }
                    else
                    {
                        isIgnore = ignoreInductionObjTypes.Contains(objType);
                    }
                }
                else
                {
                    isIgnore = ignoreInductionObjTypes.Contains(objType);
                }
            }

            // Checked apart from the type rule, so a listed instance ID excludes its CTC whatever
            // its type.
            bool isIgnore1 = false;
            if (ignoreInductionInstanceIDs != null)
            {
                isIgnore1 = ignoreInductionInstanceIDs.Contains(instanceId);
            }

            return isIgnore || isIgnore1;
        }

        public int Get_CTC_InstanceID(int ctcIndex)
        {
            ChargeTriggerComponent comp = GetByIndex(ctcIndex);
            // -1 marks an unknown index.
            return comp == null ? -1 : comp.InstanceID;
        }


        /// <summary>把指定的外部触发组件排除出自身的静电感应处理</summary>
        /// <param name="instanceId"></param>
        public void AddIgnoreInductCTCInstanceID(int instanceId)
        {
            if (ignoreInductionInstanceIDs == null)
            {
                ignoreInductionInstanceIDs = new HashSet<int>();
            }

            // A HashSet keeps one copy per ID. An ID added by two combines is therefore removed by
            // the first matching RemoveCombine_CTC.
            ignoreInductionInstanceIDs.Add(instanceId);
        }

        public void RemoveIgnoreInductCTCInstanceID(int instanceeId)
        {
            ignoreInductionInstanceIDs?.Remove(instanceeId);
        }

        public void RemoveAllIgnoreInductCTCInstanceIDs()
        {
            ignoreInductionInstanceIDs?.Clear();
        }
        #endregion

        #region "合并"
        public void Combine_CTC(int beCombinedCTCInstanceID)
        {
            // Acts only when the transfer role is a CombineTCT_TransferRole. The target CTC is
            // looked up by instance ID, not by this component's indices.
            if (chargeTransferRole != null && chargeTransferRole is CombineTCT_TransferRole)
            {
                CombineTCT_TransferRole combineTCTRole = chargeTransferRole as CombineTCT_TransferRole;
                ChargeTriggerComponent beCombinedCTC = ChargeTriggerComponent.GetChargeTriggerComponent(beCombinedCTCInstanceID);

                if (beCombinedCTC != null)
                {
                    int srcCTCInstanceID = beCombinedCTC.InstanceID;
                    // Sets up exclusion in both directions. The other CTC's owner ignores each of
                    // this component's CTCs, and each of this component's CTCs' owners ignores the
                    // other CTC.
                    foreach (ChargeTriggerComponent ctc in touchChargeTriggerables)
                    {
                        beCombinedCTC.chargeComponent.AddIgnoreInductCTCInstanceID(ctc.InstanceID);
                        ctc.chargeComponent.AddIgnoreInductCTCInstanceID(srcCTCInstanceID);
                    }
                    // Assigned only after the ignore entries exist. If the lookup fails, the
                    // earlier combined CTC stays set.
                    combineTCTRole.CombinedChargeTriggerComponent = beCombinedCTC;
                }
            }
        }

        public void RemoveCombine_CTC(int beCombinedCTCInstanceID)
        {
            // Removes the same ignore entries that Combine_CTC added. The combined reference is
            // cleared even when the ID no longer resolves, in which case the ignore entries stay.
            if (chargeTransferRole != null && chargeTransferRole is CombineTCT_TransferRole)
            {
                ChargeTriggerComponent beCombinedCTC = ChargeTriggerComponent.GetChargeTriggerComponent(beCombinedCTCInstanceID);

                if (beCombinedCTC != null)
                {
                    int externalCTCInstanceID = beCombinedCTC.InstanceID;
                    foreach (ChargeTriggerComponent ctc in touchChargeTriggerables)
                    {
                        beCombinedCTC.chargeComponent.RemoveIgnoreInductCTCInstanceID(ctc.InstanceID);
                        ctc.chargeComponent.RemoveIgnoreInductCTCInstanceID(externalCTCInstanceID);
                    }
                }

                (chargeTransferRole as CombineTCT_TransferRole).CombinedChargeTriggerComponent = null;
            }
        }
        #endregion
    }
}

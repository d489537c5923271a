/*
 * Periodically computes the induced charge on a conductor's triggers from nearby charged triggers.
 * Every 0.25 s while enabled, CalculateInduction calls DetectChargeTriggerables, which collects
 * the overlapping triggers for each active trigger, bisects each one's surface distance, finds a
 * near point and drops duplicates. For each source trigger, the strongest positive and strongest
 * negative induced quantities are compared, and the larger in magnitude goes to that trigger's
 * transfer role. Only the winning item then stays in the list, for gizmo drawing. The overlap
 * buffer is static and shared by every instance, and object layers are swapped temporarily during
 * the searches.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VLabGeneralAbility
{
    public class ConductorChargeComponent : BaseChargeComponent
    {

        /// <summary>
        /// Period in seconds of the repeating induction pass, and also the delay before its first
        /// run.
        /// </summary>
        private const float CHARGE_INDUCTION_TIME = 0.25f;
        /// <summary>
        /// Capacity of the shared overlap buffer; CheckOverlap packs filtered hits into its tail.
        /// </summary>
        private const int OVERLAP_RESULT_COUNT = 128;
        /// <summary>
        /// Lower bound on the number of bisection steps used to find a surface distance.
        /// </summary>
        private const int OVERLAP_TIMES = 8;
        /// <summary>
        /// Base induction reach, multiplied by the x scale of GameObjScale whenever one was found.
        /// </summary>
        private const float INDUCTION_DISTANCE = 0.13f;

        /// <summary>
        /// Looked up on this object first and then on its parents; if neither has one, the unscaled
        /// reach and a scale of 1 are used.
        /// </summary>
        private RalvoRo.GameObjScale gameObjScale;
        private int overlapTimes = OVERLAP_TIMES;
        private float scaleableInductionDistance = INDUCTION_DISTANCE;
        /// <summary>
        /// Cleared and rebuilt on every detection pass; after CalculateInduction each info holds
        /// only its chosen item, which OnDrawGizmos reads.
        /// </summary>
        private List<TriggerableInteractionInfo> interactionInfos = new List<TriggerableInteractionInfo>();

        public override EObjectMaterial ObjectMaterial { get { return EObjectMaterial.Conductor; } }

        protected void Start()
        {
            gameObjScale = GetComponent<RalvoRo.GameObjScale>();
            if(gameObjScale == null)
            {
                gameObjScale = GetComponentInParent<RalvoRo.GameObjScale>();
            }
        }

        /// <summary>
        /// Static, so every conductor instance writes into the same array; contents hold only until
        /// the next overlap query made by any of them.
        /// </summary>
        private static Collider[] overlapResults = new Collider[OVERLAP_RESULT_COUNT];

        private void OnEnable()
        {
            // The first pass runs one period after enabling; CalculateInductionImmediately is
            // there for callers that cannot wait.
            InvokeRepeating("CalculateInduction", CHARGE_INDUCTION_TIME, CHARGE_INDUCTION_TIME);
        }

        private void OnDisable()
        {
            // Stops the repeating pass, so a disabled conductor leaves induced values as they were
            // last set.
            CancelInvoke("CalculateInduction");
        }

        public void CalculateInductionImmediately()
        {
            CalculateInduction();
        }

        private void CalculateInduction()
        {
            // Example: scale 2 gives reach 0.26; 0.26 * 1000 = 260, the next power of two is 512,
            // and plus one gives 513 steps, well above the minimum of 8.
            if(gameObjScale != null)
            {
                scaleableInductionDistance = gameObjScale.transform.localScale.x * INDUCTION_DISTANCE;
                overlapTimes = Mathf.Max( Mathf.NextPowerOfTwo((int)(scaleableInductionDistance*1000)) + 1, OVERLAP_TIMES);
            }  

            //寻找感应范围内的带电物体
            int infoCount = DetectChargeTriggerables();

            //计算感应
            if (infoCount > 0)
            {
                // Each source trigger ends up with exactly one induced quantity, picked from its
                // candidate items.
                foreach(TriggerableInteractionInfo interactionInfo in interactionInfos)
                {
                    if(!interactionInfo.srcCharge.CanBeInductionChargeByOthers)
                    {
                        continue;
                    }

                    TriggerableInteractionItem maxChargeItem = null;
                    TriggerableInteractionItem minChargeItem = null;
                    // Walks backwards so removing an item does not shift indices still to be
                    // visited; null items and items on a different Setting.side from the source
                    // are dropped.
                    for (int i = interactionInfo.chargeItems.Count - 1; i >= 0; --i)
                    {
                        if (interactionInfo.chargeItems[i] == null || interactionInfo.srcCharge.Setting.side != interactionInfo.chargeItems[i].chargeItem.Setting.side)
                        {
                            interactionInfo.chargeItems.Remove(interactionInfo.chargeItems[i]);
                        }
                        else
                        {
                            // The induced quantity per item comes from ChargeCalculateHelper,
                            // given the reach scale, or 1 when no GameObjScale exists.
                            float chargeQuantity =
                              ChargeCalculateHelper.ChargeQuantityByInduction(interactionInfo.chargeItems[i], gameObjScale == null ? 1f : gameObjScale.transform.localScale.x);

                            // Zero counts as positive; chargeQuantityByInduction is written only
                            // on items that become the current max or min, so all other items keep
                            // their default value.
                            if (chargeQuantity >= 0)
                            {
                                if (maxChargeItem == null)
                                {
                                    interactionInfo.chargeItems[i].chargeQuantityByInduction = chargeQuantity;
                                    maxChargeItem = interactionInfo.chargeItems[i];
                                }
                                else
                                {
                                    if (chargeQuantity > maxChargeItem.chargeQuantityByInduction)
                                    {
                                        interactionInfo.chargeItems[i].chargeQuantityByInduction = chargeQuantity;
                                        maxChargeItem = interactionInfo.chargeItems[i];
                                    }
                                }
                            }
                            else if (chargeQuantity < 0)
                            {
                                if (minChargeItem == null)
                                {
                                    interactionInfo.chargeItems[i].chargeQuantityByInduction = chargeQuantity;
                                    minChargeItem = interactionInfo.chargeItems[i];
                                }
                                else
                                {
                                    if (chargeQuantity < minChargeItem.chargeQuantityByInduction)
                                    {
                                        interactionInfo.chargeItems[i].chargeQuantityByInduction = chargeQuantity;
                                        minChargeItem = interactionInfo.chargeItems[i];
                                    }
                                }
                            }
                        }
                    }

                    // The list is emptied and refilled below with only the winning item, so gizmos
                    // show one point per source.
                    interactionInfo.chargeItems.Clear();

                    // No candidates survived, so induced charge is reset to zero at the origin.
                    if (maxChargeItem == null && minChargeItem == null)
                    {
                        interactionInfo.srcCharge.chargeComponent.ChargeTransferRole.SetInductionChargeQuantity(interactionInfo.srcCharge, 0, Vector3.zero);
                    }
                    else if(maxChargeItem != null && minChargeItem == null)
                    {
                        interactionInfo.srcCharge.chargeComponent.ChargeTransferRole.SetInductionChargeQuantity(interactionInfo.srcCharge, maxChargeItem.chargeQuantityByInduction, maxChargeItem.nearPoint);
                        interactionInfo.chargeItems.Add(maxChargeItem);
                    }
                    else if(maxChargeItem == null && minChargeItem != null)
                    {
                        interactionInfo.srcCharge.chargeComponent.ChargeTransferRole.SetInductionChargeQuantity(interactionInfo.srcCharge, minChargeItem.chargeQuantityByInduction, minChargeItem.nearPoint);
                        interactionInfo.chargeItems.Add(minChargeItem);
                    }
                    else if (minChargeItem.chargeQuantityByInduction == 0 && maxChargeItem.chargeQuantityByInduction != 0
                    || Mathf.Abs(maxChargeItem.chargeQuantityByInduction) > Mathf.Abs(minChargeItem.chargeQuantityByInduction))
                    {
                        // Both signs are present, and the negative item is never zero here: the
                        // positive item wins only when its magnitude is strictly larger. Example:
                        // +0.4 against -0.3 picks +0.4, while +0.3 against -0.3 picks -0.3.
                        interactionInfo.srcCharge.chargeComponent.ChargeTransferRole.SetInductionChargeQuantity(interactionInfo.srcCharge, maxChargeItem.chargeQuantityByInduction, maxChargeItem.nearPoint);
                        interactionInfo.chargeItems.Add(maxChargeItem);
                    }
                    else
                    {
                        interactionInfo.srcCharge.chargeComponent.ChargeTransferRole.SetInductionChargeQuantity(interactionInfo.srcCharge, minChargeItem.chargeQuantityByInduction, minChargeItem.nearPoint);
                        interactionInfo.chargeItems.Add(minChargeItem);
                    }
                }
            }
            else
            {
                // No source found any overlap, so every induction-capable touched trigger is set
                // back to zero induced charge.
                foreach (ChargeTriggerComponent tct in touchChargeTriggerables)
                {
                    if(!tct.CanBeInductionChargeByOthers)
                    {
                        continue;
                    }

                    if(tct == null || tct.chargeComponent == null || tct.chargeComponent.ChargeTransferRole == null)
                    {
                        continue;
                    }
                    tct.chargeComponent.ChargeTransferRole.SetInductionChargeQuantity(tct, 0, Vector3.zero);
                }
            }
        }

        /// <summary>
        /// Fills interactionInfos from this component's active, enabled, induction-capable triggers
        /// and returns how many sources had at least one hit. A source may still end up with an
        /// empty item list after the filters in FindChargeTriggerables.
        /// </summary>
        private int DetectChargeTriggerables()
        {
            //清空感应交互信息
            interactionInfos.Clear();

            for (int i = 0; i < touchChargeTriggerables.Count; ++i)
            {
                // Inactive or disabled triggers are skipped entirely, so their previous induced
                // charge is left as it was.
                if(!touchChargeTriggerables[i].gameObject.activeSelf || !touchChargeTriggerables[i].enabled)
                {
                    continue;
                }

                if(!touchChargeTriggerables[i].CanBeInductionChargeByOthers)
                {
                    continue;
                }

                FindChargeTriggerables(touchChargeTriggerables[i]);
            }

            // 去除同源的重复的充放电触发器
            for (int i = 0; i < interactionInfos.Count; ++i)
            {
                TriggerableInteractionInfo interactionInfo = interactionInfos[i];
                var chargeItems = interactionInfo.chargeItems;
                if(chargeItems == null)
                {
                    continue;                    
                }

                // Nearest surface first; the difference is scaled by 1e7 and truncated to int, so
                // gaps under 1e-7 compare as equal.
                chargeItems.Sort((chargeItem1, chargeItem2) => 
                      (int)((chargeItem1.surfaceDistance - chargeItem2.surfaceDistance) * 10000000.0));


                // 从后往前遍历
                for (int j = chargeItems.Count -1; j >= 0; --j)
                {
                    // Each item is compared only with those before it, so among duplicates the
                    // nearest survives; walking j downward keeps every index below j valid after
                    // RemoveAt(j).
                    for(int k = 0; k < j; ++k)
                    {
                        if(chargeItems[j].chargeItem == chargeItems[k].chargeItem)
                        {
                            chargeItems.RemoveAt(j);
                            break;
                        }

                        // 都不是独立对象时，同一充放电组件只保留一个
                        if(!chargeItems[j].chargeItem.Independence && !chargeItems[k].chargeItem.Independence)
                        {
                            // Triggers of one component that are both not marked Independence
                            // count as a single source, and only the nearest of them is kept.
                            if(chargeItems[j].chargeItem.chargeComponent.GetInstanceID() == chargeItems[k].chargeItem.chargeComponent.GetInstanceID())
                            {
                                chargeItems.RemoveAt(j);
                                break;
                            }
                        }
                    }
                }
            }

            return interactionInfos.Count;
        }

        /// <summary>
        /// Runs a reach-sized overlap for one conductor trigger; with no hits, the trigger's
        /// induced charge is reset and no info is added. Otherwise each hit becomes an item whose
        /// surface distance is bisected and whose near point is computed.
        /// </summary>
        private void FindChargeTriggerables(ChargeTriggerComponent conductorTriggerable)
        {
            conductorTriggerable.CreateOverlapCheckersIfNeed();
            BaseOverlapChecker overlapChecker = conductorTriggerable.OverlapChecker;
            if(overlapChecker == null)
            {
                Debug.LogErrorFormat("[ConductorChargeComponent FindChargeTriggerables overlapChecker is null, this ctc's instanceId = {0} must add Collider Component. ]", conductorTriggerable.GetInstanceID());
                return;
            }

            // The value from GetLayerMask is used as a layer index here, both shifted into a mask
            // and, further down, assigned to gameObject.layer.
            int count = CheckOverlap(conductorTriggerable, overlapChecker, 1 << RalvoRo.LabFramework.LayerUtility.GetLayerMask("LabObject"),  scaleableInductionDistance);
            if (count < 1)
            {
                conductorTriggerable.chargeComponent.ChargeTransferRole.SetInductionChargeQuantity(conductorTriggerable, 0, Vector3.zero);
                return;
            }           

            // 记录每帧带电导体与其重叠检测对象的交互信息
            TriggerableInteractionInfo interactionInfo = new TriggerableInteractionInfo
            {
                srcCharge = conductorTriggerable,
                chargeItems = new List<TriggerableInteractionItem>()
            };

            // 加入交互向量中
            interactionInfos.Add(interactionInfo);

            // 先添加所有迭代项
            int overlapResultsLength = overlapResults.Length;
            for (int i = 0; i < count; ++i)
            {
                // CheckOverlap stores the kept hits at the end of the buffer, so the i-th kept hit
                // sits at index length - i - 1.
                ChargeTriggerComponent chargeTriggerable = overlapResults[overlapResultsLength-  i - 1].GetComponent<ChargeTriggerComponent>();
                if (chargeTriggerable != null)
                {
                    //如果忽略感应
                    if(IsIgnoreInduction(conductorTriggerable.ChargeQuantity, chargeTriggerable.ObjType, chargeTriggerable.InstanceID))
                    {
                        continue;
                    }

                    // Items without an overlap checker are skipped, because CalcNearPoint casts
                    // with the item's own checker.
                    chargeTriggerable.CreateOverlapCheckersIfNeed();
                    // 能够检测到的物体就是可以产生感应电荷的物体
                    if (chargeTriggerable.OverlapChecker == null)
                        continue;

                    interactionInfo.chargeItems.Add(new TriggerableInteractionItem()
                    {
                        chargeItem = chargeTriggerable,
                    });

                }
            }
            // 然后遍历迭代项来获取表面距离和目标物体在源物体上的投影
            for (int i = 0; i <interactionInfo.chargeItems.Count; ++i)
            {
                // chargeTriggerable可以不用判断是否为空，因为添加进去的都不为空
                TriggerableInteractionItem chargeItem = interactionInfo.chargeItems[i];
                // Bisection starts at half the reach, with the search interval set to [0, reach].
                float extend = scaleableInductionDistance * 0.5f;
                ChargeTriggerComponent reverseChargeTriggerable = chargeItem.chargeItem;
                int oldLayer = reverseChargeTriggerable.gameObject.layer;
                // Only this target is moved to the ChargeOverlap layer, so the queries restricted
                // to that layer can find it; the original layer is restored after the loop.
                reverseChargeTriggerable.gameObject.layer = RalvoRo.LabFramework.LayerUtility.GetLayerMask("ChargeOverlap");//电荷重叠检测。预留，一些需要电荷感应充电。

                // 第2倍扩展区间
                float minExtend = 0;
                float maxExtend = scaleableInductionDistance;
                // Each step halves the interval: a miss means the surface is farther than extend
                // and raises the lower bound, a hit lowers the upper bound. Example with reach
                // 0.13: start at 0.065; a hit sets the upper bound to 0.065 and the next extend is
                // 0.0325.
                for (int j = 0; j < overlapTimes; ++j)
                {
                    // 这里检测器的layer必须teshu（预留）
                    int newCount = CheckOverlap(conductorTriggerable, overlapChecker, 1 << RalvoRo.LabFramework.LayerUtility.GetLayerMask("ChargeOverlap"), extend);

                    // 这个物体已经不在交互区域内了，提高下限，反之缩小上限
                    if (newCount < 1)
                        minExtend = extend;
                    else
                        maxExtend = extend;

                    // 二分法，找到目标物体没被检测到的最小扩展距离
                    extend = (minExtend + maxExtend) * 0.5f;
                }

                //恢复layer
                reverseChargeTriggerable.gameObject.layer = oldLayer;
                // After the loop, extend is the midpoint of the final interval; it is used as the
                // surface distance for sorting.
                chargeItem.surfaceDistance = extend;                

                // 计算最近点和摩擦最近点距离
                chargeItem.nearPoint =
                    CalcNearPoint(chargeItem.chargeItem, conductorTriggerable);

            }
        }

        /// <summary>
        /// Queries with the given mask and extension, then drops hits with no
        /// ChargeTriggerComponent, hits that do not produce induction, the querying trigger itself,
        /// and triggers of this same component that are not marked Independence. Survivors are
        /// copied to the tail of the shared buffer, and their count is returned.
        /// </summary>
        private int CheckOverlap(ChargeTriggerComponent currentTct, BaseOverlapChecker overlapChecker, int layerMask, float extend)
        {
            overlapChecker.LayerMask = layerMask;
            overlapChecker.ExtendSize = extend;
            
            // 记录容器
            int count = overlapChecker.OverlapNonAlloc(overlapResults, 1, default(Vector3));
            if (count < 1)
                return 0;

            int realCount = 0;
            int overlapResultsLength = overlapResults.Length;
            for (int i = count - 1; i >= 0; --i)
            {
                ChargeTriggerComponent chargeTriggerable = overlapResults[i].GetComponent<ChargeTriggerComponent>();
                if(null == chargeTriggerable || !chargeTriggerable.ProduceInductionChargeForOthers)
                {
                    continue;
                }

                // 排除自己
                if (chargeTriggerable == currentTct)
                    continue;

                // 物体的instanceID相等 && 物体不是物理组件物体，则去除
                if (chargeTriggerable.chargeComponent.GetInstanceID() == GetInstanceID())
                {
                    if(chargeTriggerable.Independence)
                    {
                        overlapResults[overlapResultsLength - 1 - realCount] = overlapResults[i];
                        ++realCount;
                    }
                }
                else
                {
                    // 具体物体的物理模块的id都不与自身相同
                    overlapResults[overlapResultsLength - 1 - realCount] = overlapResults[i];
                    ++realCount;
                }
            }

            return realCount;
        }

        /// <summary>
        /// Casts from the target trigger's checker toward the conductor, within the reach, while
        /// the conductor sits on the ChargeOverlap layer. The hit point, or the conductor's
        /// position when nothing is hit, becomes the near point.
        /// </summary>
        private Vector3 CalcNearPoint(ChargeTriggerComponent src, ChargeTriggerComponent dst)
        {
            src.CreateOverlapCheckersIfNeed();
            // 摩擦起电检测
            src.OverlapChecker.LayerMask = 1 << global::RalvoRo.LabFramework.LayerUtility.GetLayerMask("ChargeOverlap");
            int oldLayer = dst.gameObject.layer;
            dst.gameObject.layer = RalvoRo.LabFramework.LayerUtility.GetLayerMask("ChargeOverlap");

            // 不应该依赖collider的Raycast，这个Raycast的起点射线可能会射进去，得到的point就不对
            Vector3 hitPos = dst.transform.position;
            RaycastHit hit;
            Vector3 dir = dst.transform.position - src.transform.position;
            bool isRaycast = src.OverlapChecker.Cast(out hit, dir, scaleableInductionDistance);
            if (isRaycast)
                hitPos = hit.point;

            dst.gameObject.layer = oldLayer;

            // Expressed in the conductor trigger's local space, which is how OnDrawGizmos and the
            // roles' SetInductionChargeQuantity read it.
            Vector3 nearPoint = dst.transform.InverseTransformPoint(hitPos);

            return nearPoint;
        }

        /// <summary>
        /// Draws a small sphere at each chosen near point whose induced charge is nonzero, mapped
        /// back to world space through the source trigger.
        /// </summary>
        public void OnDrawGizmos()
        {
            // 画出导体充电器感应电荷的最近点
            if (interactionInfos != null && interactionInfos.Count >0)
            {
                foreach (TriggerableInteractionInfo interactionInfo in interactionInfos)
                {
                    if (interactionInfo == null)
                        continue;
                    foreach (TriggerableInteractionItem chargeItem in interactionInfo.chargeItems)
                    {
                        if (chargeItem.chargeQuantityByInduction == 0)
                            continue;
                        Gizmos.DrawSphere(
                            interactionInfo.srcCharge.transform.TransformPoint(chargeItem.nearPoint), 0.01f);
                    }
                }
            }
        }
    }
}

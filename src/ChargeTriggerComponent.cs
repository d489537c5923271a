/*
 * Keeps the charge state of one lab object and moves charge between objects whose triggers touch.
 * On trigger entry it either runs a rub check, which turns back-and-forth motion against a
 * matching object type into new charge, or records the other component in enteredTouchTriggerables
 * and rebalances charge. Exits arrive through OnTriggerExit, or a coroutine raises them when a
 * tracked collider stops sending stay messages for more than two frames. Rebalancing walks
 * enteredTouchTriggerables depth-first, sorts each reached component into static lists by
 * ChargeType and sums transferable charge into the caller's totals. It then zeroes the group if
 * any member is grounded, or otherwise shares out the net charge through each component's
 * ChargeTransferRole; because the lists are static and shared by every instance, each pass must
 * clear, reset, gather, distribute and clear again in that order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RalvoRo.LabFramework;
using UnityEngine;
using VLab.Common;

namespace VLabGeneralAbility
{
    /// <inheritdoc cref="Triggerable.Triggerable" />
    // ReSharper disable once InconsistentNaming
    public class ChargeTriggerComponent : Triggerable
    {
        /// <summary>
        /// 每个ChargeTriggerComponent的索引，在运算电荷分布时作为Id使用, 数值上等于InstanceID
        /// </summary>
        public int index;


        /// <summary>
        /// 存储了所有的ChargeTriggerComponent的实例
        /// </summary>
        public static readonly Dictionary<int, ChargeTriggerComponent> allTriggerComponents =
            new Dictionary<int, ChargeTriggerComponent>();


        /// <summary>
        /// Components reached during the current gather; this list is also the visited set that
        /// stops FindTouchedTriggerable from looping around cycles of touching objects. It is
        /// static, so every instance shares it, and it only holds meaningful contents between a
        /// gather and the clear that ends the pass.
        /// </summary>
        private static readonly List<ChargeTriggerComponent> allTouchedTriggerables =
            new List<ChargeTriggerComponent>();

        /// <summary>
        /// Reached PositiveAndNegative components whose maxChargeQuantity is infinite; they take
        /// whatever charge remains after the single-sign and capped members are settled.
        /// </summary>
        private static readonly List<ChargeTriggerComponent> positiveAndNegativeTriggerables =
            new List<ChargeTriggerComponent>();

        /// <summary>
        /// Reached PositiveAndNegative components with a finite maxChargeQuantity; they are settled
        /// before the unlimited ones, so any surplus above their caps flows on to the unlimited
        /// members.
        /// </summary>
        private static readonly List<ChargeTriggerComponent> limitPositibeAndNegativeTriggerables =
            new List<ChargeTriggerComponent>();

        /// <summary>
        /// Reached Positive components that hold non-zero transferable charge; components with zero
        /// charge are left out and do not count toward effectiveCount.
        /// </summary>
        private static readonly List<ChargeTriggerComponent> positiveTriggerables =
            new List<ChargeTriggerComponent>();

        /// <summary>
        /// Negative counterpart of positiveTriggerables, with the same rule for zero charge.
        /// </summary>
        private static readonly List<ChargeTriggerComponent> negativeTriggerables =
            new List<ChargeTriggerComponent>();

        /// <summary>
        /// The value the Side setter compares against; ParseSetting seeds it from the setting, so
        /// assigning the configured side again does nothing.
        /// </summary>
        private ESide lastSide;

        /// <summary>
        /// Created at most once, by CreateOverlapCheckersIfNeed.
        /// </summary>
        protected BaseOverlapChecker overlapChecker;

        /// <summary>
        /// Horizontal offset from the rubbed object to this one, keyed by the rubbed
        /// chargeComponent's instance ID, as stored at first contact or at the last counted rub. It
        /// is null whenever rubbing is off, and RubCheck then returns at once.
        /// </summary>
        protected Dictionary<int, Vector3> rubPositions;

        /// <summary>
        /// Null until a caller reads OnChargeQuantityChangeEvent; while it is null, charge changes
        /// are still tracked in lastChargeQuantity but are not announced.
        /// </summary>
        protected CommonEvent2<int, float> onChargeQuantityChangeEvent;

        /// <summary>
        /// Created lazily by OnInductionChargeQuantityChangeEvent; while it is null, the induction
        /// paths update their stored state and skip the invoke.
        /// </summary>
        protected CommonEvent3<int, float, Vector3> onInductionChargeQuantityChangeEvent;

        /// <summary>
        /// Assigned through the Setting property so that ParseSetting runs; while it is null, many
        /// members return early or fall back to a default.
        /// </summary>
        private TriggerableSetting setting;

        /// <summary>
        ///     每个挂载脚本的电荷物品
        /// </summary>
        public BaseChargeComponent chargeComponent = null;


        /// <summary>
        ///     被触碰的其他ChargeTriggerComponent,用于计算轻松的系统电荷量分布
        /// </summary>
        public readonly HashSet<ChargeTriggerComponent> enteredTouchTriggerables =
            new HashSet<ChargeTriggerComponent>();

        /// <summary>
        ///     指示带有此脚本的物体是否在移动。移动中的物体进入可摩擦的ChargeTriggerComponent时会进行摩擦检测
        /// </summary>
        public bool labObjIsMoving = false;

        /// <summary>
        ///     是否已经碰撞到其他物体
        /// </summary>
        public bool isTouched = false;

        /// <summary>
        /// Running sums of transferable charge for each charge kind. PutIntoCalculate adds into the
        /// fields of the instance that started the gather, and ResetCalculateVars zeroes them
        /// before each pass.
        /// </summary>
        private float positiveAndNegativeTotal = 0f;
        private float positiveTotal = 0f;
        private float negativeTotal = 0f;

        // 记录能有电荷流入的物体的数量，用于计算平均值
        private int effectiveCount = 0;

        private bool independence = false;

        /// <summary>
        /// The last charge value that passed the change check. It moves only when a notification
        /// would be sent, so small drifts are measured against the last reported value rather than
        /// the previous assignment.
        /// </summary>
        protected float lastChargeQuantity = 0f;

        /// <summary>
        /// Charge after clamping by the ChargeQuantity setter; ChargeDistributions sorts on this
        /// field directly.
        /// </summary>
        protected float chargeQuantity = 0f;

        /// <summary>
        /// Induction state. OnDisable, ClearCharge, Independence and OnInductionCharge with
        /// forceNotify false all write it silently, and incoming values are compared against it
        /// before an induction event is raised.
        /// </summary>
        protected float lastInductionChargeQuantity = 0f;

        protected Vector3 lastInductionChargeNearPoint = Vector3.zero;


        /// <inheritdoc />
        public int ObjType => chargeComponent == null ? -1 : chargeComponent.LabObjType;

        /// <summary>
        /// 是否不受外界影响，设置时会清空静电感应的电量和最近点
        /// </summary>
        public bool Independence
        {
            get => independence;
            set
            {
                independence = value;
                // Switching in either direction drops the stored induction state without raising
                // the induction event.
                lastInductionChargeNearPoint = Vector3.zero;
                lastInductionChargeQuantity = 0;
            }
        }

        /// <summary>
        ///     当前脚本附属物体的设置
        /// </summary>
        public TriggerableSetting Setting
        {
            get => setting;
            set
            {
                setting = value;
                // ParseSetting applies the side, rigidbody and rub parts of the new setting
                // immediately; a null value is stored but changes nothing else.
                ParseSetting(value);
            }
        }

        /// <summary>
        /// 实例ID,拿来当键用
        /// </summary>
        public int InstanceID { get; private set; }

        /// <summary>
        /// 正负性
        /// </summary>
        public ESide Side
        {
            // Falls back to OutSide while no setting is assigned, so an unconfigured component
            // only matches OutSide neighbours in the group walk.
            get => setting == null ? ESide.OutSide : setting.side;
            set
            {
                // The early return compares with lastSide rather than setting.side, so assigning
                // the side that ParseSetting already seeded does no work.
                if (lastSide == value)
                {
                    return;
                }

                lastSide = value;
                if (setting != null)
                {
                    setting.side = value;
                }

                // ChargeDistributions works from this instance's running totals and from the
                // shared lists as they stand at this moment; it does not gather the touching group
                // itself.
                ChargeDistributions();
            }
        }

        /// <summary>
        ///     记录物体是否接触地,设置为true时<see cref="ChargeQuantity" />会被强制设置为0
        /// </summary>
        public bool Grounded
        {
            get => setting.grounded;
            set
            {
                setting.grounded = value;
                // Only a change to true has an effect: the group reachable from this component is
                // gathered and every member is zeroed. Setting it to false leaves current charges
                // as they are.
                if (value)
                {
                    // Totals are reset before the gather because PutIntoCalculate only adds to
                    // them; the shared lists are cleared after zeroing so the next pass starts
                    // empty.
                    ResetCalculateVars();
                    FindTouchedTriggerable(this);
                    ResetCalculateChargeQuantity(0, 0, 0, 0);
                    ClearAllTouchChargeTriggerableSets();
                }
            }
        }

        /// <summary>
        ///     记录物体是否可以受到静电感应的影响，默认为true.如果此值在运行时被设为false，此物体
        ///     的感应电量会被强制设为0
        /// </summary>
        public bool CanBeInductionChargeByOthers
        {
            // With no setting, the component counts as open to induction.
            get => setting == null || setting.canBeInductionChargeByOthers;
            set
            {
                if (setting != null)
                {
                    setting.canBeInductionChargeByOthers = value;
                }

                if (value == false)
                {
                    // ForceNotifyInductionCharge is used here because OnInductionCharge with
                    // forceNotify would now return early on the flag just cleared, and the zero
                    // would never be announced.
                    ForceNotifyInductionCharge(0, Vector3.zero, true);
                }
            }
        }


        /// <summary>
        ///     指示物体是否会产生静电感应
        /// </summary>
        public bool ProduceInductionChargeForOthers
        {
            get
            {
                if (setting == null)
                {
                    return false;
                }

                if (!setting.effectForOthersInduction)
                {
                    return false;
                }

                // A component with induction enabled still produces none while its charge is
                // approximately zero; this test uses Mathf.Approximately, not the 1E-4 threshold
                // used by the ChargeQuantity setter.
                return !Mathf.Approximately(chargeQuantity, 0);
            }
            set { setting.effectForOthersInduction = value; }
        }


        /// <summary>
        ///     当前电荷的数量，不是当前这个电荷收到的影响的数量，如果想拿到电荷受到影响的数量，请使用<see cref="InductionChargeQuantity" />
        /// </summary>
        public float ChargeQuantity
        {
            get => chargeQuantity;
            set
            {
                // Without a setting, the value is ignored and no event fires.
                if (setting == null)
                {
                    return;
                }

                // An infinite maximum turns off all clamping, including the sign rules of the
                // Positive and Negative types.
                if (float.IsInfinity(setting.maxChargeQuantity))
                {
                    chargeQuantity = value;
                }
                else
                {
                    // Clamping by type, with maxChargeQuantity 10 as an example: Positive turns -3
                    // into 0 and 12 into 10; Negative turns 3 into 0 and -12 into -10;
                    // PositiveAndNegative turns -12 into -10 and keeps 7.
                    switch (setting.chargeType)
                    {
                        case ChargeType.Positive when value <= 0:
                            chargeQuantity = 0;
                            break;
                        case ChargeType.Positive:
                        {
                            if (value > Mathf.Abs(setting.maxChargeQuantity))
                            {
                                chargeQuantity = setting.maxChargeQuantity;
                            }
                            else
                            {
                                chargeQuantity = value;
                            }

                            break;
                        }
                        case ChargeType.Negative when value >= 0:
                            chargeQuantity = 0;
                            break;
                        case ChargeType.Negative:
                        {
                            if (Mathf.Abs(value) > Mathf.Abs(setting.maxChargeQuantity))
                            {
                                chargeQuantity = -Mathf.Abs(setting.maxChargeQuantity);
                            }
                            else
                            {
                                chargeQuantity = value;
                            }

                            break;
                        }
                        case ChargeType.PositiveAndNegative:
                        {
                            if (Mathf.Abs(value) > Mathf.Abs(setting.maxChargeQuantity))
                            {
                                chargeQuantity = Mathf.Sign(value) * Mathf.Abs(setting.maxChargeQuantity);
                            }
                            else
                            {
                                chargeQuantity = value;
                            }

                            break;
                        }
                    }
                }


                // Example: if the last notified value is 0.5, a new value of 0.500004 falls within
                // the 0.00001 tolerance and returns silently. A new value of 0.00005 takes the
                // else branch and is reported unless it equals the last value exactly.
                if (Mathf.Abs(chargeQuantity) >= 1E-4f)
                {
                    // 对chargeQuantity进行限制后，避免接近0但是不是0的数字，检测不出电荷变化的情况
                    if (CalculateUtility.IsApproaching(chargeQuantity, lastChargeQuantity, 0.00001f))
                    {
                        return;
                    }

                    // The value is recorded before the invoke, so a listener that sets
                    // ChargeQuantity again is compared against this new value.
                    lastChargeQuantity = chargeQuantity;
                    if (onChargeQuantityChangeEvent != null)
                    {
                        onChargeQuantityChangeEvent.Invoke(index, chargeQuantity);
                    }
                }
                else
                {
                    if (chargeQuantity == lastChargeQuantity)
                    {
                        return;
                    }

                    lastChargeQuantity = chargeQuantity;
                    if (onChargeQuantityChangeEvent != null)
                    {
                        onChargeQuantityChangeEvent.Invoke(index, chargeQuantity);
                    }
                }
            }
        }

        /// <summary>
        ///     当前电荷的受到静电感应的数量大小
        /// </summary>
        public float InductionChargeQuantity
        {
            get => lastInductionChargeQuantity;
            // A plain store: no event fires and CanBeInductionChargeByOthers is not checked,
            // unlike in OnInductionCharge.
            set => lastInductionChargeQuantity = value;
        }

        /// <summary>
        ///     最接近当前物体静电感应来源的点的世界坐标
        /// </summary>
        public Vector3 InductionChargeNearPoint
        {
            get => lastInductionChargeNearPoint;
            set => lastInductionChargeNearPoint = value;
        }

        /// <summary>
        ///     重叠检测生成器，当物体需要重叠检测物体附近的电量，以便电量产生静电感应
        /// </summary>
        public BaseOverlapChecker OverlapChecker => overlapChecker;

        /// <summary>
        /// 当前物体是否可以根据摩擦产生电荷
        /// </summary>
        public bool EnableRub
        {
            get => setting.enableRub;
            set
            {
                setting.enableRub = value;
                // Turning rubbing on always starts with an empty position map, so every contact
                // has to be recorded again before a rub can count.
                if (value)
                {
                    rubPositions = new Dictionary<int, Vector3>();
                }
                else
                {
                    // Turning rubbing off when it was never on leaves nothing to clear.
                    if (rubPositions == null)
                    {
                        return;
                    }

                    rubPositions.Clear();
                    rubPositions = null;
                }
            }
        }

        /// <summary>
        /// 电量产生变化的事件
        /// </summary>
        public CommonEvent2<int, float> OnChargeQuantityChangeEvent
        {
            get
            {
                // Created on first access; until then the ChargeQuantity setter skips its invoke.
                if (onChargeQuantityChangeEvent == null)
                {
                    onChargeQuantityChangeEvent = new CommonEvent2<int, float>();
                }

                return onChargeQuantityChangeEvent;
            }
        }

        /// <summary>
        /// 当受到感应后的电荷量变化事件
        /// </summary>
        public CommonEvent3<int, float, Vector3> OnInductionChargeQuantityChangeEvent
        {
            get
            {
                if (onInductionChargeQuantityChangeEvent == null)
                {
                    onInductionChargeQuantityChangeEvent = new CommonEvent3<int, float, Vector3>();
                }

                return onInductionChargeQuantityChangeEvent;
            }
        }

        /// <summary>
        /// 是否添加刚体组件
        /// </summary>
        public bool AddRigidbody
        {
            set
            {
                // Only a Rigidbody on this GameObject is checked. When value is true, an existing
                // one is kept with its own settings.
                Rigidbody r = gameObject.GetComponent<Rigidbody>();
                if (value)
                {
                    // 加刚体是为了碰撞检测
                    if (r == null)
                    {
                        r = gameObject.AddComponent<Rigidbody>();
                        // The new body is kinematic, gravity-free and frozen in position and
                        // rotation, so it lets physics report contacts without ever moving the
                        // object.
                        r.mass = 0.2f;
                        r.drag = 0.6f;
                        r.angularDrag = 0.8f;
                        r.collisionDetectionMode = CollisionDetectionMode.Discrete;
                        r.maxAngularVelocity = 1f;
                        r.useGravity = false;
                        r.isKinematic = true;
                        r.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePosition;
                    }
                }
                else
                {
                    if (r != null)
                    {
                        // Unity's Destroy takes effect at the end of the frame, so the Rigidbody
                        // still exists until then.
                        Destroy(r);
                    }
                }
            }
        }


        /// <summary>
        /// lastSide is seeded first so that later Side assignments compare against the configured
        /// side. AddRigidbody and EnableRub then run their setters, which add or remove the
        /// rigidbody and create or drop rubPositions.
        /// </summary>
        private void ParseSetting(TriggerableSetting v)
        {
            if (v == null)
            {
                return;
            }

            lastSide = v.side;
            AddRigidbody = v.needAddRigidbody;
            EnableRub = v.enableRub;
        }


        /// <summary>
        /// 以collider为key记录最后一次触发的帧数,用以解决出现第二次触发 OnTriggerExit的问题
        /// </summary>
        private Dictionary<Collider, int> tmpColliders = new Dictionary<Collider, int>();

        /// <summary>
        /// Handle of the running expiry coroutine; null means none is running, and the next
        /// AddCollider call starts one.
        /// </summary>
        private Coroutine CoCheckCollider = null;

        /// <summary>
        /// Starts or refreshes tracking of a collider with the current frame number, so the expiry
        /// coroutine can raise an exit that Unity does not send.
        /// </summary>
        private void AddCollider(Collider co)
        {
            if (tmpColliders.ContainsKey(co))
            {
                tmpColliders[co] = Time.frameCount;
            }
            else
            {
                tmpColliders.Add(co, Time.frameCount);
            }

            // Only one expiry coroutine runs per component; it covers every tracked collider at
            // once.
            if (CoCheckCollider == null) CoCheckCollider = StartCoroutine(CoCheckColliderImpl());
        }

        /// <summary>
        /// Only refreshes colliders already tracked; stay messages for untracked colliders never
        /// start expiry tracking.
        /// </summary>
        private void UpdateCollider(Collider co)
        {
            if (tmpColliders.ContainsKey(co))
            {
                tmpColliders[co] = Time.frameCount;
            }
        }

        /// <summary>
        /// Static scratch list shared by all instances; it is cleared before and after each use, so
        /// entries from one component never carry over to another.
        /// </summary>
        private static List<Collider> expireColliders = new List<Collider>();

        /// <summary>
        /// Each frame, this collects tracked colliders last seen more than two frames ago and runs
        /// OnTriggerExit for them; for example, a collider last refreshed at frame 100 expires at
        /// frame 103, where the difference is 3. Expired keys are gathered first and removed
        /// afterwards, because removing from tmpColliders while enumerating its Keys would throw.
        /// The loop ends once nothing is tracked, and clearing the handle lets AddCollider start a
        /// new coroutine.
        /// </summary>
        private IEnumerator CoCheckColliderImpl()
        {
            expireColliders.Clear();
            while (tmpColliders.Count > 0)
            {
                foreach (var key in tmpColliders.Keys)
                {
                    if (Time.frameCount - tmpColliders[key] > 2)
                    {
                        expireColliders.Add(key);
                    }
                }

                if (expireColliders.Count > 0)
                {
                    foreach (var co in expireColliders)
                    {
                        OnTriggerExit(co);
                        tmpColliders.Remove(co);
                    }

                    expireColliders.Clear();
                }

                // Waits one frame between scans so the frame count can advance.
                yield return null;
            }

            CoCheckCollider = null;
        }

        /// <summary>
        /// Besides stopping the expiry coroutine, this removes this component from the sets of the
        /// components it entered and drops induction state without raising the induction event.
        /// </summary>
        private void OnDisable()
        {
            if (CoCheckCollider != null)
            {
                StopCoroutine(CoCheckCollider);
                CoCheckCollider = null;
            }

            DestroyClearEnteredChargeTriggerComponent();
            lastInductionChargeNearPoint = Vector3.zero;
            lastInductionChargeQuantity = 0;
        }

        /// <inheritdoc cref="Triggerable.OnTriggerEnter" />
        public override void OnTriggerEnter(Collider collider)
        {
            // Components without a chargeComponent or a setting take no part in contact, and the
            // other object must also carry a ChargeTriggerComponent.
            if (chargeComponent == null || collider == null || setting == null)
            {
                return;
            }

            var ctc = collider.gameObject.GetComponent<ChargeTriggerComponent>();
            if (ctc == null)
            {
                return;
            }

            // Rub branch: this component must allow rubbing, its match type must differ from the
            // type registered as LabOBJ, and the other object's type must equal that match type. A
            // matching contact never goes through charge transfer, even when this object is not
            // moving.
            if (setting.enableRub && setting.rubMatchLabObjType != LabObjTypeDict.Instance.Get("LabOBJ") &&
                ctc.chargeComponent.LabObjType == setting.rubMatchLabObjType)
            {
                if (labObjIsMoving)
                {
                    RubCheck(this, ctc);
                }
            }
            else
            {
                if (ctc.setting.enableChargeTransfer)
                {
                    // Only neighbours that allow transfer are linked. The set is one-directional
                    // and records the components this one entered; AddCollider tracks the collider
                    // so that a missed exit still unlinks it.
                    enteredTouchTriggerables.Add(ctc);
                    AddCollider(collider);
                }

                // OnTouch still runs for neighbours that do not allow transfer, and returns early
                // through its own checks.
                OnTouch(this, ctc);

                // onTriggerEnterEvent comes from the Triggerable base and is raised for every
                // non-rub contact that reaches this point.
                if (onTriggerEnterEvent != null)
                {
                    onTriggerEnterEvent.Invoke(collider);
                    AddCollider(collider);
                }
            }
        }

        /// <summary>
        /// Unity sends this while the colliders overlap; refreshing the frame number keeps the
        /// expiry coroutine from raising an exit.
        /// </summary>
        public void OnTriggerStay(Collider collider)
        {
            UpdateCollider(collider);
        }

        /// <summary>
        /// Only unlinks the neighbour; no rebalancing runs here, so charges stay as they were at
        /// the moment of separation.
        /// </summary>
        public override void OnTriggerExit(Collider collider)
        {
            // 这条语句可能会在场景清空的时候出现组件已经被销毁的情况。
            if (chargeComponent == null || collider == null)
            {
                return;
            }

            var ctc = collider.gameObject.GetComponent<ChargeTriggerComponent>();
            if (ctc == null)
            {
                return;
            }

            enteredTouchTriggerables.Remove(ctc);
        }


        /// <summary>
        /// Decides whether a contact counts as a rub by comparing the current horizontal offset
        /// with the one stored for the rubbed object. Within this class it is called only from
        /// OnTriggerEnter, while this object is moving.
        /// </summary>
        protected void RubCheck(ChargeTriggerComponent rub, ChargeTriggerComponent beRubed)
        {
            if (rubPositions == null)
            {
                return;
            }

            if (!rubPositions.ContainsKey(beRubed.chargeComponent.GetInstanceID()))
            {
                Vector3 r = rub.chargeComponent.transform.position - beRubed.chargeComponent.transform.position;
                // Adding r.y times down removes the vertical component, so (1, 2, 3) becomes (1,
                // 0, 3) and only horizontal movement is compared.
                r += r.y * Vector3.down;
                // The first contact with a given object only records the offset and produces no
                // charge.
                rubPositions.Add(beRubed.chargeComponent.GetInstanceID(), r);
            }
            else
            {
                Vector3 r = rub.chargeComponent.transform.position - beRubed.chargeComponent.transform.position;
                r += r.y * Vector3.down;
                Vector3 last = rubPositions[beRubed.chargeComponent.GetInstanceID()];


                // 前后两次位置挪动的矢量不在同一个方向的时候，就说发生了一次摩擦
                // 因为物体是圆的，无论向哪个方向挪动一点距离，相对于摩擦物体的方向都不会是一个方向，
                // 这导致摩擦物体向某个方向进入摩擦物体的时候，依附了摩擦物体的电荷物体会和摩擦产生规律不一致
                if (Vector3.Angle(r, last) > 90)
                {
                    // Example: with a stored offset of (1, 0, 0) and a current one of (-1, 0,
                    // 0.5), the angle is above 90 degrees, so a rub counts. The new offset becomes
                    // the reference, and the next rub needs another reversal relative to it.
                    rubPositions[beRubed.chargeComponent.GetInstanceID()] = r;
                    // The absolute value is passed so that the sign of the produced charge comes
                    // only from each side's ChargeType in OnRub.
                    OnRub(rub, beRubed, Mathf.Abs(setting.onceRubProduceChargeQuantity));
                }
            }
        }


        /// <summary>
        /// Gives each side of a rub its charge through its ChargeTransferRole, multiplying the
        /// amount by the integer value of that side's ChargeType. Each side that allows transfer
        /// then rebalances its own touching group.
        /// </summary>
        protected void OnRub(ChargeTriggerComponent rub, ChargeTriggerComponent beRubed, float chargeQuantity)
        {
            if (rub.chargeComponent.ChargeTransferRole != null)
            {
                rub.chargeComponent.ChargeTransferRole.OnRub(
                    (int) rub.setting.chargeType * chargeQuantity
                );
                if (rub.setting.enableChargeTransfer)
                    rub.ReDistributionsCharge();
            }

            if (beRubed.chargeComponent.ChargeTransferRole != null)
            {
                beRubed.chargeComponent.ChargeTransferRole.OnRub(
                    (int) beRubed.setting.chargeType * chargeQuantity
                );
                if (beRubed.setting.enableChargeTransfer)
                    beRubed.ReDistributionsCharge();
            }
        }

        /// <summary>
        ///     对物体进行处理，具体逻辑是对接触的两个电荷进行电荷分配
        /// </summary>
        /// <param name="rub">进入的触发器</param>
        /// <param name="beRubed">辅触发器</param>
        protected void OnTouch(ChargeTriggerComponent rub, ChargeTriggerComponent beRubed)
        {
            // Both sides need a charge component, a transfer role and a setting, must be on the
            // same side and must both allow transfer; otherwise the contact changes nothing.
            if (rub.chargeComponent == null || beRubed.chargeComponent == null
                                            || rub.chargeComponent.ChargeTransferRole == null ||
                                            beRubed.chargeComponent.ChargeTransferRole == null
                                            || rub.setting == null || beRubed.setting == null)
            {
                return;
            }

            if (rub.setting.side != beRubed.setting.side)
            {
                return;
            }

            if (!rub.setting.enableChargeTransfer || !beRubed.setting.enableChargeTransfer)
            {
                return;
            }

            // 触碰地面的场合，电荷会流入地面，这里需要重新计算电荷量分布
            if (rub.Grounded || beRubed.Grounded)
            {
                // A grounded member drains the whole group reachable from this component to zero
                // instead of averaging its charge.
                ResetCalculateVars();
                FindTouchedTriggerable(this);
                ResetCalculateChargeQuantity(0, 0, 0, 0);
                ClearAllTouchChargeTriggerableSets();
            }
            else
                ReDistributionsCharge();
        }

        /// <summary>
        ///     设置ChargeQuantity的值,同时触发与之接触的物体电量重分布
        /// </summary>
        /// <param name="chargeQuantity"></param>
        public void SetChargeQuantity(float chargeQuantity)
        {
            // The setter clamps the value and may raise the change event before the group is
            // rebalanced.
            ChargeQuantity = chargeQuantity;
            ReDistributionsCharge();
        }


        /// <summary>
        ///     给物体设置电量，在当前电量的基础上增加参数的数量，
        ///     同时触发与之接触的物体电量重分布
        /// </summary>
        /// <param name="addedChargeQuantity"></param>
        public void AddChargeQuantity(float addedChargeQuantity)
        {
            // The sum is built on the already-clamped current value and clamped again; for
            // example, a Positive component with maximum 10 and current charge 8 stores 10 after
            // adding 5.
            ChargeQuantity += addedChargeQuantity;
            ReDistributionsCharge();
        }

        /// <summary>
        ///     设置物体的静电感应电量数量，forceNotify = false时会直接设置中间变量并不触发OnInductionChargeQuantityChange 事件,
        ///     可以用来修正感应位置
        /// </summary>
        /// <param name="inductionChargeQuantity"></param>
        /// <param name="nearPoint"></param>
        public void OnInductionCharge(float inductionChargeQuantity, Vector3 nearPoint, bool forceNotify = true)
        {
            // Silent path: the values are stored even when induction is disabled, and no event
            // fires.
            if (!forceNotify)
            {
                lastInductionChargeQuantity = inductionChargeQuantity;
                lastInductionChargeNearPoint = nearPoint;
            }
            else
            {
                // The notifying path honours CanBeInductionChargeByOthers, so a disabled component
                // keeps its previous induction state.
                if (!CanBeInductionChargeByOthers)
                {
                    return;
                }

                // 静电感应的电量数量大小和最近点没有变化时，不触发 OnInductionChargeQuantityChange 事件
                if (CalculateUtility.IsApproaching(inductionChargeQuantity,
                        lastInductionChargeQuantity,
                        0.0001f)
                    && CalculateUtility.IsApproachingVector3(nearPoint, lastInductionChargeNearPoint, 0.0001f))
                {
                    return;
                }

                // The stored values change only when an event would be sent, so later comparisons
                // are made against the last reported state.
                lastInductionChargeQuantity = inductionChargeQuantity;
                lastInductionChargeNearPoint = nearPoint;
                if (onInductionChargeQuantityChangeEvent != null)
                {
                    onInductionChargeQuantityChangeEvent.Invoke(index,
                        inductionChargeQuantity,
                        nearPoint);
                }
            }
        }

        /// <summary>
        /// 销毁本体时强制通知更新InductionChargeQuantity与InductionChargeNearPoint
        /// 业务相关：物体进离开器物体：通知物体感应清空，但是在器物体中的物体感应不变；所以在器物体中，强制通知清空
        /// </summary>
        /// <param name="inductionChargeQuantity"></param>
        /// <param name="nearPoint"></param>
        /// <param name="forceNotify"></param>
        public void ForceNotifyInductionCharge(float inductionChargeQuantity, Vector3 nearPoint, bool forceNotify = true)
        {
            // Makes the same comparison and update as the notifying path of OnInductionCharge, but
            // skips the CanBeInductionChargeByOthers check, so a zero can be pushed to a component
            // that no longer accepts induction.
            if (CalculateUtility.IsApproaching(inductionChargeQuantity,
                    lastInductionChargeQuantity,
                    0.0001f)
                && CalculateUtility.IsApproachingVector3(nearPoint, lastInductionChargeNearPoint, 0.0001f))
            {
                return;
            }

            lastInductionChargeQuantity = inductionChargeQuantity;
            lastInductionChargeNearPoint = nearPoint;
            if (onInductionChargeQuantityChangeEvent != null)
            {
                onInductionChargeQuantityChangeEvent.Invoke(index,
                    inductionChargeQuantity,
                    nearPoint);
            }
        }

        /// <summary>
        /// 将物体的静电感应属性清空
        /// </summary>
        public void ClearCharge()
        {
            // Induction state is dropped silently; the charge rebalance is deferred to the next
            // frame by the coroutine below.
            lastInductionChargeQuantity = 0f;
            lastInductionChargeNearPoint = Vector3.zero;
            StartCoroutine(NextFrameRedistributionCharge());
        }

        /// <summary>
        /// Waits one frame, then rebalances the group reachable from this component as it stands at
        /// that time.
        /// </summary>
        IEnumerator NextFrameRedistributionCharge()
        {
            yield return null;
            ReDistributionsCharge();
        }

        /// <summary>
        /// Drops the rub history and this component's own neighbour set. Unlike
        /// DestroyClearEnteredChargeTriggerComponent, it does not remove this component from other
        /// components' sets.
        /// </summary>
        public void WillDestroy()
        {
            //被销毁前做的工作可以放在这儿
            if (rubPositions != null)
            {
                rubPositions.Clear();
                rubPositions = null;
            }

            enteredTouchTriggerables.Clear();
        }

        public void CreateOverlapCheckersIfNeed()
        {
            // The checker is created once, for the LabObject layer and this transform; later calls
            // return early.
            if (overlapChecker != null) return;
            overlapChecker = OverlapCheckHelper.GenerateOverlapChecker(LayerUtility.GetLayerMask("LabObject"), transform);
        }
        /// <summary>
        ///     重新分配物体的电荷，这个函数挺耗时的，
        ///     有需求的话可以改为把能重分布的物体都放到一个列表里面,然后定时每帧n个物体去调用 较少消耗事件
        /// </summary>
        public void ReDistributionsCharge()
        {
            // Clearing first discards anything left in the shared lists by an earlier pass or by
            // the Side setter. Resetting the totals matters because PutIntoCalculate only adds to
            // them.
            ClearAllTouchChargeTriggerableSets();
            ResetCalculateVars();
            // When any member of the touching group is grounded, the whole group is cleared
            // through ResetCalculateChargeQuantity with zeros.
            FindTouchedTriggerable(this);
            if (allTouchedTriggerables.Exists(t => t.Grounded))
                ResetCalculateChargeQuantity(0, 0, 0, 0);
            else
                ChargeDistributions();
            // Clearing again leaves the static lists empty for the next caller, so they hold no
            // components between passes.
            ClearAllTouchChargeTriggerableSets();
        }

        // 找到直接或间接触碰当前ChargeTriggerComponent对象的所有物体背后的ChargeTriggerComponent对象集
        private void FindTouchedTriggerable(ChargeTriggerComponent t)
        {
            // Depth-first walk over enteredTouchTriggerables. If A touches B and B touches C, a
            // walk from A reaches all three, and the visited check stops a cycle such as A to B to
            // A. Totals go into this instance's fields because the recursion always runs on the
            // caller, not on the reached component.
            if (!allTouchedTriggerables.Contains(t))
            {
                // The starting component is counted without the nonconductor test that applies to
                // neighbours.
                PutIntoCalculate(t, ref effectiveCount, ref positiveTotal, ref negativeTotal, ref positiveAndNegativeTotal);
                if (t.enteredTouchTriggerables == null || t.enteredTouchTriggerables.Count <= 0)
                {
                    return;
                }

                foreach (var then in t.enteredTouchTriggerables)
                {

                    // Neighbours that are deactivated (activeSelf false) or disabled are skipped
                    // but stay in the set, so they rejoin the group once they are active again.
                    if (then.gameObject.activeSelf == false)
                        continue;
                    if (then.enabled == false)
                        continue;

                    // Sides are compared with the component that started the walk, not with t.
                    if (then.Side != Side)
                    {
                        continue;
                    }

                    // 如果直接遇上的是核心组件上挂载了Isolator塑料组件，就直接将触碰的组件加入到计算电荷分布的缓存里
                    // 不再计算更多
                    if (then.chargeComponent != null && then.chargeComponent.ObjectMaterial == EObjectMaterial.Nonconductor)
                    {
                        // PutIntoCalculate is called here without FindTouchedTriggerable's visited
                        // check; its own Contains checks keep a nonconductor reached by two paths
                        // from being counted twice.
                        PutIntoCalculate(then, ref effectiveCount, ref positiveTotal, ref negativeTotal, ref positiveAndNegativeTotal);
                    }
                    else
                        FindTouchedTriggerable(then);
                }
            }
        }


        /// <summary>
        /// Shares the net charge of the gathered group. With fewer than two counted members there
        /// is nothing to share. The sign of the net total decides which single-sign group is
        /// zeroed; the net amount is then split among the members that can hold that sign.
        /// </summary>
        private void ChargeDistributions()
        {
            if (effectiveCount < 2)
            {
                return;
            }

            // The net total mixes signs, so positive and negative charge cancel; for example, 5
            // and -2 give 3.
            var remnant = positiveTotal + negativeTotal + positiveAndNegativeTotal;
            // 总的数量为0时，将全部电荷数量设为0
            if (remnant == 0)
            {
                // Only an exact zero takes this path; a tiny non-zero net total is still
                // distributed.
                ResetCalculateChargeQuantity(0, 0, 0, 0);
                return;
            }

            // 总的数量大于0时，需要放弃所有负数量物体的电量，重新分配所有物品的电量，否则直接将负电量物体全部设为0
            if (remnant > 0)
            {
                // 必要的clear 
                for (var i = 0; i < negativeTriggerables.Count; i++)
                {
                    // The negative members' charge is already inside remnant, so zeroing them
                    // leaves the positive members to absorb the cancellation.
                    var ctc = negativeTriggerables[i];
                    ctc.chargeComponent.ChargeTransferRole.SetChargeQuantity(ctc, 0);
                }

                int fineCount;
                // fineCount counts the members that can hold positive charge; if there are none,
                // the zeroing above is all that happens.
                if ((fineCount = positiveTriggerables.Count + positiveAndNegativeTriggerables.Count +
                                 limitPositibeAndNegativeTriggerables.Count) == 0)
                {
                    return;
                }

                // Worked example: positives A = 1 and B = 5 plus one unlimited PositiveAndNegative
                // C = 0 give remnant 6, fineCount 3 and average 2.
                var average = remnant / fineCount;

                var remnant1 = remnant;

                // Ascending order handles the smallest holders first. A = 1 is at or below 2 and
                // keeps its charge, leaving 5 for 2 members, an average of 2.5. B = 5 is above
                // that and is set to 2.5, leaving 2.5 for 1 member.
                positiveTriggerables.Sort((x, y) => x.chargeQuantity.CompareTo(y.chargeQuantity));
                for (var i = 0; i < positiveTriggerables.Count; i++)
                {
                    var ctc = positiveTriggerables[i];
                    var cq = ctc.ChargeQuantity;
                    // A positive member is never raised here: it either keeps a lower charge or is
                    // cut to the running average, and each step re-divides what remains among the
                    // members left.
                    if (cq <= average)
                    {
                        remnant1 -= cq;
                        fineCount--;
                        if (fineCount > 0)
                        {
                            average = remnant1 / fineCount;
                        }
                    }
                    else
                    {
                        remnant1 -= average;
                        ctc.chargeComponent.ChargeTransferRole.SetChargeQuantity(ctc, average);
                        fineCount--;
                        if (fineCount > 0)
                        {
                            average = remnant1 / fineCount;
                        }
                    }
                }

                // Capped members are handled in order of rising cap. A member whose cap is below
                // the running average takes its cap with the average's sign, and the surplus
                // raises the average for the rest; for example, an average of 4 and a cap of 3
                // sets 3.
                if (limitPositibeAndNegativeTriggerables.Count > 0)
                {
                    limitPositibeAndNegativeTriggerables.Sort(
                        (x, y) => Mathf.Abs(x.setting.maxChargeQuantity).CompareTo(Mathf.Abs(y.setting.maxChargeQuantity)));
                    for (var j = 0; j < limitPositibeAndNegativeTriggerables.Count; j++)
                    {
                        var ctc = limitPositibeAndNegativeTriggerables[j];
                        if (Mathf.Abs(average) > Mathf.Abs(ctc.setting.maxChargeQuantity))
                        {
                            remnant1 -= Mathf.Sign(average) * Mathf.Abs(ctc.setting.maxChargeQuantity);
                            ctc.chargeComponent.ChargeTransferRole.SetChargeQuantity(ctc,
                                Mathf.Sign(average) * Mathf.Abs(ctc.setting.maxChargeQuantity));
                            fineCount--;
                            if (fineCount > 0)
                            {
                                average = remnant1 / fineCount;
                            }
                        }
                        else
                        {
                            remnant1 -= average;
                            ctc.chargeComponent.ChargeTransferRole.SetChargeQuantity(ctc, average);
                            fineCount--;
                            if (fineCount > 0)
                            {
                                average = remnant1 / fineCount;
                            }
                        }
                    }
                }


                // Whatever remains after the capped members goes equally to the unlimited ones. In
                // the example, C receives 2.5, so A, B and C hold 1, 2.5 and 2.5, still 6 in
                // total.
                if (positiveAndNegativeTriggerables.Count == 0)
                {
                    return;
                }

                var average1 = remnant1 / positiveAndNegativeTriggerables.Count;
                for (var i = 0; i < positiveAndNegativeTriggerables.Count; i++)
                {
                    var ctc = positiveAndNegativeTriggerables[i];
                    ctc.chargeComponent.ChargeTransferRole.SetChargeQuantity(ctc, average1);
                }
            }
            else
            {
                // 必要的clear 
                for (var i = 0; i < positiveTriggerables.Count; i++)
                {
                    // Mirror of the positive branch for a negative net total: positive members are
                    // zeroed and the negative amount is shared.
                    var ctc = positiveTriggerables[i];
                    ctc.chargeComponent.ChargeTransferRole.SetChargeQuantity(ctc, 0);
                }

                int fineCount;
                if ((fineCount = negativeTriggerables.Count + positiveAndNegativeTriggerables.Count +
                                 limitPositibeAndNegativeTriggerables.Count) == 0)
                {
                    return;
                }

                var average = remnant / fineCount;
                var remnant1 = remnant;
                if (negativeTriggerables.Count > 0)
                {
                    // Descending order puts the values nearest zero first, such as -1 before -5,
                    // so members smaller in magnitude than the running average keep their charge,
                    // as the ascending sort does in the positive branch.
                    negativeTriggerables.Sort((x, y) => y.chargeQuantity.CompareTo(x.chargeQuantity));
                    for (var i = 0; i < negativeTriggerables.Count; i++)
                    {
                        var ctc = negativeTriggerables[i];
                        var cq = ctc.ChargeQuantity;
                        if (Mathf.Abs(cq) <= Mathf.Abs(average))
                        {
                            remnant1 -= cq;
                            fineCount--;
                            if (fineCount > 0)
                            {
                                average = remnant1 / fineCount;
                            }
                        }
                        else
                        {
                            remnant1 -= average;
                            ctc.chargeComponent.ChargeTransferRole.SetChargeQuantity(ctc, average);
                            fineCount--;
                            if (fineCount > 0)
                            {
                                average = remnant1 / fineCount;
                            }
                        }
                    }
                }
                // Capped PositiveAndNegative members follow the same cap rule as in the positive
                // branch, here with a negative average.
                if (limitPositibeAndNegativeTriggerables.Count > 0)
                {
                    limitPositibeAndNegativeTriggerables.Sort(
                        (x, y) => Mathf.Abs(x.setting.maxChargeQuantity).CompareTo(Mathf.Abs(y.setting.maxChargeQuantity)));
                    for (var j = 0; j < limitPositibeAndNegativeTriggerables.Count; j++)
                    {
                        var ctc = limitPositibeAndNegativeTriggerables[j];
                        if (Mathf.Abs(average) > Mathf.Abs(ctc.setting.maxChargeQuantity))
                        {
                            remnant1 -= Mathf.Sign(average) * Mathf.Abs(ctc.setting.maxChargeQuantity);
                            ctc.chargeComponent.ChargeTransferRole.SetChargeQuantity(ctc,
                                Mathf.Sign(average) * Mathf.Abs(ctc.setting.maxChargeQuantity));
                            fineCount--;
                            if (fineCount > 0)
                            {
                                average = remnant1 / fineCount;
                            }
                        }
                        else
                        {
                            remnant1 -= average;
                            ctc.chargeComponent.ChargeTransferRole.SetChargeQuantity(ctc, average);
                            fineCount--;
                            if (fineCount > 0)
                            {
                                average = remnant1 / fineCount;
                            }
                        }
                    }
                }

                if (positiveAndNegativeTriggerables.Count == 0)
                {
                    return;
                }


                // Unlimited PositiveAndNegative members split the remaining negative amount
                // equally.
                var average1 = remnant1 / positiveAndNegativeTriggerables.Count;
                for (var i = 0; i < positiveAndNegativeTriggerables.Count; i++)
                {
                    var ctc = positiveAndNegativeTriggerables[i];
                    ctc.chargeComponent.ChargeTransferRole.SetChargeQuantity(ctc, average1);
                }
            }
        }

        /// <summary>
        /// 将一个ChargeTriggerComponent分拣到正负或者中性物体的背后的ChargeTriggerComponent对象列表，
        /// 同时累加这些物体电荷的接收电量。这个方法之外的代码中，
        /// 会根据这些值，计算每个物体重新分发的电荷量之后,将电荷值赋给它们.电荷计算集中计算唯一一次.
        /// </summary>
        /// <param name="tct">传入的物体的ChargeTriggerComponent</param>
        /// <param name="count">可计算电荷值的单位的数量，计数用引用的形式</param>
        /// <param name="posiviveTotal"></param>
        /// <param name="negativeTotal"></param>
        /// <param name="positiveAndNegativeTotal"></param>
        private void PutIntoCalculate(ChargeTriggerComponent tct, ref int count, ref float posiviveTotal,
            ref float negativeTotal, ref float positiveAndNegativeTotal)
        {
            // Every reached component is recorded as visited, even if it ends up in none of the
            // lists below.
            if (!allTouchedTriggerables.Contains(tct))
            {
                allTouchedTriggerables.Add(tct);
            }

            switch (tct.setting.chargeType)
            {
                case ChargeType.Positive:
                    // Positive and Negative members with approximately zero transferable charge
                    // are neither listed nor counted, so they keep their state and do not lower
                    // the average.
                    float pcq = tct.chargeComponent.ChargeTransferRole.GetTotalTransferableChargeQuantity(tct);
                    if (Mathf.Approximately(pcq, 0))
                    {
                        break;
                    }

                    // The Contains check keeps a component from being counted twice when more than
                    // one path reaches it.
                    if (!positiveTriggerables.Contains(tct))
                    {
                        posiviveTotal += pcq;
                        positiveTriggerables.Add(tct);
                        count++;
                    }

                    break;
                case ChargeType.Negative:
                    float ncq = tct.chargeComponent.ChargeTransferRole.GetTotalTransferableChargeQuantity(tct);
                    if (Mathf.Approximately(ncq, 0))
                    {
                        break;
                    }

                    if (!negativeTriggerables.Contains(tct))
                    {
                        negativeTotal += ncq;
                        negativeTriggerables.Add(tct);
                        count++;
                    }

                    break;
                // PositiveAndNegative members are counted even with zero charge. An infinite cap
                // places them in the unlimited list, and a finite cap places them in the capped
                // list.
                case ChargeType.PositiveAndNegative:
                    if (positiveAndNegativeTriggerables.Contains(tct)
                        || limitPositibeAndNegativeTriggerables.Contains(tct))
                    {
                        break;
                    }

                    if (float.IsInfinity(tct.setting.maxChargeQuantity))
                    {
                        positiveAndNegativeTotal +=
                            tct.chargeComponent.ChargeTransferRole.GetTotalTransferableChargeQuantity(tct);
                        positiveAndNegativeTriggerables.Add(tct);
                        count++;
                    }
                    else
                    {
                        positiveAndNegativeTotal +=
                            tct.chargeComponent.ChargeTransferRole.GetTotalTransferableChargeQuantity(tct);
                        limitPositibeAndNegativeTriggerables.Add(tct);
                        count++;
                    }

                    break;
            }
        }

        /// <summary>
        /// Pushes fixed values onto the gathered group; every caller in this class passes zeros.
        /// </summary>
        private void ResetCalculateChargeQuantity(float positive, float negative, float limitedPositiveAndNegative,
            float positiveAndNegative)
        {
            if (positiveTriggerables.Count > 0)
            {
                // 没有软件开关限制电荷量时，0为起点，不允许给小于0的电荷值
                if (positive >= 0)
                {
                    // 因为电荷值会中转由ChargeComponent的一个工具类负责保存(ChargeQuantity)
                    // 一些例如充电之类的过程类保存会影响在ChargeComponent中保存的位，所以在刷新时
                    // 只降低那些低于刷新所需的物体的设置，以免其他有特殊过程的物体丢失数据
                    foreach (var ctc in positiveTriggerables)
                    {

                        var cq = ctc.chargeComponent.ChargeTransferRole.GetTotalTransferableChargeQuantity(ctc);
                        // Single-sign members are only ever lowered: a member already at or below
                        // the target magnitude is skipped, so with a target of 0 only members that
                        // hold charge are written.
                        if (Mathf.Abs(cq) <= Mathf.Abs(positive))
                        {
                            continue;
                        }

                        ctc.chargeComponent.ChargeTransferRole.SetChargeQuantity(ctc, positive);
                    }
                }
            }
            
            if (negativeTriggerables.Count > 0)
            {
                // 没有软件开关限制电荷量时，0为终点，不允许给大于0的电荷值
                if (negative <= 0)
                {
                    foreach (var ctc in negativeTriggerables)
                    {

                        // Negative members follow the same lowering rule as positive members, by
                        // magnitude.
                        var cq = ctc.chargeComponent.ChargeTransferRole.GetTotalTransferableChargeQuantity(ctc); 
                        if (Mathf.Abs(cq) <= Mathf.Abs(negative))
                        {
                            continue;
                        }

                        ctc.chargeComponent.ChargeTransferRole.SetChargeQuantity(ctc, negative);
                    }
                }
            }

            // Both PositiveAndNegative lists are written unconditionally, whatever their current
            // charge.
            if (limitPositibeAndNegativeTriggerables.Count > 0)
            {
                foreach (var ctc in limitPositibeAndNegativeTriggerables)
                {
                    ctc.chargeComponent.ChargeTransferRole.SetChargeQuantity(ctc, limitedPositiveAndNegative);
                }
            }

            if (positiveAndNegativeTriggerables.Count > 0)
            {
                foreach (var ctc in positiveAndNegativeTriggerables)
                {
                    ctc.chargeComponent.ChargeTransferRole.SetChargeQuantity(ctc, positiveAndNegative);
                }
            }
        }

        /// <summary>
        /// Empties all the static lists; the totals are left to ResetCalculateVars.
        /// </summary>
        private void ClearAllTouchChargeTriggerableSets()
        {
            // 清空，下次重新分配
            allTouchedTriggerables.Clear();
            positiveTriggerables.Clear();
            negativeTriggerables.Clear();
            positiveAndNegativeTriggerables.Clear();
            limitPositibeAndNegativeTriggerables.Clear();
        }

        private void ResetCalculateVars()
        {
            positiveTotal = 0f;
            negativeTotal = 0f;
            positiveAndNegativeTotal = 0f;
            effectiveCount = 0;
        }

        /// <summary>
        /// Registers this component under its instance ID; InstanceID stays 0 until Start runs.
        /// Dictionary.Add throws if the key is already present.
        /// </summary>
        private void Start()
        {
            InstanceID = GetInstanceID();
            allTriggerComponents.Add(InstanceID,this);
        }

        /// <summary>
        /// Unregisters this component and empties the shared lists. The lists are static, so this
        /// also drops entries gathered by other instances.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            allTriggerComponents.Remove(InstanceID);
            ClearAllTouchChargeTriggerableSets();
        }

        /// <summary>
        /// 根据实例Id返回ChargeTriggerComponent
        /// </summary>
        /// <param name="instanceId"></param>
        /// <returns>可能为Null</returns>
        public static ChargeTriggerComponent GetChargeTriggerComponent(int instanceId)
        {
            // Returns null when the ID is not registered, for example before Start has run or
            // after OnDestroy.
            ChargeTriggerComponent result = null;
            allTriggerComponents.TryGetValue(instanceId, out result);
            return result;
        }
        /// <summary>
        /// 销毁本体物体时，如果本体物体处于进入状态，将会移除其他物体对象里该对象的引用
        /// </summary>
        public void DestroyClearEnteredChargeTriggerComponent()
        {
            // Removes this component from the set of every component it entered, then empties its
            // own set.
            if (enteredTouchTriggerables.Count<1)
                return;
            foreach (var ctc in enteredTouchTriggerables)
            {
                ctc.RemoveEnteredChargeTriggerComponent(this);
            }
            enteredTouchTriggerables.Clear();
        }
        /// <summary>
        /// 删除已经进入过的
        /// </summary>
        /// <param name="ctc"></param>
        public void RemoveEnteredChargeTriggerComponent(ChargeTriggerComponent ctc)
        {
            enteredTouchTriggerables.Remove(ctc);
        }
        /// <inheritdoc />
        /// <summary>
        ///     用于挂载在某个物体上，描述当前的电荷物体所能产生的触发相关属性
        /// </summary>
        public class TriggerableSetting
        {
            /// <summary>
            ///     是否需要加刚体
            /// </summary>
            public bool needAddRigidbody;

            /// <summary>
            ///     电荷类型：正负还是中性
            /// </summary>
            public ChargeType chargeType;

            /// <summary>
            ///     电荷最大数量
            /// </summary>
            public float maxChargeQuantity;

            /// <summary>
            ///     是否会产生静电感应
            /// </summary>
            public bool effectForOthersInduction;

            /// <summary>
            ///     实体是否可以进行静电感应
            /// </summary>
            public bool canBeInductionChargeByOthers;
            
            /// <summary>
            /// Compared between components in OnTouch and in the group walk; only components with
            /// equal sides exchange charge.
            /// </summary>
            public ESide side;

            /// <summary>
            ///     是否需要产生正负电荷传导
            /// </summary>
            public bool enableChargeTransfer;

            /// <summary>
            ///     是否接地。记录了物体是这否接地；如果为true，物品得电量就是0。
            /// </summary>
            public bool grounded;

            /// <summary>
            /// 是否可以根据摩擦产生电荷
            /// </summary>
            public bool enableRub;

            /// <summary>
            /// 产生摩擦时可以产生电荷的物体的LabObjType
            /// </summary>
            public int rubMatchLabObjType;

            /// <summary>
            /// 正确匹配后每次摩擦产生的电荷量
            /// </summary>
            public float onceRubProduceChargeQuantity;

            /// <summary>
            /// 感应范围的起始距离
            /// </summary>
            public float takeEffectExtends;

            /// <summary>
            /// The defaults describe an unlimited PositiveAndNegative component that adds a
            /// rigidbody, takes part in induction and transfer, is not grounded and cannot rub.
            /// </summary>
            public TriggerableSetting(
                bool needAddRigidbody = true,
                ChargeType chargeType = ChargeType.PositiveAndNegative,
                float maxChargeQuantity = float.PositiveInfinity,
                bool effectForOthersInduction = true,
                bool canBeInductionChargeByOthers = true,
                ESide side = ESide.OutSide,
                bool enableChargeTransfer = true,
                bool grounded = false,
                bool enableRub = false,
                int rubMatchLabObjType = 16777215,
                float onceRubProduceChargeQuantity = 2f,
                float takeEffectExtends = 0.003f)
            {
                this.needAddRigidbody = needAddRigidbody;
                this.chargeType = chargeType;
                this.maxChargeQuantity = maxChargeQuantity;
                this.effectForOthersInduction = effectForOthersInduction;
                this.canBeInductionChargeByOthers = canBeInductionChargeByOthers;
                this.side = side;
                this.enableChargeTransfer = enableChargeTransfer;
                this.grounded = grounded;
                this.enableRub = enableRub;
                this.rubMatchLabObjType = rubMatchLabObjType;
                this.onceRubProduceChargeQuantity = onceRubProduceChargeQuantity;
                this.takeEffectExtends = takeEffectExtends;
            }
        }
    }
}

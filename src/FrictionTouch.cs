/*
 * Detects rubbing between this object and touching FrictionInfo objects through trigger events. It
 * reports begin, ongoing and end both through its own callbacks and through the partner's
 * callbacks. Each partner has an entry in a set of parallel dictionaries keyed by its
 * FrictionInfo: OnTriggerEnter adds all the entries, OnTriggerStay updates them in the chosen
 * mode, and the CoDetectctExit coroutine removes them once the partner has gone more than 5 frames
 * without a Stay update. All movement is measured from this object's own position, not the
 * partner's. InitFriction should run first to set the thresholds and give this object the
 * Rigidbody that trigger events need.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;
namespace VLabGeneralAbility
{
    public class FrictionTouch : MonoBehaviour
    {
        /// <summary>
        /// 摩擦
        /// </summary>
        private Vector3 preVection;
        //每个摩擦对象上一次采样的位置
        private Dictionary<FrictionInfo, Vector3> preVectionList = new Dictionary<FrictionInfo, Vector3>();
        //开始摩擦
        private Action<ulong, string, string> OnBenginFriction;
        //摩擦
        private Action<ulong, string, string> OnFriction;
        //结束摩擦
        private Action<ulong, string, string> OnEndFriction;

        private ulong EntityID;
        private string Path;
        /// <summary>
        /// Holds the frame of each partner's last Stay update, and its keys are the set of tracked
        /// partners. The coroutine drops any partner whose frame is more than 5 frames old.
        /// </summary>
        private Dictionary<FrictionInfo, int> list = new Dictionary<FrictionInfo, int>();
        //上一次判定的帧
        private Dictionary<FrictionInfo, int> prelist = new Dictionary<FrictionInfo, int>();
        //摩擦向量
        private Dictionary<FrictionInfo, Vector3> dict = new Dictionary<FrictionInfo, Vector3>();
        //摩擦行为   0表示未摩擦，1表示正在摩擦
        private Dictionary<FrictionInfo, int> action = new Dictionary<FrictionInfo, int>();
        //摩擦力度,达到Count表示摩擦
        private Dictionary<FrictionInfo, int> frictionCount = new Dictionary<FrictionInfo, int>();
        //上次摩擦计数重置的帧
        private Dictionary<FrictionInfo, int> poslist = new Dictionary<FrictionInfo, int>();
        //滑动的初始位置
        private Dictionary<FrictionInfo, Vector3> frictionEnterPos = new Dictionary<FrictionInfo, Vector3>();
        //滑动的位置偏移
        private Dictionary<FrictionInfo, float> frictionDistance = new Dictionary<FrictionInfo, float>();
        //0表示不动,1表示距离初始位置远了,-1表示距离初始位置近了
        private Dictionary<FrictionInfo, int> frictionPostionOffect = new Dictionary<FrictionInfo, int>();
        //滑动位置发生变化的帧数
        private Dictionary<FrictionInfo, int> frictionFrameCount = new Dictionary<FrictionInfo, int>();
        //待移除的列表
        private List<FrictionInfo> remove = new List<FrictionInfo>();
        /// <summary>
        /// True while CoDetectctExit is looping, so OnTriggerEnter starts at most one copy.
        /// </summary>
        private bool isRuning = false;
        //摩擦计数
        private int Count = 2;
        //超时时间(帧)
        private float finishtime = (float)30 * 6;
        //初始化摩擦检测
        public void InitFriction(ulong entityID,string path, float time, int number)
        {
            // The time argument is multiplied by 60 and compared with frame differences, so a time
            // of 3 allows 180 frames between counter resets. The number argument becomes the count
            // of reversals needed.
            finishtime = time * 60;
            Count = number;
            EntityID = entityID;
            Path = path;

            //移除关联的
            for (int i = removeCom.Count - 1; i >= 0; i--)
            {
                // Components listed in removeCom are destroyed at once. Children go through
                // Destroy, which Unity defers to the end of the frame, so childCount is unchanged
                // right after the loop.
                DestroyImmediate(removeCom[i]);
            }
            removeCom.Clear();
            //移除孩子
            for (int i = transform.childCount - 1; i >= 0; i--)
            {
                Destroy(transform.GetChild(i).gameObject);
            }
            //没有刚体则添加
            if (gameObject.GetComponent<Rigidbody>() == null)
            {
                // Unity sends trigger messages only when a Rigidbody is involved. This one is
                // kinematic, has no gravity and is frozen, so it follows transform moves without
                // being pushed by physics. An existing Rigidbody is left as it is.
                Rigidbody rigibody = gameObject.AddComponent<Rigidbody>();
                rigibody.collisionDetectionMode = CollisionDetectionMode.Continuous;
                rigibody.interpolation = RigidbodyInterpolation.None;
                rigibody.useGravity = false;
                rigibody.isKinematic = true;
                rigibody.constraints = RigidbodyConstraints.FreezeAll;
            }
        }
        //检测摩擦模式
        private int FrictionMode = 1;
        /// <summary>
        /// 检测摩擦模式
        /// </summary>
        /// <param name="mode">0表示往复摩擦，1表示滑动摩擦</param>
        public void SetFrictionMode(int mode)
        {
            // Any value other than 0 or 1 makes OnTriggerStay skip detection, so partners are
            // never refreshed and are dropped after 5 frames.
            this.FrictionMode = mode;
        }
        /// <summary>
        /// 输入摩擦中的响应
        /// </summary>
        /// <param name="firction"></param>
        public void SetOnFriction(Action<ulong, string, string> firction)
        {
            this.OnFriction = firction;
        }
        /// <summary>
        /// 输入开始摩擦的响应
        /// </summary>
        /// <param name="firction"></param>
        public void SetOnBenginFriction(Action<ulong, string, string> firction)
        {
            this.OnBenginFriction = firction;
        }
        /// <summary>
        /// 输入结束摩擦的响应
        /// </summary>
        /// <param name="firction"></param>
        public void SetOnEndFriction(Action<ulong, string, string> firction)
        {
            this.OnEndFriction = firction;
        }

        //检测摩擦行为，先设置范围
        private void OnTriggerEnter(Collider collision)
        {
            // Unlike OnTriggerStay, this does not check the tag, so any FrictionInfo is tracked. A
            // partner that is already tracked, such as one entering with a second collider, is
            // ignored.
            FrictionInfo col = collision.gameObject.GetComponent<FrictionInfo>();
            if (col == null)
            {
                return;
            }
            if (!list.ContainsKey(col))
            {
                list.Add(col, Time.frameCount);
                prelist.Add(col, Time.frameCount);
                action.Add(col, 0);
                poslist.Add(col, Time.frameCount);
                dict.Add(col, Vector3.zero);
                frictionCount.Add(col, 0);

                // The entry position is this object's own current position, so the starting
                // distance stored next is always 0.
                frictionEnterPos.Add(col, transform.position);
                frictionDistance.Add(col, Vector3.Distance(frictionEnterPos[col], transform.position));
                frictionPostionOffect.Add(col, 0);
                frictionFrameCount.Add(col, Time.frameCount);

                //如果没有开启就开启
                if (!isRuning)
                {
                    // StartCoroutine runs the coroutine up to its first yield right away, so
                    // isRuning is already true before any other trigger arrives.
                    StartCoroutine(CoDetectctExit());
                }
                // Each partner keeps its own previous sample position.
                preVection = transform.position;
                preVectionList.Add(col, transform.position);
            }
        }
        /// <summary>
        /// 检测物体是否摩擦了，摩擦就触发摩擦函数
        /// </summary>
        /// <param name="collision"></param>
        private void OnTriggerStay(Collider collision)
        {
            // Partners without the tag set by FrictionInfo.InitFrictionInfo are skipped here.
            // Because they are never refreshed, the coroutine later drops them.
            if (!collision.CompareTag("GeneralAbilityContant"))
            {
                return;
            }
            FrictionInfo col = collision.gameObject.GetComponent<FrictionInfo>();
            if (col == null)
            {
                return;

            }
            //根据设置选择摩擦检测机制
            switch (FrictionMode)
            {
                //往复摩擦
                case 0:
                    FrictionPingPong(col);
                    break;
                //滑动摩擦
                case 1:
                    FrictionSilder(col);
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Counts reversals in this object's direction between samples taken more than 30 frames
        /// apart. A sample with no movement resets the count and ends active rubbing. A sample
        /// whose displacement makes an angle over 90 degrees with the previous displacement counts
        /// as one reversal. Vector3.Angle returns 0 when either vector is zero, so neither the
        /// first sample after entry nor a still sample ever counts.
        /// </summary>
        private void FrictionPingPong(FrictionInfo col)
        {
            if (list.ContainsKey(col))
            {
                list[col] = Time.frameCount;
                if (list[col] - prelist[col] > 30)
                {
                    prelist[col] = list[col];
                    //静止为运动停止
                    if (Vector3.Distance(preVectionList[col], transform.position) == 0)
                    {
                        //静止为运动停止
                        frictionCount[col] = 0;
                        poslist[col] = list[col];
                        //停止摩擦
                        if (action[col] == 1)
                        {
                            action[col] = 0;
                            OnEndFriction?.Invoke(col.EntityID, col.Path, Path);
                            col.OnEndByFriction?.Invoke(EntityID, Path, col.Path);
                        }
                    }
                    //如果当前移动方向与上次相反,那么就计数摩擦
                    Vector3 vection = transform.position - preVectionList[col];
                    if (Vector3.Angle(vection, dict[col]) > 90)
                    {
                        frictionCount[col] = frictionCount[col] + 1;
                        // When the count reaches Count, rubbing begins or continues if the
                        // reversals came within finishtime frames of the last reset, and otherwise
                        // it ends. Either way, the count and the reset frame start over. For
                        // example, with Count 2 and finishtime 180, an entry at frame 100 and
                        // reversals sampled at frames 162 and 193 give 93 frames, so rubbing
                        // begins.
                        if (frictionCount[col] == Count)
                        {
                            if (list[col] - poslist[col] <= finishtime)
                            {
                                if (action[col] == 0)
                                {
                                    action[col] = 1;
                                    OnBenginFriction?.Invoke(col.EntityID, col.Path, Path);
                                    col.OnBenginByFriction?.Invoke(EntityID, Path, col.Path);
                                }
                                else if (action[col] == 1)
                                {
                                    OnFriction?.Invoke(col.EntityID, col.Path, Path);
                                    col.OnByFriction?.Invoke(EntityID, Path, col.Path);
                                }

                            }
                            else
                            {
                                if (action[col] == 1)
                                {
                                    action[col] = 0;
                                    OnEndFriction?.Invoke(col.EntityID, col.Path, Path);
                                    col.OnEndByFriction?.Invoke(EntityID, Path, col.Path);
                                }
                            }
                            //重置
                            frictionCount[col] = 0;
                            poslist[col] = list[col];
                        }

                    }
                    //记录本次移动向量
                    dict[col] = transform.position - preVectionList[col];
                    preVectionList[col] = transform.position;
                }
            }
        }
        /// <summary>
        /// Tracks this object's distance from where the partner entered and fires when the motion
        /// switches between moving away and moving closer. Continued motion in one direction fires
        /// only once. The first switch begins rubbing, and later switches report it as ongoing. For
        /// example, entering at distance 0 and moving to 1 begins, moving on to 2 fires nothing,
        /// and coming back to 1.5 fires OnFriction.
        /// </summary>
        private void FrictionSilder(FrictionInfo col)
        {
            if (list.ContainsKey(col))
            {
                list[col] = Time.frameCount;
                prelist[col] = list[col];

                // frictionDistance holds the distance at the last change, not the largest
                // distance, so each comparison is against the previous recorded position.
                if (Vector3.Distance(frictionEnterPos[col], transform.position) > frictionDistance[col])
                {//远离初始位置
                    frictionFrameCount[col] = Time.frameCount;
                    frictionDistance[col] = Vector3.Distance(frictionEnterPos[col], transform.position);
                    //避免多次执行
                    if (frictionPostionOffect[col] <= 0)
                    {
                        frictionPostionOffect[col] = 1;
                        //如果是第一次执行
                        if (action[col] == 0)
                        {
                            action[col] = 1;
                            OnBenginFriction?.Invoke(col.EntityID, col.Path, Path);
                            col.OnBenginByFriction?.Invoke(EntityID, Path, col.Path);
                        }
                        //如果不是第一次执行
                        else if (action[col] == 1)
                        {
                            OnFriction?.Invoke(col.EntityID, col.Path, Path);
                            col.OnByFriction?.Invoke(EntityID, Path, col.Path);
                        }
                    }

                }
                else if (Vector3.Distance(frictionEnterPos[col], transform.position) < frictionDistance[col])
                {//靠近初始位置
                    frictionFrameCount[col] = Time.frameCount;
                    frictionDistance[col] = Vector3.Distance(frictionEnterPos[col], transform.position);
                    //避免多次执行
                    if (frictionPostionOffect[col] >= 0)
                    {
                        frictionPostionOffect[col] = -1;
                        //如果是第一次执行
                        if (action[col] == 0)
                        {
                            action[col] = 1;
                            OnBenginFriction?.Invoke(col.EntityID, col.Path, Path);
                            col.OnBenginByFriction?.Invoke(EntityID, Path, col.Path);
                        }
                        //如果不是第一次执行
                        else if (action[col] == 1)
                        {
                            OnFriction?.Invoke(col.EntityID, col.Path, Path);
                            col.OnByFriction?.Invoke(EntityID, Path, col.Path);
                        }
                    }

                }
                else if (Vector3.Distance(frictionEnterPos[col], transform.position) == frictionDistance[col])
                {//检测执行时间，超过60帧，表示停止了，则在之后执行了就是第一次执行

                    // After more than 60 frames with no change, the direction flag returns to 0
                    // and active rubbing ends. The next movement in either direction then begins
                    // rubbing again.
                    if (Time.frameCount - frictionFrameCount[col] > 60)
                    {
                        //停止超过60帧，结束摩擦
                        frictionPostionOffect[col] = 0;
                        frictionDistance[col] = Vector3.Distance(frictionEnterPos[col], transform.position);
                        if (action[col] == 1)
                        {
                            action[col] = 0;
                            OnEndFriction?.Invoke(col.EntityID, col.Path, Path);
                            col.OnEndByFriction?.Invoke(EntityID, Path, col.Path);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 检测退出碰撞
        /// </summary>
        /// <returns></returns>
        private IEnumerator CoDetectctExit()
        {
            // Runs once per frame while any partner is tracked. Stale partners are collected into
            // remove first, because removing from list while enumerating it would throw. Each
            // removed partner loses its entry in every dictionary, and a partner that is still
            // rubbing gets the end callbacks on both sides.
            while (list.Count > 0)
            {
                isRuning = true;
                remove.Clear();
                //检查超过5帧没有触发，从开始摩擦的物体中移除
                foreach (var key in list)
                {
                    if (Time.frameCount - list[key.Key] > 5)
                    {
                        remove.Add(key.Key);
                    }
                }
                for (int i = 0; i < remove.Count; i++)
                {
                    //开始摩擦物体列表中移除
                    if (list.ContainsKey(remove[i])) list.Remove(remove[i]);
                    if (prelist.ContainsKey(remove[i])) prelist.Remove(remove[i]);
                    if (preVectionList.ContainsKey(remove[i])) preVectionList.Remove(remove[i]);
                    if (action.ContainsKey(remove[i]))
                    {
                        //如果摩擦状态还在摩擦，那么摩擦突然结束了
                        if (action[remove[i]] == 1)
                        {
                            OnEndFriction?.Invoke(remove[i].EntityID, remove[i].Path, Path);
                            remove[i].OnEndByFriction?.Invoke(EntityID, Path, remove[i].Path);
                        }
                        action.Remove(remove[i]);
                    }
                    if (dict.ContainsKey(remove[i])) dict.Remove(remove[i]);
                    if (poslist.ContainsKey(remove[i])) poslist.Remove(remove[i]);
                    if (frictionCount.ContainsKey(remove[i])) frictionCount.Remove(remove[i]);


                    //检测滑动
                    if (frictionEnterPos.ContainsKey(remove[i])) frictionEnterPos.Remove(remove[i]);
                    if (frictionDistance.ContainsKey(remove[i])) frictionDistance.Remove(remove[i]);
                    if (frictionPostionOffect.ContainsKey(remove[i])) frictionPostionOffect.Remove(remove[i]);
                    if (frictionFrameCount.ContainsKey(remove[i])) frictionFrameCount.Remove(remove[i]);
                }
                yield return null;
            }
            // Reached when list empties, which lets the next OnTriggerEnter start a new coroutine.
            isRuning = false;
        }

        void OnDisable()
        {
            // Clearing isRuning lets OnTriggerEnter restart the coroutine, but only for a partner
            // that is not already in list. The per-partner dictionaries keep their entries.
            StopAllCoroutines();
            isRuning = false;
        }

        void OnDestroy()
        {
            StopAllCoroutines();
            isRuning = false;
        }

        /// <summary>
        /// InitFriction destroys these components immediately each time it runs.
        /// </summary>
        public List<Component> removeCom = new List<Component>();



    }
}

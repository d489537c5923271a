/*
 * Watches the CloseInfo targets in the static list and reports when this object comes within each
 * target's distance. Start and Update copy newly registered targets into closeList, each with
 * state 0 in action. Every rate frames, OnMoving measures the gap between the two colliders'
 * bounds and moves each target between state 0 (apart) and 1 (close). A change from 0 to 1 fires
 * the begin callbacks, staying at 1 fires the per-check callbacks, and a change from 1 to 0 fires
 * the end callbacks, each on this object and on the target. Init must run before the first check,
 * since OnMoving reads the collider it stores.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VLabGeneralAbility
{
    public class CloseTouch : MonoBehaviour
    {
        public Collider collider = null;
        public ulong entityID;
        public string path;
        public List<CloseInfo> closeList = new List<CloseInfo>();
        /// <summary>
        /// Per-target state, 0 for apart and 1 for close; every target added to closeList gets an
        /// entry here.
        /// </summary>
        private Dictionary<CloseInfo, int> action = new Dictionary<CloseInfo, int>();
        private int FrameCount = 0;
        private int FindCount = 0;
        /// <summary>
        /// Number of frames between checks; Update runs a check once more than this many frames
        /// have passed.
        /// </summary>
        private float rate = 10;

        /// <summary>
        /// 初始化碰撞体
        /// </summary>
        /// <param name="entityID"></param>
        /// <param name="path"></param>
        public void Init(ulong entityID, string path)
        {
            collider = transform.GetComponent<Collider>();
            this.entityID = entityID;
            this.path = path;
        }

        public System.Action<ulong, string> OnBenginClose;
        public System.Action<ulong, string> OnClose;
        public System.Action<ulong, string> OnEndClose;

        /// <summary>
        /// 设置接近节点开始接近的函数
        /// </summary>
        /// <param name="action"></param>
        public void SetOnBenginClose(System.Action<ulong, string> action)
        {
            OnBenginClose = action;
        }

        /// <summary>
        /// 设置接近节点接近的函数
        /// </summary>
        /// <param name="action"></param>
        public void SetOnClose(System.Action<ulong, string> action)
        {
            OnClose = action;
        }

        /// <summary>
        /// 设置接近节点结束接近的函数
        /// </summary>
        /// <param name="action"></param>
        public void SetOnEndClose(System.Action<ulong, string> action)
        {
            OnEndClose = action;
        }

        /// <summary>
        /// 检查频率
        /// </summary>
        /// <param name="rate"></param>
        public void SetRate(float rate)
        {
            this.rate = rate;
        }

        /// <summary>
        /// 延迟检查启动
        /// </summary>
        public void OnBeginMove()
        {
            // Adds targets not yet tracked, each starting at state 0, then drops entries whose
            // objects were destroyed, which compare equal to null in Unity.
            for (int i = 0; i < CloseInfo.CloseList.Count; i++)
            {
                if (CloseInfo.CloseList[i] == null)
                {
                    continue;
                }
                if (!closeList.Contains(CloseInfo.CloseList[i]))
                {
                    closeList.Add(CloseInfo.CloseList[i]);
                    action.Add(CloseInfo.CloseList[i], 0);
                }
            }
            for (int i = closeList.Count - 1; i >= 0; i--)
            {
                if (closeList[i] == null)
                {
                    closeList.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// 延迟后正常检查
        /// </summary>
        public void OnMoving()
        {
            if (closeList.Count == 0)//如果没有加入到CloseInfo.CloseList批检查列表中，即不需要进行相关检查操作
            {
                return;
            }
            
            for (int i = 0; i < closeList.Count; i++)
            {
                if (closeList[i] == null)
                {
                    continue;
                }
                var com = closeList[i].collider;
                // Measures the gap both ways between the two bounding boxes. closePoint is the
                // point on the target's box nearest this object's position, and otherSide is the
                // point on this box nearest that; myClosePoint and myOtherSide do the same from
                // the target's side. A point inside a box maps to itself, so overlapping boxes can
                // give a gap of 0.
                var closePoint = com.ClosestPointOnBounds(transform.position);
                var myClosePoint = collider.ClosestPointOnBounds(com.transform.position);
                var otherSide = collider.ClosestPointOnBounds(closePoint);
                var myOtherSide = com.ClosestPointOnBounds(myClosePoint);
                // The pair counts as in range only when the gap measured from the target side is
                // at most 0.01 more than the gap from this side; otherwise it is handled as apart.
                if (Vector3.Distance(closePoint, otherSide) - Vector3.Distance(myClosePoint, myOtherSide) <= 0.01f)
                {
                    // Example: with distance 0.5 and a gap of 0.3, the first check fires the begin
                    // callbacks and later checks fire OnClose and OnByClose. Once the gap reaches
                    // 0.5, the end callbacks fire once and the state returns to 0.
                    if (Vector3.Distance(closePoint, otherSide) < closeList[i].distance)
                    {
                        if (action[closeList[i]] == 0)
                        {
                            action[closeList[i]] = 1;
                            // This object's callbacks receive the target's ID and path, and the
                            // target's callbacks receive this object's.
                            OnBenginClose?.Invoke(closeList[i].entityID, closeList[i].path);
                            closeList[i].OnBeginByClose?.Invoke(entityID, path);
                        }
                        else if (action[closeList[i]] == 1)
                        {
                            OnClose?.Invoke(closeList[i].entityID, closeList[i].path);
                            closeList[i].OnByClose?.Invoke(entityID, path);
                        }
                    }
                    else
                    {
                        if (action[closeList[i]] == 1)
                        {
                            action[closeList[i]] = 0;
                            OnEndClose?.Invoke(closeList[i].entityID, closeList[i].path);
                            closeList[i].OnEndByClose?.Invoke(entityID, path);
                        }
                    }
                }
                else
                {
                    if (action[closeList[i]] == 1)
                    {
                        action[closeList[i]] = 0;
                        OnEndClose?.Invoke(closeList[i].entityID, closeList[i].path);
                        closeList[i].OnEndByClose?.Invoke(entityID, path);
                    }
                }
            }
        }

        private void Start()
        {
            OnBeginMove();
        }

        private void Update()
        {
            if (Time.frameCount - FindCount > 120)//延迟两秒进行第二次赋值检查
            {
                OnBeginMove();
            }
            // With rate 10 and FrameCount starting at 0, checks run at frames 11, 22, 33 and so
            // on.
            if (Time.frameCount - FrameCount > rate)
            {
                FrameCount = Time.frameCount;
                OnMoving();
            }
        }

        public void OnEndMove()
        {
        }
    }
}

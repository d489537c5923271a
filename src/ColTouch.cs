/*
 * Tracks trigger contacts between this object and ColInfo objects and turns Unity's trigger
 * messages into enter, stay and exit callbacks on both sides. OnTriggerEnter records each new
 * ColInfo in list with the current physics-step counter and starts CoDetectctExit. OnTriggerStay
 * refreshes that counter, and FixedUpdate advances it. Exit is not taken from OnTriggerExit but
 * inferred by the coroutine when a contact goes stale; OnDisable, OnDestroy and DestroyColInfo end
 * contacts early. Callbacks on this object receive the other object's ID and path, then this
 * object's path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace VLabGeneralAbility
{
    public class ColTouch : MonoBehaviour
    {
        public ulong EntityID = 0;
        public string Path = "";
        /// <summary>
        /// Scratch reference reused by both trigger handlers; it holds only the last ColInfo looked
        /// up.
        /// </summary>
        private ColInfo col = null;
        private Action<ulong, string, string> OnEnter;
        private Action<ulong, string, string> OnStay;
        private Action<ulong, string, string> OnExit;
        /// <summary>
        /// Components the caller lists for InitCollision to destroy immediately.
        /// </summary>
        public List<Component> removeCom = new List<Component>();
        private static object lockList = new object();
        /// <summary>
        /// Maps each touching ColInfo to the last physics step it was seen in a trigger callback.
        /// </summary>
        private Dictionary<ColInfo, int> list = new Dictionary<ColInfo, int>();
        private List<ColInfo> remove = new List<ColInfo>();
        /// <summary>
        /// Physics-step counter advanced in FixedUpdate; the stamps in list are compared against
        /// it.
        /// </summary>
        private int _CurrentFrameCount = 0;
        /// <summary>
        /// Set once the coroutine's loop has begun; it keeps a second loop from starting while one
        /// is running.
        /// </summary>
        private bool isRuning = false;

        /// <summary>
        /// 初始化碰撞体并设置刚体
        /// </summary>
        public void InitCollision()
        {
            // Listed components are destroyed at once. Children are destroyed with Destroy, which
            // completes at the end of the frame, so they still exist right after this call.
            for (int i = removeCom.Count - 1; i >= 0; i--)
            {
                GameObject.DestroyImmediate(removeCom[i]);
            }

            removeCom.Clear();
            for (int i = transform.childCount - 1; i >= 0; i--)
            {
                GameObject.Destroy((transform.GetChild(i)).gameObject);
            }


            // A kinematic Rigidbody without gravity, frozen on all axes, lets this object receive
            // trigger messages while its movement stays with its transform. An existing Rigidbody
            // is kept with its own settings.
            if (this.gameObject.GetComponent<Rigidbody>() == null)
            {
                Rigidbody rigid = this.gameObject.AddComponent<Rigidbody>();
                rigid.collisionDetectionMode = CollisionDetectionMode.Continuous;
                rigid.interpolation = RigidbodyInterpolation.None;
                rigid.useGravity = false;
                rigid.isKinematic = true;
                rigid.constraints = RigidbodyConstraints.FreezePositionX |
                                    RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ |
                                    RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ |
                                    RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
            }
        }

        /// <summary>
        /// 对单节点设置碰撞相关
        /// </summary>
        /// <param name="entityId"></param>
        /// <param name="path"></param>
        public void SetColInfo(ulong entityId, string path)
        {
            EntityID = entityId;
            Path = path;
        }

        /// <summary>
        /// 初始化碰撞假体的进入碰撞检查函数
        /// </summary>
        /// <param name="act"></param>
        public void SetEnterAction(Action<ulong, string, string> act)
        {
            OnEnter = act;
        }

        /// <summary>
        /// 设置碰撞检查函数
        /// </summary>
        /// <param name="act"></param>
        public void SetStayAction(Action<ulong, string, string> act)
        {
            OnStay = act;
        }

        /// <summary>
        /// 离开碰撞检查函数
        /// </summary>
        /// <param name="act"></param>
        public void SetExitAction(Action<ulong, string, string> act)
        {
            OnExit = act;
        }

        /// <summary>
        /// 清空所有碰撞相关的数据
        /// </summary>
        public void ClearAllData()
        {
            // Drops contacts without firing exit callbacks; the running loop then ends on its next
            // pass because list is empty.
            list.Clear();
        }

        void OnTriggerEnter(Collider collision)
        {
            // Unlike OnTriggerStay, there is no tag check here, so any ColInfo counts. A ColInfo
            // already in list fires nothing again.
            col = collision.gameObject.GetComponent<ColInfo>();
            if (col == null)
            {
                return;
            }
            if (!(list.ContainsKey(col)))
            {
                list.Add(col, _CurrentFrameCount);
                OnEnter?.Invoke(col.EntityID, col.Path, Path);
                col.OnEnter?.Invoke(EntityID, Path, col.Path);
                // StartCoroutine runs the loop until its first yield before returning, so isRuning
                // is already true and a second enter in the same step does not start a second
                // loop.
                if (!isRuning)
                {
                    StartCoroutine(CoDetectctExit());
                }
            }
        }

        void OnDisable()
        {
            // Stopping the coroutines ends the loop, so isRuning is reset to let the next enter
            // start a new one.
            StopAllCoroutines();
            isRuning = false;
            foreach (KeyValuePair<ColInfo, int> pair in list)
            {
                if (pair.Key != null)
                {
                    OnExit?.Invoke(pair.Key.EntityID, pair.Key.Path, Path);
                    pair.Key.OnExit?.Invoke(EntityID, Path, pair.Key.Path);
                }
            }

            list.Clear();
        }

        /// <summary>
        /// Fires the exit callbacks and clears the list now. When Unity later calls OnDestroy the
        /// list is empty, so no exit fires twice.
        /// </summary>
        public void WillDestroy()
        {
            OnDestroy();
        }

        /// <summary>
        /// 碰撞统一检查函数
        /// </summary>
        /// <param name="info"></param>
        public void DestroyColInfo(ColInfo info)
        {
            // Exit fires only if info is in list; Remove on a missing key does nothing.
            foreach (KeyValuePair<ColInfo, int> pair in list)
            {
                if (pair.Key == info)
                {
                    OnExit?.Invoke(pair.Key.EntityID, pair.Key.Path, Path);
                    pair.Key.OnExit?.Invoke(EntityID, Path, pair.Key.Path);
                    break;
                }
            }

            list.Remove(info);
        }

        void OnDestroy()
        {
            StopAllCoroutines();
            isRuning = false;
            foreach (KeyValuePair<ColInfo, int> pair in list)
            {
                if (pair.Key != null)
                {
                    OnExit?.Invoke(pair.Key.EntityID, pair.Key.Path, Path);
                    pair.Key.OnExit?.Invoke(EntityID, Path, pair.Key.Path);
                }
            }

            list.Clear();
        }

        void FixedUpdate()
        {
            // Counts physics steps, not rendered frames, so the staleness limit in CoDetectctExit
            // follows the fixed timestep.
            _CurrentFrameCount++;
        }

        void OnTriggerStay(Collider collision)
        {
            if (!(collision.CompareTag("GeneralAbilityContant")))
            {
                return;
            }

            col = collision.gameObject.GetComponent<ColInfo>();
            if (col == null)
            {
                return;
            }
            if (list.ContainsKey(col))
            {
                // Only contacts that have already entered are refreshed; stay events for an
                // unknown ColInfo are ignored.
                list[col] = _CurrentFrameCount;
                OnStay?.Invoke(col.EntityID, col.Path, Path);
                col.OnStay?.Invoke(EntityID, Path, col.Path);
            }
        }

        /// <summary>
        /// Exit is inferred from silence: a contact not refreshed for more than 5 physics steps is
        /// treated as ended. The loop stops itself when no contacts remain.
        /// </summary>
        IEnumerator CoDetectctExit()
        {
            while (list.Count > 0)
            {
                isRuning = true;
                remove.Clear();
                foreach (ColInfo key in list.Keys)
                {
                    // Example: a contact last refreshed at step 12 ends once the counter reaches
                    // 18, since 18 - 12 = 6 > 5. Stale keys are collected first because the
                    // dictionary cannot change while it is being enumerated.
                    if ((_CurrentFrameCount - list[key]) > 5)
                    {
                        remove.Add(key);
                    }
                }

                for (int i = 0; i < remove.Count; i++)
                {
                    if (remove[i] != null)
                    {
                        OnExit?.Invoke(remove[i].EntityID, remove[i].Path, Path);
                        remove[i].OnExit?.Invoke(EntityID, Path, remove[i].Path);
                        list.Remove(remove[i]);
                    }
                }

                // Checks once per rendered frame; the loop ends and isRuning is reset once list is
                // empty.
                yield return null;
            }

            isRuning = false;
        }
    }
}

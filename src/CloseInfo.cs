/*
 * Marks an object as a proximity target. Init records its collider, entity ID and path and adds it
 * once to a static list that CloseTouch instances copy from; OnDestroy takes it out again.
 * CloseTouch compares its gap to this object against distance. It calls the three callbacks here
 * with its own entity ID and path, while firing its own callbacks with this object's.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VLabGeneralAbility
{
    public class CloseInfo : MonoBehaviour
    {
        /// <summary>
        /// Gap threshold read by CloseTouch. A gap must be strictly below it, so with the default 0
        /// the target never counts as close.
        /// </summary>
        public float distance = 0;
        public Collider collider = null;
        public ulong entityID;
        public string path;
        public string type;
        /// <summary>
        /// Shared by every instance; an object on which Init is never called is never seen by
        /// CloseTouch.
        /// </summary>
        private static List<CloseInfo> closeList = new List<CloseInfo>();


        /// <summary>
        /// 接近检查队列
        /// </summary>
        public static List<CloseInfo> CloseList
        {
            get { return closeList; }
        }

        /// <summary>
        /// 初始化节点信息，包含图元id，路径
        /// </summary>
        /// <param name="entityID"></param>
        /// <param name="path"></param>
        public void Init(ulong entityID, string path)
        {
            collider = transform.GetComponent<Collider>();
            this.entityID = entityID;
            this.path = path;
            if (!closeList.Contains(this))
            {
                closeList.Add(this);
            }
        }

        void OnDestroy()
        {
            if (closeList.Contains(this))
            {
                closeList.Remove(this);
            }
        }

        public System.Action<ulong, string> OnBeginByClose;
        public System.Action<ulong, string> OnByClose;
        public System.Action<ulong, string> OnEndByClose;

        public void SetDistance(float dis)
        {
            distance = dis;
        }

        /// <summary>
        /// 绑定开始接近的函数，只触发一次
        /// </summary>
        /// <param name="action"></param>
        public void SetOnBeginByClose(System.Action<ulong, string> action)
        {
            OnBeginByClose = action;
        }

        /// <summary>
        /// 绑定接近的函数，持续触发
        /// </summary>
        /// <param name="action"></param>
        public void SetOnByClose(System.Action<ulong, string> action)
        {
            OnByClose = action;
        }

        /// <summary>
        /// 绑定结束接近的函数，只触发一次
        /// </summary>
        /// <param name="action"></param>
        public void SetOnEndByClose(System.Action<ulong, string> action)
        {
            OnEndByClose = action;
        }
    }
}

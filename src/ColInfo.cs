/*
 * Marks an object as a contact target for ColTouch. Init stores its entity ID and path and sets
 * the tag that ColTouch.OnTriggerStay requires. ColTouch calls the three callbacks here with its
 * own ID, its own path and this object's path. WillDestroy makes every ColTouch it finds drop this
 * object and fire its exit callbacks.
 */
using System;
using UnityEngine;

namespace VLabGeneralAbility
{
    public class ColInfo : MonoBehaviour
    {
        public ulong EntityID;
        public string Path;
        public Action<ulong, string, string> OnEnter;
        public Action<ulong, string, string> OnStay;
        public Action<ulong, string, string> OnExit;

        public void Init(ulong entityId, string path)
        {
            EntityID = entityId;
            Path = path;
            // Without this tag, stay events are ignored, so the contact is never refreshed and
            // ColTouch's timeout ends it a few physics steps after it enters.
            gameObject.tag = "GeneralAbilityContant";
        }

        /// <summary>
        /// 设置触发体进入检查函数
        /// </summary>
        /// <param name="act"></param>
        public void SetEnterAction(Action<ulong, string, string> act)
        {
            OnEnter = act;
        }

        /// <summary>
        /// 设置触发体接触检查函数
        /// </summary>
        /// <param name="act"></param>
        public void SetStayAction(Action<ulong, string, string> act)
        {
            OnStay = act;
        }

        /// <summary>
        /// 设置触发体退出接触检查函数
        /// </summary>
        /// <param name="act"></param>
        public void SetExitAction(Action<ulong, string, string> act)
        {
            OnExit = act;
        }

        public void WillDestroy()
        {
            // FindObjectsOfType returns only active objects, so disabled ColTouch instances are
            // skipped; they already cleared their contacts in OnDisable.
            var colTouch = FindObjectsOfType<ColTouch>();
            for (int i = 0; i < colTouch.Length; i++)
            {
                if (colTouch[i] != null)
                {
                    colTouch[i].DestroyColInfo(this);
                }
            }
        }
    }
}

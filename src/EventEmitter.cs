/*
 * Maps event names to combined Action<object> delegates. RegisterEvent adds handlers under a name
 * and RemoveEvent detaches one handler or drops the whole name. EmitEvent calls every handler
 * under the name with one argument. Null or empty names are rejected with a warning, except in
 * HasEvent, which returns false.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VLabGeneralAbility
{
    /// <summary>
    /// 事件派发器
    /// </summary>
    public class EventEmitter
    {

        /// <summary>
        /// One combined delegate per name; removing a name's sole handler removes its key.
        /// </summary>
        Dictionary<string, Action<object>> _eventMap = new Dictionary<string, Action<object>>();


        /// <summary>
        /// 是否有某个事件
        /// </summary>
        /// <param name="eventName"></param>
        /// <returns></returns>
        public bool HasEvent(string eventName)
        {
            if (string.IsNullOrEmpty(eventName))
            {
                return false;
            }

            return _eventMap.ContainsKey(eventName);
        }

        /// <summary>
        /// 注册事件
        /// </summary>
        /// <param name="eventName"></param>
        /// <param name="fn"></param>
        public void RegisterEvent(string eventName, Action<object> fn)
        {
            if (string.IsNullOrEmpty(eventName) || fn == null)
            {
                Debug.LogWarning("RegisterEvent fail, eventName is null || fn is null");
                return;
            }

            Action<object> d;

            // Registering the same handler twice adds it twice, so it runs twice per emit.
            var result = _eventMap.TryGetValue(eventName, out d);
            if (result)
            {
                if (d != null)
                {
                    d += fn;
                    _eventMap[eventName] = d;
                }else
                {
                    _eventMap[eventName] = fn;
                }
            }else
            {
                _eventMap.Add(eventName, fn);
            }
        }

        /// <summary>
        /// 取消事件
        /// </summary>
        /// <param name="fn"></param>
        public void RemoveEvent(string eventName, Action<object> fn)
        {
            if (string.IsNullOrEmpty(eventName))
            {
                Debug.LogWarning("RemoveEvent fail, eventName is null");
                return;
            }

            Action<object> d = null;

            _eventMap.TryGetValue(eventName, out d);

            // If the stored delegate is exactly fn the key is dropped; otherwise fn is subtracted
            // and the rest is kept. An absent name is removed, which has no effect.
            if (d != null)
            {
                if(d != fn)
                {
                    d -= fn;
                    _eventMap[eventName] = d;
                }else
                {
                    _eventMap.Remove(eventName);
                }
            }
            else
            {
                _eventMap.Remove(eventName);
            }
        }

        /// <summary>
        /// 取消事件（取消该事件名下的所有方法）
        /// </summary>
        /// <param name="eventName"></param>
        public void RemoveEvent(string eventName)
        {
            if (string.IsNullOrEmpty(eventName))
            {
                Debug.LogWarning("RemoveEvent fail, eventName is null");
                return;
            }

            _eventMap.Remove(eventName);
        }

        /// <summary>
        /// 发布事件
        /// </summary>
        /// <param name="eventName"></param>
        /// <param name="param"></param>
        public void EmitEvent(string eventName, object param)
        {
            if (string.IsNullOrEmpty(eventName))
            {
                Debug.LogWarning("EmitEvent fail, eventName is null");
                return;
            }

            Action<object> d = null;

            _eventMap.TryGetValue(eventName, out d);

            if (d == null)
                return;

            // Handlers run synchronously in the order they were added, and an exception from one
            // reaches the caller.
            d(param);
        }
    }
}

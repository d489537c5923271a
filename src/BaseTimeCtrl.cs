/*
 * Abstract MonoBehaviour that stores a timer entry's id, interval and next tick as plain
 * read/write properties, while subclasses must supply the callback property and DoAction.
 */
using System;
using UnityEngine;

namespace VLabGeneralAbility
{
    /// <summary>
    /// 继承自MonoBehaviour基类的计时版本，可以直接挂载在gameobject上；
    /// </summary>
    public abstract class BaseTimeCtrl : MonoBehaviour
    {
        private int m_TimeID;

        private int m_Interval;

        /// <summary>
        /// Kept as a long; none of these properties validate or convert what they store, so units
        /// and ranges are left to the code that sets them.
        /// </summary>
        private long m_NextTick;
        /// <summary>
        /// 需要执行的方法（由子类实现）TimeID作为参数可以区分具体的响应方法;
        /// </summary>
        public abstract Action<int> callback
        {
            get;
            set;
        }

        public abstract void DoAction();

        public int TimeID
        {
            get
            {
                return m_TimeID;
            }
            set
            {
                m_TimeID = value;
            }
        }

        public int Interval
        {
            get
            {
                return m_Interval;
            }
            set
            {
                m_Interval = value;
            }
        }

        public long NextTick
        {
            get
            {
                return m_NextTick;
            }
            set
            {
                m_NextTick = value;
            }
        }

    }
}

/*
 * Runs delayed and repeating callbacks from a Unity component. AddTimer builds a task through
 * GetTimeTask, queues it and records its ID. Tick runs every 0.2 s, advances a millisecond counter
 * and fires the due tasks from the head of the queue. RemoveTimer only drops the ID, and Tick
 * discards the task when it next reaches it.
 */
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using System;

namespace VLabGeneralAbility
{
    public class TimeCtrlManager : MonoBehaviour
    {
        public TimeCtrlManager Instance;

        /// <summary>
        /// IDs whose tasks may still fire. Tick drops any dequeued task whose ID is missing from
        /// this list.
        /// </summary>
        private List<int> timeIDList = new List<int>();
        private int m_NextTimeId = 0;
        /// <summary>
        /// Milliseconds added up across Tick calls. Each task's NextTick is compared against this
        /// value.
        /// </summary>
        private int m_Tick;
        private Queue<BaseTimeCtrl> m_queue;
        private readonly object m_queueLock = new object();
        private Stopwatch m_stopWatch;

        void Start()
        {
            Instance = this;
        }

        private TimeCtrlManager()
        {
            m_queue = new Queue<BaseTimeCtrl>();
            m_stopWatch = new Stopwatch();
        }

        public int AddTimer(int start, int interval, Action<int> callback)
        {
            BaseTimeCtrl task = GetTimeTask(new TimeCtrl(), start, interval, callback);
            lock (m_queueLock)
            {
                m_queue.Enqueue(task);
            }
            timeIDList.Add(task.TimeID);
            InvokeRepeating("Tick", 0, 0.2f);
            return task.TimeID;
        }
        public void RemoveTimer(int timeID)
        {
              if (timeIDList.Contains(timeID)) {
                timeIDList.Remove(timeID);
              }else {
                  UnityEngine.Debug.LogError($"RemoveTimer ERROR : 移除任务错误，找不到ID为{timeID}的任务");
              }
        }

        void Tick()
        {
            // The stopwatch is only started here, so the first Tick adds 0 and each later Tick
            // adds the time since the one before.
            m_Tick = m_Tick + (int)m_stopWatch.ElapsedMilliseconds;
            m_stopWatch.Reset();
            m_stopWatch.Start();
            while (m_queue.Count != 0)
            {
                BaseTimeCtrl task;
                lock (m_queueLock)
                {
                    task = m_queue.Peek();
                }
                // Only the head is tested. A head that is not yet due goes to the back, and
                // everything behind it waits for the next Tick.
                if (m_Tick < task.NextTick)
                {
                    m_queue.Dequeue();
                    m_queue.Enqueue(task);
                    break;
                }
                lock (m_queueLock)
                {
                    m_queue.Dequeue();
                }
                // A removed task is dropped here, and this Tick ends.
                if (!timeIDList.Contains(task.TimeID))
                {
                    return;
                }
                if (task.Interval > 0)
                {
                    // Example: interval 50, NextTick 1500 and m_Tick 1600 fire the task at 1500,
                    // 1550 and 1600 within one Tick; the task is then due at 1650 and is rotated
                    // back.
                    task.NextTick =  task.NextTick + task.Interval;
                    lock (m_queueLock)
                    {
                        m_queue.Enqueue(task);
                    }
                    task.DoAction();
                }
                else
                {
                    task.DoAction();
                }

            }
        }

        private BaseTimeCtrl GetTimeTask(BaseTimeCtrl task, int start, int interval, Action<int> callback)
        {
            task.Interval = interval;
            // IDs start at 1. The first due time is counted from the current m_Tick.
            task.TimeID = ++m_NextTimeId;
            task.NextTick = (int)m_Tick + start;
            task.callback = callback;
            return task;
        }
    }
}

/*
 * Holds the simulated run state and speed rate, notifies listeners when either one actually
 * changes, and fans per-frame updates out to registered functions. The constructor spawns a
 * RunningStateBehaviour GameObject whose Update calls FrameUpdateEvent according to the current
 * state and rate. The ticking therefore follows this object's properties.
 */
using Autofac;
using UnityEngine;
using UnityEngine.Events;
using VLabGeneralAbility;

namespace VLabGeneralAbility
{
    /// <summary>
    /// 模拟的实验运行状态控制
    /// </summary>
    [Register(Singleton = true)]
    public class RunningStateControl : IRunningStateControl
    {
        /// <summary>
        /// Three independent multicast events: per-frame update functions, state-change listeners
        /// and speed-change listeners.
        /// </summary>
        private event TimeRunningDelegate timeRunningEvent = null;
        private event UnityAction<int> runStateEvent = null;
        private event UnityAction<int> runSpeedEvent = null;

        private RunningState runningState = RunningState.Start;
        private int runSpeed = 1;

        public RunningStateControl()
        {
            // Each construction adds another driver object, and creating a GameObject requires
            // Unity's main thread.
            var beh = new GameObject();
            var rb = beh.AddComponent<RunningStateBehaviour>();
            rb.Control = this;
        }

        public RunningState RunState
        {
            get
            {
                return runningState;
            }
            set
            {
                // Assigning the current value does nothing; listeners receive the new state as its
                // int value.
                if (runningState != value)
                {
                    runningState = value;

                    if (runStateEvent != null)
                    {
                        runStateEvent((int)runningState);
                    }
                }
            }
        }

        public int SpeedRate
        {
            get
            {
                return runSpeed;
            }
            set
            {
                // Only real changes notify listeners. The behaviour also compares SpeedRate every
                // frame, so a new rate takes effect on the next unpaused Update.
                if (runSpeed != value)
                {
                    runSpeed = value;
                    if (runSpeedEvent != null)
                    {
                        runSpeedEvent(runSpeed);
                    }
                }
            }
        }

        /// <summary>
        /// 注册改变运行状态时的回调
        /// </summary>
        /// <param name="listener">回调函数</param>
        public void AddListenerOnChangeRunState(UnityAction<int> listener)
        {
            runStateEvent += listener;
        }
        public void RemoveListenerOnChangeRunState(UnityAction<int> listener)
        {
            // Removing a listener that was never added leaves the event unchanged.
            runStateEvent -= listener;
        }

        /// <summary>
        /// 注册改变倍速的回调
        /// </summary>
        /// <param name="listener"></param>
        public void AddListenerOnChangeSpeedRate(UnityAction<int> listener)
        {
            runSpeedEvent += listener;
        }
        public void RemoveListenerOnChangeSpeedRate(UnityAction<int> listener)
        {
            runSpeedEvent -= listener;
        }


        /// <summary>
        /// 注册一个实验过程中需要帧更新的函数
        /// </summary>
        /// <param name="func"></param>
        public void RegisterUpdateFunc(TimeRunningDelegate func)
        {
            timeRunningEvent += func;
        }

        /// <summary>
        /// 移除一个需要帧更新的函数
        /// </summary>
        /// <param name="func"></param>
        public void RemoveUpdateFunc(TimeRunningDelegate func)
        {
            timeRunningEvent -= func;
        }

        /// <summary>
        /// RunningStateBehaviour calls this; a subscriber that throws stops the remaining
        /// subscribers for that tick.
        /// </summary>
        internal void FrameUpdateEvent(float deltaTime)
        {
            if (timeRunningEvent != null)
            {
                timeRunningEvent(deltaTime);
            }

        }
    }
}

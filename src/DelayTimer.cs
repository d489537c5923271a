/*
 * Provides a one-shot callback timer on unscaled real time. Delay sets the expiry, and the owner
 * must call Update repeatedly because the class is not a MonoBehaviour. The first Update past the
 * expiry runs the callback once and disables the timer.
 */
using UnityEngine;


namespace VLabGeneralAbility
{
    internal class DelayTimer
    {
        /// <summary>
        /// 定时到时后的回调
        /// </summary>
        public delegate void OnExpired();

        private OnExpired _fn;
        private float _expiredTime = 0;
        private bool _enable = false;

        /// <param name="fn">超时后回调</param>
        public DelayTimer(OnExpired fn)
        {
            _fn = fn;
            // The timer starts enabled with an expiry of 0, so Delay should be called before the
            // next Update; otherwise the callback fires on that Update.
            Start();
        }

        /// <summary>
        /// 启动定时器
        /// </summary>
        /// <returns>对象自身</returns>
        public DelayTimer Start()
        {
            _enable = true;
            return this;
        }

        /// <summary>
        /// 停止定时器
        /// </summary>
        /// <returns></returns>
        public DelayTimer Stop()
        {
            _enable = false;
            return this;
        }

        /// <summary>
        /// 设置从当前起延时指定秒数后到时
        /// </summary>
        /// <param name="time"></param>
        /// <returns>对象自身</returns>
        public DelayTimer Delay(float time)
        {
            _expiredTime = Time.realtimeSinceStartup + time;
            return this;
        }

        /// <summary>
        /// 自动调用,定时到时后调回调
        /// </summary>
        public void Update()
        {
            if (_enable)
            {
                if (Time.realtimeSinceStartup > _expiredTime)
                {
                    _fn();
                    _enable = false;
                }
            }
        }
    }
}

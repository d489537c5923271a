/*
 * Tracks the object most recently passed to Reset and raises onUnDetector for it once reports stop
 * for longer than maxTime, or at once when a different object is reported. The private timer only
 * advances through Update, so the owner must call Update regularly.
 */
using System;
using UnityEngine;

namespace VLabGeneralAbility
{
    class UnDetector<T> where T : UnityEngine.Object
    {
        //吸附器释放后多少秒销毁吸附器
        private DelayTimer _absobedDetectorObjectTimer;

        private T _currentObject;

        private float _maxTime = 0f;

        public UnDetector(float maxTime = 0.1f)
        {
            _maxTime = maxTime;
            // The callback clears _currentObject after raising the event, so an expiry reports the
            // tracked object once and later expiries do nothing until Reset is called again.
            _absobedDetectorObjectTimer = new DelayTimer(() =>
            {
                if (null != _currentObject)
                {
                    onUnDetector.Invoke(_currentObject);
                    _currentObject = default(T);
                }
            });
        }
        public CommonEvent<T> onUnDetector = new CommonEvent<T>();

        public void Reset(T obj)
        {
            if (obj == null)
            {
                return;
            }
            // Reporting the same object again only restarts the delay, while a null report is
            // ignored and does not restart it.
            if (_currentObject && _currentObject != obj)
            {
                onUnDetector.Invoke(_currentObject);
            }
            _currentObject = obj;
          
            _absobedDetectorObjectTimer.Delay(_maxTime).Start();
        }

        public void Update()
        {
            _absobedDetectorObjectTimer.Update();

        }
    }
}

/*
 * Drives a legacy Animation component: plays, stops, pauses and re-speeds named clips, cuts
 * sub-clips and attaches timed callbacks. AddEvent stores each callback in actions and adds an
 * animation event to the clip. The event's string payload names the clip, the time and this
 * transform's instance id. When the clip reaches that time, Unity calls ClipEvent, which decodes
 * the payload and runs the stored callback. While UseVirtualTime is on, FixedUpdate reads the
 * shared running-state controller and sets the speed of clips that have callbacks. Init must run
 * first to fetch the Animation and the controller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Autofac;

namespace VLabGeneralAbility
{
    /// <summary>
    /// 控制 Animation 的一个类
    /// 包括事件
    /// </summary>
    public class AnimationCtrl : MonoBehaviour
    {
        /// <summary>
        /// Callbacks keyed by clip name, then by event time in seconds. Its keys are also the clips
        /// FixedUpdate re-speeds, so a clip with no registered event keeps its own speed.
        /// </summary>
        public Dictionary<string, Dictionary<float, Action>> actions = new Dictionary<string, Dictionary<float, Action>>();


        private bool _useVirtualTime = false;//暂停/慢播放/单步仿真开关
        public bool UseVirtualTime
        {
            get { return _useVirtualTime; }
            set { _useVirtualTime = value; }
        }

        private float _curspeed = 1.0f;
        /// <summary>
        /// Speed rate last applied to the clips. Starting at 0 means the first non-zero rate that
        /// is read gets pushed to them.
        /// </summary>
        private float _prespeed = 0.0f;
        /// <summary>
        /// Set while the controller reports suspension, so the first non-suspended step can force
        /// the rate to be re-applied.
        /// </summary>
        private bool _suspended = false;
        private Animation anim;
        private IRunningStateControl runningStateControl;

        public void Init() {
            anim = GetComponent<Animation>();
            runningStateControl = DependencyInjection.Container.Resolve<IRunningStateControl>();//虚拟时间单例控制器

        }
        /// <summary>
        /// 暂停动画（非暂停仿真）
        /// </summary>
        /// <param name="clip"></param>
        public void Pause(string clip) {
            anim[clip].speed = 0f;
        }

        /// <summary>
        /// 恢复动画（速率恢复）
        /// </summary>
        /// <param name="clip"></param>
        /// <param name="speed"></param>
        public void Resume(string clip, float speed = 1.0f) {
            anim[clip].speed = speed;
        }

        /// <summary>
        /// 开始动画
        /// </summary>
        /// <param name="clip">动画Clip名称</param>
        public void Play(string clip) {
            if (anim == null) return;
            anim.Play(clip);
        }

        /// <summary>
        /// 根据动画Clip名停止动画
        /// </summary>
        /// <param name="clip">动画Clip名称</param>
        public void Stop(string clip) {
            if (anim == null) return;
            anim.Stop(clip);
        }

        public void Stop() {
            if (anim == null) return;
            anim.Stop();
        }

        /// <summary>
        /// 增加一个动画Clip
        /// </summary>
        /// <param name="clipName">这个动画Clip在Animation中的名称</param>
        /// <param name="newClipName">这个动画Clip想要改的名称（可以置为clipName)</param>
        /// <param name="firstFrame"></param>
        /// <param name="lastFrame"></param>
        public void AddCilp(string clipName, string newClipName, int firstFrame, int lastFrame) {
            if (anim == null) return;
            AnimationClip clip = anim.GetClip(clipName);
            if (clip != null)
            {
                anim.AddClip(clip, newClipName, firstFrame, lastFrame);
            }
        }

        /// <summary>
        /// 增加动画可回调函数
        /// </summary>
        /// <param name="clipName">这个动画Clip在Animation中的名称</param>
        /// <param name="action">动画结束后的回调函数</param>
        /// <param name="time">这个事件被触发的时间</param>
        public void AddEvent(string clipName, Action action, float time) {
            if (anim == null) return;
            AnimationEvent ae = new AnimationEvent();
            ae.functionName = "ClipEvent";
            // ClipEvent splits this on '|'. For example, clip Open at 1.5 s on instance 42 gives
            // Open|1.5|42. The instance id lets ClipEvent ignore events fired for other objects
            // playing the same clip asset.
            ae.stringParameter = clipName + "|" + time +"|"+ transform.GetInstanceID();
            ae.time = time;
            AnimationClip clip = anim.GetClip(clipName);

            if (!actions.ContainsKey(clipName))
            {
                actions.Add(clipName, new Dictionary<float, Action>());
            }

            // A second registration at the same time only replaces the callback and returns before
            // AddEvent, so the clip carries one event per time.
            if (!actions[clipName].ContainsKey(time))
            {
                actions[clipName].Add(time, action);
            }
            else{
                actions[clipName][time] = action;
                return;
            }
            
            clip.AddEvent(ae);
        }

        //动画回调函数的具体实现
        public void ClipEvent(string clip) {
            string[] para = clip.Split('|');
            // An event on a shared clip reaches every object playing it, and only the object whose
            // instance id was encoded runs the callback.
            if (int.Parse(para[2]) != transform.GetInstanceID()) return;
            if (actions.ContainsKey(para[0]))
            {
                if (actions[para[0]].ContainsKey(float.Parse(para[1])))
                {
                    actions[para[0]][float.Parse(para[1])]();
                }
            }
            
        }

        private void FixedUpdate()
        {
            if (UseVirtualTime)
            {
                if (runningStateControl.RunState == RunningState.RUNNING_STATE_SUSPENDED)
                {
                    foreach (KeyValuePair<string, Dictionary<float, Action>> kvp in actions)
                    {
                        anim[kvp.Key].speed = 0f;
                    }
                    _suspended = true;
                }
                else if (_suspended)
                {
                    _suspended = false;
                    // NaN never compares equal, so the check below re-applies the current rate to
                    // all clips after a suspension even if the rate did not change.
                    _prespeed = float.NaN;
                }

                _curspeed = runningStateControl.SpeedRate;
                // Only a change in rate touches the clips. A negative rate is read as a slow-down
                // factor: -4 gives speed 1/4 = 0.25, while 2 gives speed 2.
                if (_prespeed != _curspeed)
                {
                    foreach (KeyValuePair<string, Dictionary<float, Action>> kvp in actions)
                    {
                        if (_curspeed > 0)
                        {
                            anim[kvp.Key].speed = _curspeed;
                        }
                        else
                        {
                            anim[kvp.Key].speed = 1 / Mathf.Abs(_curspeed);
                        }

                    }
                    _prespeed = _curspeed;

                }
            }
        }

        /// <summary>
        /// 设置是否使用虚拟时间
        /// </summary>
        /// <param name="value">是否使用</param>
        public void SetUseVirtualtime(bool value) {
            UseVirtualTime = value;
        }
    }
}

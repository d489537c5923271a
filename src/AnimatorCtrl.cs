/*
 * Wraps an Animator: toggles it, reads and writes its bool, float, int and trigger parameters, and
 * attaches timed callbacks to clips in its controller. AddEvent finds the named clip among the
 * runtime controller's clips and records the callback in actions. It then adds an animation event
 * whose payload ClipEvent later decodes to find and run that callback. On every physics step,
 * VirtualUpdate applies the running-state controller's suspension and speed rate to the whole
 * Animator while UseVirtualTime is on. SetUseVirtualtime(false) returns timing to normal updates
 * at speed 1. Init must run first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Autofac;
namespace VLabGeneralAbility
{
    /// <summary>
    /// 控制 Animator 的一个类
    /// 包括开启/关闭控件
    /// 包括Animator中的参数控制
    /// </summary>
    public class AnimatorCtrl : MonoBehaviour, IAnimatorCtrl
    {
        /// <summary>
        /// Callbacks keyed by clip name, then by event time in seconds. AddEvent fills this and
        /// ClipEvent reads it.
        /// </summary>
        public Dictionary<string, Dictionary<float, Action>> actions = new Dictionary<string, Dictionary<float, Action>>();

        private bool _useVirtualTime = false;//暂停/慢播放/单步仿真开关
        public bool UseVirtualTime
        {
            get
            {
                return _useVirtualTime;
            }
            set {
                _useVirtualTime = value;
            }
        }

        private Animator anim;
        private float _speed = 1.0f;
        private IRunningStateControl runningStateControl;

        public void Init() {
            anim = gameObject.GetComponent<Animator>();
            runningStateControl = DependencyInjection.Container.Resolve<IRunningStateControl>();//虚拟时间单例控制器
        }

        /// <summary>
        /// 控制Animator激活
        /// </summary>
        /// <param name="isActivate">是否激活</param>
        public void SetActivate(bool isActivate) {
            if (anim == null) return;
            anim.enabled = isActivate;
        }

        /// <summary>
        /// 设置 Animator 的 bool 类型参数
        /// </summary>
        /// <param name="name">参数名</param>
        /// <param name="b">设置值</param>
        public void SetBool(string name, bool b) {
            if (anim == null) return;
            anim.SetBool(name, b);
        }

        /// <summary>
        /// 设置 Animator 的 float 类型参数
        /// </summary>
        /// <param name="name">参数名</param>
        /// <param name="f">设置值</param>
        public void SetFloat(string name, float f) {
            if (anim == null) return;

            anim.SetFloat(name, f);
        }


        /// <summary>
        /// 对 Animator 中的一个 Trigger 类型参数进行触发
        /// </summary>
        /// <param name="name">Trigger参数名</param>
        public void SetTrigger(string name) {
            if (anim == null) return;

            anim.SetTrigger(name);
        }

        /// <summary>
        /// 设置 Animator 的 int 类型参数
        /// </summary>
        /// <param name="name">参数名</param>
        /// <param name="i">设置值</param>
        public void SetInt(string name, int i) {
            if (anim == null) return;

            anim.SetInteger(name, i);
        }

        /// <summary>
        /// 得到 Animator 的 bool 类型参数
        /// </summary>
        /// <param name="name">参数名</param>
        public bool GetBool(string name) {
            if (anim == null) return false;

            return anim.GetBool(name);
        }

        /// <summary>
        /// 得到 Animator 的 float 类型参数
        /// </summary>
        /// <param name="name">参数名</param>
        public float GetFloat(string name) {
            // Without an Animator, -1 is returned in place of a parameter value.
            if (anim == null) return -1;

            return anim.GetFloat(name);
        }

        /// <summary>
        /// 得到 Animator 的 int 类型参数
        /// </summary>
        /// <param name="name">参数名</param>
        public int GetInt(string name) {
            if (anim == null) return -1;

            return anim.GetInteger(name);
        }

        /// <summary>
        /// 增加动画可回调函数
        /// </summary>
        /// <param name="clipName">这个动画Clip在Animation中的名称</param>
        /// <param name="action">动画结束后的回调函数</param>
        /// <param name="time">这个事件被触发的时间</param>
        public void AddEvent(string clipName, Action action, float time)
        {
            if (anim == null) return;
            AnimationEvent ae = new AnimationEvent();
            ae.functionName = "ClipEvent";
            // ClipEvent splits this payload on '|'. For example, Walk at 0.5 s on instance 7 gives
            // Walk|0.5|7.
            ae.stringParameter = clipName + "|" + time +"|"+ transform.GetInstanceID();
            ae.time = time;

            // Clips are matched by asset name within the Animator's controller. If none matches,
            // nothing is stored and no event is added.
            AnimationClip[] clips = anim.runtimeAnimatorController.animationClips;
            for (int inner = 0; inner < clips.Length; inner++)
            {
                if (clips[inner].name == clipName) 
                {
                    if (!actions.ContainsKey(clipName))
                    {
                        actions.Add(clipName, new Dictionary<float, Action>());
                    }

                    if (!actions[clipName].ContainsKey(time))
                    {
                        actions[clipName].Add(time, action);
                    }
                    else
                    {
                        // Re-registering the same time replaces the callback and returns without
                        // adding a second event to the clip.
                        actions[clipName][time] =  action;
                        return;
                    }

                    // Only the first clip with a matching name gets the event.
                    clips[inner].AddEvent(ae);
                    return;
                }
            }
        }

        //动画回调函数的具体实现
        public void ClipEvent(string clip) {
            string[] para = clip.Split('|');
            // Events live on the clip asset and fire on every object playing it, so only the
            // object whose instance id is encoded runs the callback.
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
            VirtualUpdate();            
        }

        public void VirtualUpdate() {
            if (UseVirtualTime)
            {
                if (runningStateControl.RunState == RunningState.RUNNING_STATE_SUSPENDED)
                {

                    // Physics update mode ties Animator stepping to the fixed step, the same step
                    // at which this method runs.
                    anim.updateMode = AnimatorUpdateMode.AnimatePhysics;
                    // Speed 0 freezes the Animator. Speed is recomputed from the rate on the first
                    // non-suspended step.
                    anim.speed = 0;
                }
                else
                {
                    anim.updateMode = AnimatorUpdateMode.AnimatePhysics;
                    _speed = runningStateControl.SpeedRate;
                    // A positive rate is used as is. A negative rate means slow motion: -2 gives
                    // speed 1/2 = 0.5.
                    if (_speed > 0)
                    {
                        anim.speed = _speed;
                    }
                    else
                    {
                        anim.speed = 1 / Mathf.Abs(_speed);
                    }
                }
            }
        } 

        /// <summary>
        /// 设置是否使用虚拟时间
        /// </summary>
        /// <param name="value">是否使用</param>
        public void SetUseVirtualtime(bool value) { 
            
            UseVirtualTime = value;
            // Turning virtual time off restores the Normal update mode and speed 1, undoing what
            // VirtualUpdate set.
            if (!UseVirtualTime)
            {
                anim.updateMode = AnimatorUpdateMode.Normal;
                anim.speed = 1.0f;
            }

        }
    }
}

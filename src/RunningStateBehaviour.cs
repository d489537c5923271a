/*
 * Drives RunningStateControl each frame. On every Update it maps the control's SpeedRate onto
 * zero, one, several or occasional FrameUpdateEvent calls, and does nothing while paused or before
 * Control is assigned.
 */
using UnityEngine;

namespace VLabGeneralAbility
{
    public class RunningStateBehaviour : MonoBehaviour
    {
        public RunningStateControl Control { get; set; }


        void Awake()
        {
            this.gameObject.name = "[RunningState]";
            // The object survives scene loads, so updates continue after a scene change. Awake
            // runs before the control assigns itself, which is why Update checks for null.
            DontDestroyOnLoad(this.gameObject);
        }

        private int curSpeed = 1;
        private int counter = 0;
        void Update()
        {
            float deltaTime = Time.deltaTime;
            if (Control == null) { return; }
            if (Control.RunState == RunningState.Pause) { return; }

            if (curSpeed != Control.SpeedRate)
            {
                curSpeed = Control.SpeedRate;
                // Speeds below -1 seed the counter with the speed itself. At -3, the increments
                // give -2, -1 and 0, so the first update fires on the third frame after the
                // change, and the counter then resets to -3.
                counter = curSpeed < -1 ? curSpeed : 0;
            }

            //如果速率为零则退出
            if (curSpeed == 0) { return; }

            //速率为1或-1则每帧正常更新
            if (curSpeed == 1 || curSpeed == -1) { Control.FrameUpdateEvent(deltaTime); return; }

            //速率为正则快进 , 如果想速度很快时依然帧更新的话可能会有卡顿问题，毕竟数据比渲染帧要快
            if (curSpeed > 0)
            {
                for (int i = 0; i < curSpeed; i++)
                {
                    //判断是否需要改变播放状态
                    if (Control.SpeedRate == 0 || Control.RunState == RunningState.Pause)
                    {
                        break;
                    }

                    // Every extra call gets the same deltaTime, so at rate 3 subscribers advance
                    // three frames' worth of time per render frame.
                    Control.FrameUpdateEvent(deltaTime);
                }
            }
            //如果速率为负则慢播，这样做的意思是当不需要那么多的数据（过度密集的数据就是这种场景）
            //让他以几乎不消耗性能的方式去跳过这些没必要更新的帧 
            //举个例子-3就是三倍速度慢放，就是三个渲染帧里执行一次更新事件，其他帧直接跳过
            else
            {
                counter++;
                if (counter >= 0)
                {
                    counter = curSpeed;
                    Control.FrameUpdateEvent(deltaTime);
                }
            }
        }
    }
}

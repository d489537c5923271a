/*
 * Detects blowing into the microphone. While at least one BlowData is queued, Update records from
 * the first microphone into a looping clip, and each frame appends the peak level of its newest
 * 128 samples to a history. Once the history holds more than 60 readings, a long enough run of
 * loud readings clears it and invokes every queued node's callback. When the queue empties,
 * recording stops and the history resets, so each listening period starts fresh.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace VLabGeneralAbility
{
    public class BlowCtrl : MonoBehaviourSingleton<BlowCtrl>
    {
        /// <summary>
        /// 声音采集长度
        /// </summary>
        private int maxClipLength = 120;
        /// <summary>
        /// 采样点声音数据
        /// </summary>
        private List<float> _sampleVoice = new List<float>();
        /// <summary>
        /// 数据采样记录
        /// </summary>
        private int count = 0;
        /// <summary>
        /// 触发音量
        /// </summary>
        private double _minVolune = 0.1;

        /// <summary>
        /// 待执行数据列表
        /// </summary>
        private List<BlowData> _queue = new List<BlowData>();

        /// <summary>
        /// 相机位置
        /// </summary>
        Transform cametrans;

        /// <summary>
        /// 麦克风声音文件（实例化）
        /// </summary>
        AudioClip micRecord;

        /// <summary>
        /// Name of the first microphone found in Start; stays null when none is connected.
        /// </summary>
        string device;

        /// <summary>
        /// Latest peak reading, refreshed each frame while recording.
        /// </summary>
        public float volume;


        void Start()
        {
            cametrans = Camera.main.transform;
            if (Microphone.devices.Length == 0)
            {
                Debug.LogError($"ERROR:没有插入麦克风设备");
            }
            else
            {
                device = Microphone.devices[0];
            }
        }

        void Update()
        {
            if (_queue.Count != 0)
            {
                StartRecord();
            }
            else
            {
                StopRecord();
            }
        }

        public void AddToQueue(BlowData node)
        {
            // Adding a node that is already queued has no effect, so its callback runs once per
            // trigger.
            if (!_queue.Contains(node))
            {
                _queue.Add(node);
            }
        }

        public void RemoveFromQueue(BlowData node)
        {
            if (_queue.Contains(node))
            {
                _queue.Remove(node);
            }
        }

        /// <summary>
        /// 设置最小音量，在必要情况下，触发音量需要在录制前进行修改时用。
        /// <para>目前最小音量的修改，不做GUI可见性</para>
        /// </summary>
        /// <param name="input"></param>
        public void SetMinVolume(double input)
        {
            // The threshold can only be lowered: an input at or above the current value, 0.1 at
            // start, is ignored.
            if (_minVolune > input)
            {
                _minVolune = input;
            }
        }

        #region 私有方法
        /// <summary>
        /// 音频录制是否成功
        /// </summary>
        public enum AudioRecordResultState
        {
            Success,
            NoMicrophone,
            TooShort,
            InUse
        }

        AudioRecordResultState StartRecord()
        {
            if (Microphone.devices.Length == 0)
            {
                return AudioRecordResultState.NoMicrophone;
            }

            if (null == micRecord)
            {
                // The clip is created once per recording period: 120 seconds at 44100 Hz, looping,
                // so the write position wraps back to the start.
                micRecord = Microphone.Start(device, true, maxClipLength, 44100);
            }

            volume = GetMaxVolume();
            _sampleVoice.Add(volume);

            if (_sampleVoice.Count > 60)
            {
                if (CheckSample())
                {
                    _sampleVoice.Clear();
                    count = 0;
                    // Callbacks run over a snapshot of _queue, so a callback may add or remove
                    // nodes.
                    foreach (var item in _queue.ToArray())
                    {
                        item.cb.Invoke();
                    }
                }
            }
            return AudioRecordResultState.Success;
        }

        void StopRecord()
        {
            if (micRecord != null)
            {
                Microphone.End(device);
                _sampleVoice.Clear();
                count = 0;
                micRecord = null;
            }
        }

        float GetMaxVolume()
        {
            float maxVolume = 0;
            float[] waveData = new float[128];
            // Reads the 128 samples ending one sample before the microphone's write position;
            // before 129 samples exist, and just after the looping clip wraps, the reading is 0.
            int micPosition = Microphone.GetPosition(device) - 128 - 1;
            if (micPosition < 0)
            {
                return 0;
            }
            micRecord.GetData(waveData, micPosition);
            for (int i = 0; i < 128; i++)
            {
                float temp = waveData[i];
                if (maxVolume < temp)
                {
                    maxVolume = temp;
                }
            }
            return maxVolume;
        }

        private bool CheckSample()
        {
            int _size = _sampleVoice.Count;
            if (_size < 1)
                return false;

            // count grows by one for each adjacent pair of readings both above the threshold and
            // drops to 0 at any break, so the loud run must reach the newest reading; with 61
            // readings of which only the last 14 are loud, pairs 48 to 60 give count 13, which
            // exceeds 12 and fires.
            for (int i = 1; i < _size; i++)
            {
                if (_sampleVoice[i] > _minVolune && _sampleVoice[i - 1] > _minVolune)
                {
                    count++;
                }
                else
                {
                    count = 0;
                }
            }
            if (count > 12)
            {
                return true;
            }
            else
                return false;
        }
        #endregion

        void OnDestroy()
        {
            StopRecord();
            _queue.Clear();
        }
    }
}

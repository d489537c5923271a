/*
 * Reads the newest block of samples from the global audio listener output for one channel and
 * reduces it to either the mean or the peak sample value, for callers that poll it.
 */
using UnityEngine;

namespace VLabGeneralAbility
{
    /// <summary>
    /// 音频监听器控制器
    /// 用于挂在在场景中，对全局声音回路进行识别并返对应的值
    /// 用于识别音量的逻辑于：GetAverageSoundStrength 获取平均值
    /// GetMaxSoundStrength 获取最大值。
    /// </summary>
    public class AudioListenerCtrl : MonoBehaviour
    {
        //音频数据
        float[] outPutData = null;
        public float GetAverageSoundStrength(uint numSamples, int channel)
        {
            if (numSamples == 0) return 0.0f;
            // The sample buffer is shared by both methods and reallocated only when the requested
            // count changes; a count of zero returns 0 without touching it.
            if (outPutData == null || outPutData.Length != numSamples) outPutData = new float[numSamples];
            AudioListener.GetOutputData(outPutData, channel);
            float i_num = 0;
            for (int i = 0; i < outPutData.Length; i++)
            {
                i_num += outPutData[i];
            }
            return i_num / outPutData.Length;
        }

        public float GetMaxSoundStrength(uint numSamples, int channel)
        {
            if (numSamples == 0) return 0.0f;
            if (outPutData == null || outPutData.Length != numSamples) outPutData = new float[numSamples];
            AudioListener.GetOutputData(outPutData, channel);
            // Starting the peak at zero means a block with no positive sample reports 0.
            float i_testVolume = 0.0f;
            for (int i = 0; i < outPutData.Length; i++)
            {
                if (outPutData[i] > i_testVolume)
                {
                    i_testVolume = outPutData[i];
                }
            }
            return i_testVolume;
        }
    }
}

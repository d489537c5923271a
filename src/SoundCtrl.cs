/*
 * Gives components access to sound. On Awake it subscribes to a global setting that mutes or
 * unmutes SoundResourcesAPI's effect sources. Each public method passes its arguments unchanged to
 * the AudioManager singleton, whose first use loads the audio config. ASId-based calls follow
 * AudioManager's order: create a source, then configure, play, stop or remove it.
 */
using Autofac;
using NDVLab.LabFramework;
using UnityEngine;

namespace VLabGeneralAbility
{
    public class SoundCtrl : MonoBehaviour
    {
        protected virtual void Awake()
        {
            //添加事件监听
            InitAudio();
        }

        /// <summary>
        /// 初始化声音事件
        /// </summary>
        void InitAudio()
        {
            // Resolves the settings service from the Autofac container and registers the static
            // listener for the QiDongYinXiao key; this class never removes that subscription.
            IGlobalSetting globalSetting = Autofac.DependencyInjection.Container.Resolve<IGlobalSetting>();
            globalSetting.AddListener("QiDongYinXiao", QDYXSystemSettingListener);

        }

        /// <summary>
        /// 启动软件音效监听器
        /// </summary>
        /// <param name="obj"></param>
        static void QDYXSystemSettingListener(object obj)
        {
            // The setting value must be a bool: true unmutes and false mutes each effect source.
            // Destroyed entries fail Unity's object truth check and are skipped.
            var b = (bool)obj;
            if (SoundResourcesAPI.GetInstance().sfxSources.Count != 0)
            {
                foreach (var item in SoundResourcesAPI.GetInstance().sfxSources)
                {
                    if (item)
                    {
                        item.mute = !b;
                    }
                }
            }
        }

        /// <summary>
        /// 播放单次声音
        /// </summary>
        /// <param name="audioId"></param>
        /// <param name="volume"></param>
        public void PlayAudioOnce(string audioId, float volume)
        {
            // Volume outside 0 to 1, or an unknown id, is logged by AudioManager and nothing
            // plays.
            AudioManager.Instance.PlayAudioNoLoop(audioId, volume);
          }

        /// <summary>
        /// 直接播放固定声音，（只是当前声音会被固定，因此请添加多个播放器）
        /// </summary>
        /// <param name="ASId"></param>
        /// <param name="audioId"></param>
        public void PlayAudio(string ASId, string audioId)
        {
            AudioManager.Instance.PlayAudioSource(ASId, audioId);
        }

        /// <summary>
        /// 停止声音播放
        /// </summary>
        /// <param name="ASId">需要停止执行的AudioSource</param>
        public void StopAudio(string ASId)
        {
            AudioManager.Instance.StopAudioSource(ASId);
        }

        /// <summary>
        /// 创建一个AudioSource播放器
        /// </summary>
        /// <param name="ASId">唯一标志</param>
        public void CreateAudioSource(string ASId)
        {
            AudioManager.Instance.CreateAudioSource(ASId);
        }


        /// <summary>
        /// 声音属性
        /// </summary>
        /// <param name="ASId"></param>
        /// <param name="volume"></param>
        /// <param name="isloop"></param>
        public void AudioSetting(string ASId, float volume, bool isloop)
        {
            AudioManager.Instance.AudioSetting(ASId, volume, isloop);
        }

        /// <summary>
        /// 移除一个AudioSource
        /// </summary>
        /// <param name="ASId"></param>
        public void RemoveAudioSource(string ASId)
        {
            AudioManager.Instance.RemoveAudioSource(ASId);
        }
    }

}

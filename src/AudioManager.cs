/*
 * Plays sound effects by string id. An XML file under StreamingAssets maps each id to a Resources
 * path, and each clip is loaded on first use, cached, and handed to SoundResourcesAPI for one-shot
 * playback. The singleton is created on first access, and its constructor loads the config, so the
 * first Instance read parses the file. Separately, AudioSources taken from SoundResourcesAPI are
 * registered under caller-chosen ASId keys. CreateAudioSource must run before AudioSetting,
 * PlayAudioSource, StopAudioSource or RemoveAudioSource can find a key. Clip ids and ASId keys are
 * independent of each other.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

namespace VLabGeneralAbility
{
    /// <summary>
    /// 音频管理器
    /// 内部接口使用 id 作为唯一标记
    /// </summary>
    public class AudioManager
    {
        /// <summary>
        /// Relative to Application.streamingAssetsPath; the constructor joins the two with
        /// Path.Combine.
        /// </summary>
        static readonly string audioConfigPath = "Configs/Common/AudioConfig.xml";
        // 加载后AudioClip保存的字典
        private Dictionary<string, AudioClip> audioClipCacheDictionary;
        // id和AudioClip的路径
        private Dictionary<string, string> audioConfingDictionary;

        #region singleton

        static readonly object instanceLock = new object();
        private static volatile AudioManager _instance;   // 私有的静态实例
        /// <summary>
        /// The first read builds the manager, and its constructor loads and parses the config, so
        /// problems with that file show up on this first access.
        /// </summary>
        public static AudioManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (instanceLock)
                    {
                        _instance = new AudioManager();
                    }
                }
                return _instance;               // 返回实例
            }
        }

        // 私有的构造方法，对象不能在其他的类中实例化
        private AudioManager()
        {
            audioConfingDictionary = new Dictionary<string, string>();
            audioClipCacheDictionary = new Dictionary<string, AudioClip>();
            // 初始化音效id和音效资源地址
            LoadConfig(System.IO.Path.Combine(Application.streamingAssetsPath, audioConfigPath));
        }
        #endregion

        /// <summary>
        /// 读取音频配置文件
        /// </summary>
        /// <param name="audioConfig"></param>
        private void LoadConfig(string audioConfig)
        {
            // A missing file is only logged and the id map stays empty, so every later lookup by
            // id logs that the sound is not found and nothing plays.
            if (!string.IsNullOrEmpty(audioConfig) && File.Exists(audioConfig))
            {
                GetConfigs(audioConfig, ref audioConfingDictionary);
            }
            else
            {
                Debug.LogError(string.Format("LoadConfig ERROR : 音频配置文件AudioConfig.xml不存在. "));
            }
        }
        /// <summary>  
        /// 读取本地配置表  
        /// </summary>  
        private void GetConfigs(string configPath, ref Dictionary<string, string> dict)
        {
            // Expects a ResourcesConfig root holding a Resources element, whose Resource children
            // each carry an id attribute and have the Resources path as text, as declared on the
            // nested LabResources and LabResource classes.
            XmlSerializer deserializer = new XmlSerializer(typeof(LabResources));
            System.Xml.XmlReader reader = System.Xml.XmlReader.Create(configPath);
            //用序列化器对象的Deserialize方法将XML配置文档反序列化为Configs类的对象 attributeInstance
            LabResources configs = deserializer.Deserialize(reader) as LabResources;
            reader.Close();

            if (dict != null)
            {
                // The map is rebuilt from scratch. For a repeated id the first entry is kept and
                // each later one is only logged, so two entries with id a keep the first path.
                dict.Clear();
                foreach (LabResource config in configs.Resources)
                {
                    if (dict.ContainsKey(config.Id))
                    {
                        Debug.LogError(string.Format("加载配置 {0} , Id = {1} 重复，请检查资源！",configPath, config.Id));
                    }
                    else
                        dict.Add(config.Id, config.SourcePath);
                }
            }
        }

        /// <summary>
        /// Public entry for one-shot playback; it discards the AudioSource that PlayAudioOnce
        /// returns, and all validation and logging happen there.
        /// </summary>
        public void PlayAudioNoLoop(string audioId, float volume)
        {
            PlayAudioOnce(audioId, volume);
        }
        #region 播放声音类

        #region 内部函数

        /// <summary>
        /// 检测字典中是否已经加载过这个AudioClip
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        private AudioClip CheckDictionary(string audioId)
        {
            // A cache hit returns at once. On a miss the configured path is loaded with
            // Resources.Load, which takes a path relative to a Resources folder with no extension,
            // and a successful load is cached. So an id mapped to Audio/click is loaded once, and
            // every later call returns the same clip. An unknown id, or a path that loads nothing,
            // logs and returns null without caching, so the next call tries again.
            AudioClip resultAudioClip = null;
            audioClipCacheDictionary.TryGetValue(audioId, out resultAudioClip);
            if (resultAudioClip == null)
            {
                string soundPath = string.Empty;
                audioConfingDictionary.TryGetValue(audioId, out soundPath);
                if (string.IsNullOrEmpty(soundPath))
                {
                    Debug.LogError(string.Format("找不到 id = {0} 的音效！", audioId));
                    return null;
                }
                resultAudioClip = Resources.Load(soundPath, typeof(AudioClip)) as AudioClip;
                if (resultAudioClip == null)
                {
                    Debug.LogError(string.Format("找不到 id = {0} 的音效！", audioId));
                    return null;
                }
                audioClipCacheDictionary.Add(audioId, resultAudioClip);
            }
            return resultAudioClip;
        }

        /// <summary>
        /// 播放单次声音
        /// </summary>
        /// <param name="key"></param>
        /// <param name="overlayVolume"></param>
        /// <returns></returns>
        private AudioSource PlayAudioOnce(string audioId, float overlayVolume)
        {
            if (string.IsNullOrEmpty(audioId))
            {
                Debug.LogError(string.Format("PlayAudioOnce ERROR : audioId 输入为 null"));
                return null;
            }
            // Volume must lie in the closed range 0 to 1: 0 and 1 pass, while 1.01 or -0.1 log and
            // return null without playing.
            if (overlayVolume < 0f || overlayVolume > 1f)
            {
                Debug.LogError(string.Format("PlayAudioOnce ERROR : volume输入错误，正确范围0到1"));
                return null;
            }
            AudioClip audioClip = CheckDictionary(audioId);
            if (audioClip == null)
            {
                Debug.LogError("PlayAudioOnce ERROR : AudioClip is null");
                return null;
            }
            return SoundResourcesAPI.PlaySFX(audioClip, false, overlayVolume);
        }
        #endregion

        #region 播放固定资源的声音 

        /// <summary>
        /// 1：用于创建场景中多个你拿个音频播放，需要被让StopAudio执行，务必保证ASid全局唯一性
        /// 
        /// </summary>
        /// <param name="ASId"></param>
        public void CreateAudioSource(string ASId)
        {
            if (string.IsNullOrEmpty(ASId))
            {
                Debug.LogError(string.Format("CreateAudioSource ERROR : ASId 输入为 null"));
                return;
            }
            // ASId keys are unique: a second call with the same key logs and keeps the first
            // source, without fetching a new one.
            if (_cache.ContainsKey(ASId))
            {
                Debug.LogError(string.Format("CreateAudioSource ERROR : 已经设置了相同的ID {0}",ASId));
                return;
            }
            // 这个是增加音源的地方
            AudioSource _source = SoundResourcesAPI.GetInstance().GetSFXSource();
            // The other ASId methods find this source only through this map.
            _cache.Add(ASId, _source);
        }
        /// <summary>
        /// Maps each ASId to its AudioSource. Only CreateAudioSource adds entries and only
        /// RemoveAudioSource drops them.
        /// </summary>
        Dictionary<string, AudioSource> _cache = new Dictionary<string, AudioSource>();
            
        /// <summary>
        /// Returns null for an unregistered key. A null key would make Dictionary.TryGetValue throw
        /// ArgumentNullException, so the public methods reject null or empty ASId before calling
        /// here.
        /// </summary>
        public AudioSource GetItem(string ASId)
        {
            AudioSource audioItem = null;
            _cache.TryGetValue(ASId, out audioItem);
            return audioItem;
        }

        /// <summary>
        /// 根据ASid，移除一个audiosource,注意：gameobect在运行过程中不移除
        /// </summary>
        /// <param name="ASId"></param>
        public void RemoveAudioSource(string ASId)
        {
            if (string.IsNullOrEmpty(ASId))
            {
                Debug.LogError(string.Format("RemoveAudioSource ERROR : ASId 输入为 null"));
                return;
            }
            AudioSource audioItem = GetItem(ASId);
            if (audioItem != null)
            {
                // The source goes back to SoundResourcesAPI before the key is dropped, after which
                // the same ASId can be created again.
                SoundResourcesAPI.GetInstance().RemoveSFXSource(audioItem);
                _cache.Remove(ASId);
            }
            else
            {
               Debug.LogError(string.Format("RemoveAudioSource ERROR : 找不到对应的ID = {0}",ASId));
            }
        }   
            

        /// <summary>
        /// 设置当前source是否循环以及音量大小
        /// </summary>
        /// <param name="ASId"></param>
        /// <param name="volume"></param>
        /// <param name="isloop"></param>
        public void AudioSetting(string ASId, float volume, bool isloop)
        {
            if (string.IsNullOrEmpty(ASId))
            {
                Debug.LogError(string.Format("AudioSetting ERROR : ASId 输入为 null"));
                return;
            }
            // Same closed 0 to 1 range as one-shot playback. Loop and volume are stored on the
            // source itself, so they apply to every later PlayAudioSource on this ASId.
            if (volume<0f||volume>1f)
            {
                Debug.LogError(string.Format("AudioSetting ERROR : volume输入错误，正确范围0到1"));
                return;
            }
            AudioSource audioItem = GetItem(ASId);
            if (audioItem != null)
            {
                audioItem.loop = isloop;
                audioItem.volume = volume;
            }
            else
            {
                Debug.LogError(string.Format("AudioSetting ERROR : 找不到对应的ID = {0}",ASId));
            }
        }


        /// <summary>
        /// 直接播放，注意！！！当下次点击的时候会直接停止播放，然后再次开始播放，根据具体ASid和audioId
        /// </summary>
        /// <param name="ASId"></param>
        /// <param name="audioId"></param>
        public void PlayAudioSource(string ASId, string audioId)
        {
            if (string.IsNullOrEmpty(ASId))
            {
                Debug.LogError(string.Format("PlayAudioSource ERROR : ASId 输入为 null"));
                return;
            }
            if(string.IsNullOrEmpty(audioId))
            {
                Debug.LogError(string.Format("PlayAudioSource ERROR : audioId 输入为 null"));
                return;
            }
            AudioSource source = GetItem(ASId);

            if (source == null)
            {
                Debug.LogError(string.Format("PlayAudioSource ERROR : 找不到指定的AudioSource {0}is null",ASId));
                return;
            }
            
            // The clip is assigned before the null check, so an unknown audioId both logs and
            // leaves this source without a clip.
            source.clip = CheckDictionary(audioId);
            if (source.clip == null)
            {
                Debug.LogError(string.Format("PlayAudioSource ERROR : 找不到指定的AudioClip {0} is null",audioId));
                return;
            }
            else
            {
                // A source that is already playing is stopped and started again, so a repeated
                // call restarts playback with the newly assigned clip.
                if (!source.isPlaying)
                {
                    source.Play();
                }
                else
                {
                    source.Stop();
                    source.Play();
                }
            }
        }
            

        /// <summary>
        /// 停止
        /// </summary>
        /// <param name="ASId"></param>
        public void StopAudioSource(string ASId)
        {
            if (string.IsNullOrEmpty(ASId))
            {
                Debug.LogError(string.Format("StopAudioSource ERROR : ASId 输入为 null"));
                return;
            }
            AudioSource source = GetItem(ASId);
            if (source != null)
            {
                // Stopping keeps the source registered, so PlayAudioSource can use the same ASId
                // again.
                source.Stop();
            }
            else
            {
                Debug.LogError(string.Format("StopAudioSource ERROR :找不到指定的 AudioSource ,{0} is null",ASId));
            }
        }
        #endregion
        #endregion


        #region XML 配置文件
        /// <summary>
        /// Root type that GetConfigs passes to XmlSerializer. The array is read from a Resources
        /// element whose items are named Resource.
        /// </summary>
        [XmlRoot("ResourcesConfig")]
        public class LabResources
        {
            [XmlArray("Resources"), XmlArrayItem("Resource")]
            public LabResource[] Resources { set; get; }
        }

        [XmlRoot("Resource")]
        public class LabResource
        {
            [XmlAttribute("id")]
            public string Id { set; get; }
            /// <summary>
            /// The element text becomes the Resources path stored in the id map.
            /// </summary>
            [XmlText]
            public string SourcePath { set; get; }
        }
        #endregion
    }
}

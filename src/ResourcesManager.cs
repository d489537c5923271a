/*
 * Provides one shared lookup of resource ids, loaded when the instance is first requested from six
 * XML files under StreamingAssets, each turned into an id-to-string dictionary. Audio and particle
 * ids resolve to Resources paths that are loaded on demand, with audio clips cached by id.
 * Broken-reason, image and text ids return their mapped strings, and color ids are parsed from
 * hex. A missing config file only logs an error and leaves its lookups empty, so later calls for
 * those ids return null or a fallback.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Globalization;
using System.IO;
using System.Xml;
using RalvoRo.LabFramework;
using Autofac;

namespace VLabGeneralAbility
{
    public class ResourcesManager
    {
        private static readonly string particleSystemConfigPath = "Configs/Common/ParticleSystemConfig.xml";
        private static readonly string audioConfigPath = "Configs/Common/AudioConfig.xml";
        private static readonly string brokenReasonConfigPath = "Configs/Common/BrokenReasonConfig.xml";
        private static readonly string colorConfigPath = "Configs/UI/ColorConfig.xml";
        private static readonly string imgConfigPath = "Configs/UI/ImgConfig.xml";
        private static readonly string textConfigPath = "Configs/UI/TextConfig.xml";

        /// <summary>
        /// Created lazily by Instance; the constructor reads all the configs, so the first access
        /// does the file I/O.
        /// </summary>
        private static volatile ResourcesManager instance;
        private static readonly object instanceLock = new object();

        private Dictionary<string, string> particleSystemConfigDictionary;
        private Dictionary<string, string> audioConfingDictionary;
        private Dictionary<string, string> brokenReasonDictionary;
        private Dictionary<string, string> colorDictionary;
        private Dictionary<string, string> imgDictionary;
        private Dictionary<string, string> textDictionary;

        /// <summary>
        /// Audio clips already loaded, keyed by audio id, so Resources.Load runs only once for each
        /// clip that was found.
        /// </summary>
        private Dictionary<string, AudioClip> audioClipCacheDictionary;

        public static ResourcesManager Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (instanceLock)
                    {
                        instance = new ResourcesManager();
                    }
                }

                return instance;
            }
        }

        private ResourcesManager()
        {
            particleSystemConfigDictionary = new Dictionary<string, string>();
            audioConfingDictionary = new Dictionary<string, string>();
            brokenReasonDictionary = new Dictionary<string, string>();
            colorDictionary = new Dictionary<string, string>();
            imgDictionary = new Dictionary<string, string>();
            textDictionary = new Dictionary<string, string>();

            audioClipCacheDictionary = new Dictionary<string, AudioClip>();

            LoadConfig(Path.Combine(Application.streamingAssetsPath, particleSystemConfigPath), Path.Combine(Application.streamingAssetsPath, audioConfigPath),
                Path.Combine(Application.streamingAssetsPath, brokenReasonConfigPath),
                Path.Combine(Application.streamingAssetsPath, colorConfigPath),
                Path.Combine(Application.streamingAssetsPath, imgConfigPath),
                Path.Combine(Application.streamingAssetsPath, textConfigPath));
        }

        /// <summary>
        /// Each file is checked and loaded on its own, so one missing file does not stop the others
        /// from loading.
        /// </summary>
        private void LoadConfig(string particleConfig, string aduioConfig, string brokenReasonConfig, string colorConfig, string imgConfig, string textConfig)
        {
            if (!string.IsNullOrEmpty(particleConfig) && File.Exists(particleConfig))
            {
                GetConfigs(particleConfig, ref particleSystemConfigDictionary);
            }
            else
            {
                Debug.LogError("ResourcesManager LoadConfig particleConfig is null or file not exits. ");
            }

            if (!string.IsNullOrEmpty(aduioConfig) && File.Exists(aduioConfig))
            {
                GetConfigs(aduioConfig, ref audioConfingDictionary);
            }
            else
            {
                Debug.LogError("ResourcesManager LoadConfig aduioConfig is null or file not exits. ");
            }

            if (!string.IsNullOrEmpty(brokenReasonConfig) && File.Exists(brokenReasonConfig))
            {
                GetConfigs(brokenReasonConfig, ref brokenReasonDictionary);
            }
            else
            {
                Debug.LogError("ResourcesManager LoadConfig brokenReasonConfig is null or file not exits. ");
            }

            if (!string.IsNullOrEmpty(colorConfig) && File.Exists(colorConfig))
            {
                GetConfigs(colorConfig, ref colorDictionary);
            }
            else
            {
                Debug.LogError("ResourcesManager LoadConfig colorConfig is null or file not exits. ");
            }

            if (!string.IsNullOrEmpty(imgConfig) && File.Exists(imgConfig))
            {
                GetConfigs(imgConfig, ref imgDictionary);
            }
            else
            {
                Debug.LogError("ResourcesManager LoadConfig imgConfig is null or file not exits. ");
            }

            if (!string.IsNullOrEmpty(textConfig) && File.Exists(textConfig))
            {
                GetConfigs(textConfig, ref textDictionary);
            }
            else
            {
                Debug.LogError("ResourcesManager LoadConfig textConfig is null or file not exits. ");
            }
        }

        private void GetConfigs(string configPath, ref Dictionary<string, string> dict)
        {
            // Expects a ResourcesConfig root holding a Resources list of Resource elements, each
            // with an id attribute and the path or value as its text, as the nested classes below
            // describe.
            var serializer = new XmlSerializer(typeof(LabResources));
            var reader = XmlReader.Create(configPath);
            LabResources configs = serializer.Deserialize(reader) as LabResources;
            reader.Close();

            if (dict != null)
            {
                // Clearing first means a reload replaces the earlier entries; for a duplicate id
                // the first entry wins and later ones are only logged.
                dict.Clear();
                foreach (var item in configs.Resources)
                {
                    if (dict.ContainsKey(item.Id))
                    {
                        Debug.LogError(string.Format("加载配置 {0} , Id = {1} 重复，请检查资源！", configPath, item.Id));
                    }
                    else
                        dict.Add(item.Id, item.SourcePath);
                }
            }
        }

        // play audio clip at the volume of 1f default
        public AudioSource PlayAudio(string audioId)
        {
            // Both shorter overloads lead into the three-argument one: volume defaults to 1 and
            // looping to false.
            return PlayAudio(audioId, 1.0f);
        }

        // play audio clip at the specific volume
        public AudioSource PlayAudio(string audioId, float overlayVolume)
        {
            return PlayAudio(audioId, false, overlayVolume);
        }

        // isLoop 是否循环
        public AudioSource PlayAudio(string audioId, bool isLoop, float overlayVolume)
        {
            // The QiDongYinXiao setting is resolved through the dependency injection container on
            // every call; when it is false no sound plays and null is returned.
            IGlobalSetting globalSetting = DependencyInjection.Container.Resolve<IGlobalSetting>();
            if (!(bool)globalSetting.GetValue("QiDongYinXiao"))
            {
                return null;
            }

            if (string.IsNullOrEmpty(audioId))
            {
                return null;
            }

            AudioClip audioClip = null;
            audioClipCacheDictionary.TryGetValue(audioId, out audioClip);
            // The cache is checked first. On a miss the id is mapped to a Resources path, then
            // loaded and cached. Failures are logged and not cached, so they are retried and
            // logged again on the next call.
            if (audioClip == null)
            {
                string audioPath = string.Empty;
                audioConfingDictionary.TryGetValue(audioId, out audioPath);
                if (string.IsNullOrEmpty(audioPath))
                {
                    Debug.LogError(string.Format("找不到 id = {0} 的音效！", audioId));
                    return null;
                }

                audioClip = Resources.Load(audioPath, typeof(AudioClip)) as AudioClip;
                if (audioClip == null)
                {
                    Debug.LogError(string.Format("找不到 id = {0} 的音效！", audioId));
                    return null;
                }
                audioClipCacheDictionary.Add(audioId, audioClip);
            }

            // The AudioSource from SoundManager is handed back, so the caller can stop or adjust
            // it, such as a looping one.
            var audioSource = SoundManager.PlaySFX(audioClip, isLoop, overlayVolume);

            return audioSource;
        }

        // Load particle system at prefab
        public ParticleSystem LoadParticleSystem(string particleSystemId)
        {
            // Each call instantiates a new copy of the prefab, and only the ParticleSystem on the
            // copy's root object is returned, so a prefab without one at its root yields null.
            if (string.IsNullOrEmpty(particleSystemId))
            {
                return null;
            }

            string particleSystemPath = string.Empty;
            particleSystemConfigDictionary.TryGetValue(particleSystemId, out particleSystemPath);
            if (string.IsNullOrEmpty(particleSystemPath))
            {
                Debug.LogError(string.Format("找不到 Id = {0} 的粒子系统！", particleSystemId));
                return null;
            }

            var particleSysGObj = Resources.Load(particleSystemPath, typeof(GameObject)) as GameObject;
            if (particleSysGObj == null)
            {
                Debug.LogError(string.Format("找不到 Id = {0} 的粒子系统！", particleSystemId));
                return null;
            }

            return GameObject.Instantiate(particleSysGObj).GetComponent<ParticleSystem>();
        }

        /// <summary>
        /// parent is passed by ref but never reassigned. When it is non-null, the new particle
        /// system is attached to it and placed at its origin; otherwise it stays where Instantiate
        /// put it.
        /// </summary>
        public ParticleSystem LoadParticleSystem(string particleSystemId, ref Transform parent)
        {
            ParticleSystem particleSystem = LoadParticleSystem(particleSystemId);
            if (particleSystem == null)
            {
                Debug.LogError(string.Format("找不到 Id = {0} 的粒子系统！", particleSystemId));
                return null;
            }

            if (parent != null)
            {
                particleSystem.transform.SetParent(parent);
                particleSystem.transform.localPosition = Vector3.zero;
            }

            return particleSystem;
        }

        /// <summary>
        /// BrokenReason, ImgPath and UIText follow one rule: an empty or null id gives
        /// string.Empty, and an unknown id gives null.
        /// </summary>
        public string BrokenReason(string brokenReasonId)
        {
            if (string.IsNullOrEmpty(brokenReasonId))
            {
                return string.Empty;
            }

            string reason = null;
            brokenReasonDictionary.TryGetValue(brokenReasonId, out reason);
            return reason;
        }

        /// <summary>
        /// An empty id gives new Color() with all components zero, and an id with no mapping gives
        /// Color(255, 255, 255, 255); otherwise the stored hex string is parsed.
        /// </summary>
        public Color ColorValue(string colorId)
        {
            if (string.IsNullOrEmpty(colorId))
            {
                return new Color();
            }

            string colorHex = null;
            colorDictionary.TryGetValue(colorId, out colorHex);
            if (string.IsNullOrEmpty(colorHex))
            {
                return new Color(255, 255, 255, 255);
            }

            var color = HexToColor(colorHex);
            return color;
        }

        /// <summary>
        /// Reads four two-digit hex pairs as red, green, blue and alpha, so the string needs at
        /// least eight hex characters; for example FF8000FF becomes Color32(255, 128, 0, 255).
        /// Shorter strings make Substring throw, and invalid digits make byte.Parse throw.
        /// </summary>
        private Color HexToColor(string hex)
        {
            byte br = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
            byte bg = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
            byte bb = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
            byte cc = byte.Parse(hex.Substring(6, 2), NumberStyles.HexNumber);
            return new Color32(br, bg, bb, cc);
        }

        public string ImgPath(string imgId)
        {
            if (string.IsNullOrEmpty(imgId))
            {
                return string.Empty;
            }

            string img = null;
            imgDictionary.TryGetValue(imgId, out img);
            return img;
        }

        public string UIText(string textId)
        {
            if (string.IsNullOrEmpty(textId))
            {
                return string.Empty;
            }

            string text = null;
            textDictionary.TryGetValue(textId, out text);
            return text;
        }


        #region 内部类
        /// <summary>
        /// Serialization shapes for the config files: LabResources is the root, and each
        /// LabResource is one id entry whose element text becomes SourcePath.
        /// </summary>
        [XmlRoot("ResourcesConfig")]
        public class LabResources
        {
            [XmlArray("Resources"), XmlArrayItem("Resource")]
            public LabResource[] Resources { get; set; }
        }

        [XmlRoot("Resource")]
        public class LabResource
        {
            [XmlAttribute("id")]
            public string Id { get; set; }

            [XmlText()]
            public string SourcePath { get; set; }
        }
        #endregion
    }
}

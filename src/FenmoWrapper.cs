/*
 * Builds a child object named center that carries a FenMo component under a MeshRenderer
 * container, then feeds FenMo the shaders, materials, fill level and mix ratios it renders with.
 * Init must run first, because it loads the shared shaders, creates the child and stores the
 * renderers that SetLevel, SetContent and UpdateContentRatios use. Both renderers stay hidden
 * until SetContent succeeds with one to three material entries. Each asset comes from Unity's
 * Resources folder or from an element asset loader, depending on the UseLocalResource flag, which
 * is resolved from the dependency container on every load.
 */
using System;
using System.Collections.Generic;
using Autofac;
using RalvoRo;
using LitJson;
using UnityEngine;
using RalvoRo.LabFramework;
using System.IO;
using Fenmo;

namespace VLabGeneralAbility
{
    public class FenmoWrapper : MonoBehaviour
    {
        /// <summary>
        /// Only stores and returns _cacheContent; nothing else in this class reads it.
        /// </summary>
        public Dictionary<string, float> LastContent
        {
            get
            {
                return _cacheContent;
            }
            set
            {
                _cacheContent = value;
            }
        }
        /// <summary>
        /// SetLevel hides the FenMo object for any level below this value, and it is also the
        /// lowest value SetMiniShowLevel accepts.
        /// </summary>
        static float HideLevel = 0.0001f;
        /// <summary>
        /// Throws InvalidDataException when this GameObject has no MeshRenderer. The shaders are
        /// already loaded at that point, but the child object has not been created.
        /// </summary>
        public void Init(GameObject root)
        {
            InitFenmoShader();
            Transform rootTransform = transform;
            if (rootTransform != null)
            {
                RongQi = gameObject;
                meshRender = rootTransform.gameObject.GetComponent<MeshRenderer>();
                if (meshRender == null)
                {
                    throw new InvalidDataException($"Script fenmo denpend on MeshRenderer");
                }
                //创建center object
                GameObject center = new GameObject("center");
                // Parenting first and then zeroing local position and rotation with unit scale
                // makes the center object coincide with the container. Copying the layer keeps it
                // visible to the same cameras and layer masks.
                center.transform.SetParent(rootTransform);
                center.transform.localPosition = Vector3.zero;
                center.transform.localScale = Vector3.one;
                center.transform.localEulerAngles = Vector3.zero;
                center.gameObject.layer = RongQi.gameObject.layer;
                centerMeshRender = center.AddComponent<MeshRenderer>();
                fenmo = center.AddComponent<FenMo>();
                // Both container references are assigned before fenmo.Init() so they are already
                // in place when it runs.
                fenmo._rongqi = this.RongQi;
                fenmo._Parent = this.RongQi;
                fenmo.Init();
                //一开始隐藏.
                fenmo._rongqi.GetComponent<MeshRenderer>().enabled = false;
                // The renderers stay off until SetContentImpl loads a complete material set and
                // turns them back on.
                fenmo.GetComponent<MeshRenderer>().enabled = false;

            }


        }

        float MiniShowLevel = 0.005f;
        public void SetMiniShowLevel(float level)
        {
            // Accepts values from HideLevel through 1 inclusive. Any other value only logs a
            // warning and keeps the previous floor.
            if (level < HideLevel || level > 1f)
            {
                Debug.LogWarning($"MiniShowLevel[{level.ToString()}] is not between (0.0001,1]");
            }
            else
            {
                MiniShowLevel = level;
            }

        }
        /// <summary>
        /// 设置等级
        /// </summary>
        /// <param name="level"></param>
        /// 
        public void SetLevel(float level)
        {
            // After clamping to [0,1], a level under HideLevel deactivates the FenMo object and is
            // passed through unchanged. Any other level reactivates the object and is raised to at
            // least MiniShowLevel. For example, 0.00005 hides it, 0.002 shows it at 0.005, 0.4
            // stays 0.4 and 1.7 becomes 1.
            level = Mathf.Clamp01(level);
            if (level < HideLevel)
            {
                if (this.fenmo.gameObject.activeSelf)
                    this.fenmo.gameObject.SetActive(false);
                fenmo.SetLevel(level);
            }
            else
            {
                if (!this.fenmo.gameObject.activeSelf)
                {
                    this.fenmo.gameObject.SetActive(true);
                }
                fenmo.SetLevel(Mathf.Clamp(level, MiniShowLevel, 1f));
            }
        }
        /// <summary>
        /// 设置材质内容
        /// </summary>
        /// <param name="JDatas"></param>
        /// <param name="matRatios"></param>
        public void SetContent(JsonData[] JDatas, float[] matRatios)
        {
            // An empty array drops the level to 0, which hides the FenMo object; a non-empty array
            // loads materials according to its count. JDatas must not be null.
            if (JDatas.Length != 0)
                SetContentImpl(JDatas, matRatios);
            else
                SetLevel(0.0f);
        }


        /// <summary>
        /// 更新材质比例.
        /// </summary>
        /// <param name="values"></param>
        /// 
        public void UpdateContentRatios(IList<float> values)
        {
            // Recomputes FenMo's two mix rates from new amounts without reloading any material,
            // using the same formulas as SetContentImpl. With {1, 3}, Rate is 1 - 1/4 = 0.75; with
            // {2, 1, 1}, Rate is 1 - 2/4 = 0.5 and Rates is 1 - 1/2 = 0.5. A single value sets
            // both rates to 0, null or empty input does nothing, and more than three values only
            // logs an error. Amounts that sum to zero make the float division yield NaN.
            if (values != null && values.Count > 0)
            {
                switch (values.Count)
                {
                    case 1:
                        fenmo.Rate = 0f;
                        fenmo.Rates = 0f;
                        fenmo.Begin = true;
                        break;
                    case 2:
                        fenmo.Rate = 1f - values[0] / (values[0] + values[1]);
                        fenmo.Rates = 0f;
                        fenmo.Begin = true;
                        break;
                    case 3:
                        fenmo.Rate = 1f - values[0] / (values[0] + values[1] + values[2]);
                        fenmo.Rates = 1f - values[1] / (values[1] + values[2]);
                        fenmo.Begin = true;
                        break;
                    default:
                        Debug.LogError("Cant support too many fenmo mix");
                        break;
                }
            }
        }
        /// <summary>
        /// The MatPath textures of the entries fill the container's main, _MiddleTex and _TopTex
        /// slots in entry order, and the last entry's TopMatPath material goes on the center
        /// renderer. If any material or required texture fails to load, the method logs an error
        /// and returns before changing anything, so earlier content and renderer visibility stay as
        /// they were. For two or three entries, matRatios needs at least as many elements as
        /// JDatas.
        /// </summary>
        void SetContentImpl(JsonData[] JDatas, float[] matRatios)
        {
            switch (JDatas.Length)
            {
                case 1:
                    {
                        var mat = GetMaterail(JDatas[0]["MatPath"].AsString);
                        var topMat = GetMaterail(JDatas[0]["TopMatPath"].AsString);
                        if (mat == null || topMat == null)
                        {
                            Debug.LogError($"at least one of mat is null");
                            return;
                        }
                        centerMeshRender.material = topMat;
                        fenmo.SetBlendType(type1.Single);
                        // With one entry, a material without a main texture falls back to the top
                        // material's texture. Renderer.material gives this renderer its own
                        // material instance, so these texture changes do not reach other objects
                        // that share the asset.
                        meshRender.material.mainTexture = mat.mainTexture == null ? topMat.mainTexture : mat.mainTexture;
                        fenmo.Rate = 0f;
                        fenmo.Rates = 0f;
                        fenmo.SetBlendType(type1.Single);

                        fenmo._rongqi.GetComponent<MeshRenderer>().enabled = true;
                        fenmo.GetComponent<MeshRenderer>().enabled = true;
                    }
                    break;
                case 2:
                    {
                        var mat = GetMaterail(JDatas[0]["MatPath"].AsString);
                        var bottomMat = GetMaterail(JDatas[1]["MatPath"].AsString);
                        var topMat = GetMaterail(JDatas[1]["TopMatPath"].AsString);
                        if (mat == null || bottomMat == null || mat.mainTexture == null || bottomMat.mainTexture == null || topMat == null)
                        {
                            Debug.LogError($"at least one of mat is null");
                            return;
                        }
                        centerMeshRender.material = topMat;
                        fenmo.SetBlendType(type1.fenmo2);
                        meshRender.material.SetTexture("_MiddleTex", bottomMat.mainTexture);
                        meshRender.material.mainTexture = mat.mainTexture;
                        // Rate is the share of everything except the first amount, so ratios {1,
                        // 3} give 0.75.
                        fenmo.Rate = (1 - matRatios[0] / (matRatios[0] + matRatios[1]));
                        fenmo.Rates = (0);
                        fenmo.SetBlendType(type1.fenmo2);
                        fenmo._rongqi.GetComponent<MeshRenderer>().enabled = true;
                        fenmo.GetComponent<MeshRenderer>().enabled = true;
                    }
                    break;
                case 3:
                    {
                        var topMat = GetMaterail(JDatas[0]["MatPath"].AsString);
                        var bottomMat = GetMaterail(JDatas[1]["MatPath"].AsString);
                        var midMat = GetMaterail(JDatas[2]["MatPath"].AsString);
                        var mixMat = GetMaterail(JDatas[2]["TopMatPath"].AsString);
                        if (topMat == null || bottomMat == null || midMat == null || topMat.mainTexture == null || bottomMat.mainTexture == null || midMat.mainTexture == null || mixMat == null)
                        {
                            Debug.LogError($"at least one of mat is null");
                            return;
                        }
                        fenmo.SetBlendType(type1.fenmo3);
                        centerMeshRender.material = mixMat;
                        
                        meshRender.material.mainTexture = topMat.mainTexture;
                        meshRender.material.SetTexture("_MiddleTex", bottomMat.mainTexture);
                        meshRender.material.SetTexture("_TopTex", midMat.mainTexture);

                        // Rate is the share outside the first amount, and Rates is the third
                        // amount's share of the last two. For example, {2, 1, 1} gives 0.5 and
                        // 0.5.
                        fenmo.Rate = (1-matRatios[0] / (matRatios[0] + matRatios[1]+ matRatios[2]));
                        fenmo.Rates = (1-matRatios[1] / (matRatios[1] + matRatios[2]));
                        
                        fenmo.SetBlendType(type1.fenmo3);

                        fenmo._rongqi.GetComponent<MeshRenderer>().enabled = true;
                        fenmo.GetComponent<MeshRenderer>().enabled = true;
                    }
                    break;
                default:
                    Debug.LogError("Cant support too many fenmo mix");
                    break;
            }
        }


        /// <summary>
        /// 初始化Fenmo shader.
        /// </summary>
        void InitFenmoShader()
        {
            // The shaders are static on FenMo, so every wrapper shares them and only those still
            // null are loaded. A load that fails leaves the field null, and the next Init tries it
            // again.
            if (Fenmo.FenMo.SimpleShader == null)
            {
                Fenmo.FenMo.SimpleShader = GetShader("Assets/Resources/ElementResource/YaoPin/bridezo/shader/fenmo_simple.shader");
            }

            if (Fenmo.FenMo.TwoShader == null)
            {
                Fenmo.FenMo.TwoShader = GetShader("Assets/Resources/ElementResource/YaoPin/Shader/fenmo_two.shader");
            }

            if (Fenmo.FenMo.ThreeShader == null)
            {
                Fenmo.FenMo.ThreeShader = GetShader("Assets/Resources/ElementResource/YaoPin/Shader/fenmo_three.shader");
            }
        }

        /// <summary>
        /// In local mode, a path under Assets/Resources/ loses that 17-character prefix and its
        /// extension, because Resources.Load expects a path relative to a Resources folder with no
        /// extension. For example, Assets/Resources/A/b.mat becomes A/b. Other paths go to
        /// Resources.Load unchanged, and it returns null when nothing is found. In the other mode,
        /// the full path is loaded through an ElementAssetLoader that the using block disposes.
        /// </summary>
        Material GetMaterail(string MatPath)
        {
            Material mat = null;
            var commonUseResLocal = DependencyInjection.Container.Resolve<IVLabCommon>().UseLocalResource;
            if (commonUseResLocal)
            {
                if (MatPath.StartsWith("Assets/Resources/"))
                {
                    MatPath = MatPath.Substring(17);
                    var ext = Path.GetExtension(MatPath);
                    if (ext.Length > 0)
                    {
                        MatPath = MatPath.Substring(0, MatPath.Length - ext.Length);
                    }
                }
                mat = Resources.Load<Material>(MatPath);
            }
            else
            {
                using (var loader = new ElementAssetLoader("HuaXueYaoPin"))
                {
                    if (loader != null)
                    {
                        mat = loader.LoadAsset<Material>(MatPath);
                    }
                }
            }
            return mat;
        }

        /// <summary>
        /// Loads shaders with the same path handling and source choice as GetMaterail.
        /// </summary>
        Shader GetShader(string shaderPath)
        {
            Shader shader = null;
            var commonUseResLocal = DependencyInjection.Container.Resolve<IVLabCommon>().UseLocalResource;
            if (commonUseResLocal)
            {
                if (shaderPath.StartsWith("Assets/Resources/"))
                {
                    shaderPath = shaderPath.Substring(17);
                    var ext = Path.GetExtension(shaderPath);
                    if (ext.Length > 0)
                    {
                        shaderPath = shaderPath.Substring(0, shaderPath.Length - ext.Length);
                    }
                }
                shader = Resources.Load<Shader>(shaderPath);
            }
            else
            {
                using (var loader = new ElementAssetLoader("HuaXueYaoPin"))
                {
                    if (loader != null)
                    {
                        shader = loader.LoadAsset<Shader>(shaderPath);
                    }
                }
            }
            return shader;
        }

        //核心渐变层
        public FenMo fenmo = null;
        MeshRenderer meshRender = null;
        MeshRenderer centerMeshRender = null;
        GameObject RongQi = null;
        Dictionary<string, float> _cacheContent = null;
    }
}

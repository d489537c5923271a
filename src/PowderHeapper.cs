/*
 * Shows a powder heap or a spoonful of powder whose size follows a numeric amount and whose
 * material blends up to three substance textures. Init picks one prefab, creates it under this
 * object, caches its material and hides it. SetPowderHeapperValue only stores the amount;
 * SetPrefabsProperty later turns that amount into visibility and scale. SetTexture(JsonData[],
 * float[]) and UpdateRatios keep _PowderHeapDic, a map from texture path to ratio, and then call
 * SetTexture(float[]). That method sets the shader's layer count and blend textures from
 * CalculateBlendTex and from the descending order SetMixedTexture gives the map. Init must run
 * before any other method, because they all use the prefab instance it creates.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using System.Linq;
using System;

namespace VLabGeneralAbility
{
    /// <summary>
    /// 粉末堆物脚本，用于控制分堆/药匙内粉堆的状态，管理粉堆的prefab
    /// </summary>
    public class PowderHeapper : MonoBehaviour
    {
        /// <summary>
        /// 开始设置为空
        /// </summary>
        private double curvalue = 0;
        /// <summary>
        /// Prefab instance created by Init. It is null until then, so any method that touches it
        /// needs Init to have run first.
        /// </summary>
        private GameObject fendui = null;
        /// <summary>
        /// Per-renderer copy obtained through MeshRenderer.material, so shader properties set here
        /// change only this heap and not the shared asset.
        /// </summary>
        private Material FenDuiMat = null;
        /// <summary>
        /// 粉堆贴图混合路径
        /// </summary>
        public static readonly string BlendTexPath = "Assets/Resources/ElementResource/YaoPin/Jlx/Textures/BlendMixedTextures/";

        /// <summary>
        /// 粉堆/药匙prefab路径
        /// </summary>
        public static readonly string FenDuiPath = "ElementResource/YaoPin/Powder_FenDui";
        public static readonly string YaoChiPath = "ElementResource/YaoPin/Powder_YaoFen";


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

        private Dictionary<string, float> _cacheContent = null;

        /// <summary>
        /// initial the object as defalut
        /// </summary>
        /// <param name="root"></param>
        private Vector3 OriginScale;
        /// <summary>
        /// Chosen in Init from the argument, or forced to YaoChi by the parent's name;
        /// SetPrefabsProperty reads it to skip scaling for the spoon.
        /// </summary>
        private PowderHeapperType _type;
        public void Init(GameObject root, PowderHeapperType type = PowderHeapperType.FenDui)
        {
            var parentObj = this.transform;
            if (parentObj != null)
            {
                _type = type;

                // A parent named exactly "Yaochi" overrides the requested type, so the spoon
                // prefab is used whatever the caller passed. The object needs a parent here,
                // because the name is read from it.
                if (parentObj.parent.name.Equals("Yaochi"))
                    _type = PowderHeapperType.YaoChi;

                switch (_type)
                {
                    case PowderHeapperType.FenDui:
                        fendui = Instantiate(ChemistryLoadResource.GetChemistryResource<GameObject>(FenDuiPath));
                        // FenDui starts squashed on x. This 0.45 is both the minimum width and the
                        // base of the growth formula in SetPrefabsProperty and SetPowderHeapScale.
                        OriginScale = new Vector3(0.45f, 1, 1);
                        break;
                    case PowderHeapperType.YaoChi:
                        fendui = Instantiate(ChemistryLoadResource.GetChemistryResource<GameObject>(YaoChiPath));
                        OriginScale = Vector3.one;
                        break;

                }

                fendui.transform.SetParent(this.transform);
                fendui.transform.localPosition = Vector3.zero;
                fendui.transform.localRotation = Quaternion.identity;
                fendui.transform.localScale = OriginScale;
                FenDuiMat = fendui.GetComponent<MeshRenderer>().material;
                // Stays hidden until SetPrefabsProperty or SetTexture finds powder to show.
                fendui.SetActive(false);
            }
        }

        /// <summary>
        /// 初始化设置参数，获取粉堆对应的粉堆值
        /// </summary>
        /// <param name="value"></param>
        public void SetPowderHeapperValue(double value)
        {
            // Only records the amount. Nothing on screen changes until SetPrefabsProperty runs,
            // which SetTexture and UpdateRatios call first.
            if (curvalue != value)
            {
                curvalue = value;

            }
        }

        /// <summary>
        /// 根据发送过来的粉堆值设置显示的prefab及scale
        /// </summary>
        /// <returns>返回prefabs激活状态</returns>
        public bool SetPrefabsProperty()
        {
            // Amounts below 1e-7, including zero and negatives, count as empty: the heap is hidden
            // and the returned false stops SetTexture and UpdateRatios before they touch textures.
            if (curvalue < 1e-7)
            {
                fendui.SetActive(false);
                return false;
            }
            else
            {
                // Below 10 the heap keeps its base scale. This branch does not activate the
                // object; SetTexture(float[]) does that afterwards.
                if (curvalue - 10 < 0)
                {
                    fendui.transform.localScale = OriginScale;
                }
                else
                {
                    //如果是药匙的话不设置scale值
                    if (_type == PowderHeapperType.YaoChi)
                    {
                        fendui.SetActive(true);
                        return true;
                    }
                    //设置粉堆模型大小
                    float x = (float)curvalue * OriginScale.x * 0.05f + OriginScale.x;
                    SetPowderHeapScale(x);
                }
                return true;
            }
        }

        /// <summary>
        /// 设置模型大小，x设置范围为0.45-0.8
        /// </summary>
        /// <param name="scaleX"></param>
        public void SetPowderHeapScale(float scaleX)
        {
            // Keeps x between one and two times the base width, which is 0.45 to 0.9 for FenDui; y
            // and z stay at their base values.
            scaleX = Mathf.Clamp(scaleX, OriginScale.x, OriginScale.x * 2);
            var scale = OriginScale;
            scale.x = scaleX;
            fendui.transform.localScale = scale;
        }

        /// <summary>
        /// 设置贴图，给关联配方
        /// </summary>
        /// <param name="JDatas"></param>
        /// <param name="_matRatio"></param>
        public void SetTexture(JsonData[] JDatas, float[] _matRatio)
        {
            // An empty amount returns here and leaves the map and the material unchanged.
            if (!SetPrefabsProperty())
            {
                return;
            }

            var tempMatRatiio = _matRatio;
            //判断是否要设置混合贴图
            bool isSetMixed = false;


            //突然加入物质，如果字典数量小于url贴图字典数量，清空字典
            if (JDatas.Length < _PowderHeapDic.Count
                || _PowderHeapDic.Keys.Any(key => !JDatas.Any(j => j["TexturePath"].AsString.ToString() == key)))
            {
                // Fewer substances than stored paths, or a stored path no longer present, means one
                // was removed or replaced, so the map is rebuilt from this call's data.
                _PowderHeapDic.Clear();
            }
            //字典加入url，和数值
            for (int i = 0; i < tempMatRatiio.Length; i++)
            {
                // JDatas is indexed by each ratio's position, so it needs at least as many entries
                // as _matRatio, and each entry needs a TexturePath string.
                var url = JDatas[i]["TexturePath"].AsString.ToString();
                if (!_PowderHeapDic.ContainsKey(url))
                {
                    // A path not yet in the map means a new substance, which forces the texture
                    // slots to be reassigned below.
                    _PowderHeapDic.Add(url, tempMatRatiio[i]);
                    //如果突然加入了新物质要重新计算颜色
                    isSetMixed = true;
                }
                else
                {
                    _PowderHeapDic[url] = tempMatRatiio[i];
                }
            }

            //如果超过1，设置混合贴图
            if (_PowderHeapDic.Count > 1)
            {
                // With more than one substance the slots are always refreshed, because the ratios,
                // and with them the descending order that SetMixedTexture sorts by, may have
                // changed.
                isSetMixed = true;
            }
            //设置混合贴图
            if (isSetMixed)
            {
                SetMixedTexture();
            }
            SetTexture(tempMatRatiio);
        }

        /// <summary>
        /// 关联新物质时更新贴图字典
        /// </summary>
        /// <param name="matRatio"></param>
        public void UpdateRatios(JsonData[] JDatas, float[] matRatio)
        {
            if (!SetPrefabsProperty())
            {
                return;
            }
            for (int i = 0; i < matRatio.Length; i++)
            {
                var url = JDatas[i]["TexturePath"].AsString.ToString();
                // Only paths already in the map get new ratios. A path that is not present is
                // ignored here, whereas SetTexture(JsonData[], float[]) adds it.
                if (_PowderHeapDic.ContainsKey(url))
                {
                    _PowderHeapDic[url] = matRatio[i];
                }
            }
            SetTexture(matRatio);
        }

        /// <summary>
        /// Sets the shader's layer count _R from how many ratios were passed: one plain texture, a
        /// two-layer blend through _BlendTex, or a three-layer blend through _BlendTex1. When
        /// CalculateBlendTex gives no path, the count drops by one so the missing blend layer is
        /// not used. An empty array leaves _R unchanged and only activates the heap.
        /// </summary>
        public void SetTexture(float[] matRatio)
        {
            fendui.SetActive(true);
            //指代当前第几组贴图
            if (matRatio.Length == 1)
            {
                FenDuiMat.SetInt("_R", 1);
                FenDuiMat.SetTexture("_BlendTex", null);
                FenDuiMat.SetTexture("_BlendTex1", null);
            }
            else
            {
                // Re-sorting before CalculateBlendTex matters, because that method reads the first
                // entries of the map as the largest ratios.
                if (_PowderHeapDic.Count>1)
                SetMixedTexture();
                //给调取话单传递的路径名称
                var tempStr = CalculateBlendTex(matRatio);

                //双层混合的贴图
                if (matRatio.Length == 2)
                {
                    FenDuiMat.SetInt("_R", 2);
                    if (tempStr == null)
                    {
                        FenDuiMat.SetInt("_R", 1);
                        FenDuiMat.SetTexture("_BlendTex", null);
                    }
                    else
                    {
                        FenDuiMat.SetTexture("_BlendTex", ChemistryLoadResource.GetChemistryResource<Texture>(tempStr));
                    }
                }
                //三层混合的贴图
                else if (matRatio.Length >= 3)
                {
                    // Three or more ratios all use the three-layer setting, and _BlendTex is left
                    // as an earlier call set it.
                    FenDuiMat.SetInt("_R", 3);
                    if (tempStr == null)
                    {
                        FenDuiMat.SetInt("_R", 2);
                        FenDuiMat.SetTexture("_BlendTex1", null);
                    }
                    else
                    {
                        FenDuiMat.SetTexture("_BlendTex1", ChemistryLoadResource.GetChemistryResource<Texture>(tempStr));
                    }
                }
            }

        }

        /// <summary>
        /// 计算混合贴图
        /// </summary>
        public string CalculateBlendTex(float[] matRatio)
        {

            //混合贴图
            //如果是两种物质混合的话
            if (matRatio.Length == 2)
            {
                //获取list中第一个的值
                var firstValue = _PowderHeapDic.First().Value * 10;
                // Two substances: the first map entry's ratio, in rounded tenths, picks the blend
                // image. A ratio of 0.7 gives 10 - 7 = 3, so the path is BlendTexPath +
                // "Powder1_03". A ratio that rounds to 0 or 10 tenths means one substance fills
                // the heap, so no path is returned.
                double tempValue = 10 - Math.Round(firstValue);
                //如果为0的话就不传递图片
                if (tempValue == 10 || tempValue == 0)
                {
                    return null;
                }
                else
                {
                    string url = BlendTexPath + "Powder1_0" + tempValue;
                    return url;
                }
            }
            //如果是三种物质混合的话，只取前两个的比例
            else if (matRatio.Length >= 3)
            {
                // Three or more substances: the first two ratios the map yields, which are the
                // largest after SetMixedTexture, are summed and truncated to whole tenths before
                // rounding. For example, 0.5 + 0.25 = 0.75 becomes 7, and 10 - 7 = 3 gives
                // "Powder2_03". Sums of 0 or 10 tenths again return null.
                float selectedValue = 0;
                int tempIndex = 0;
                foreach (var tempPair in _PowderHeapDic)
                {
                    //只要前两个
                    if (tempIndex < 2)
                    {
                        selectedValue += tempPair.Value;
                        tempIndex++;
                    }
                }
                selectedValue = (int)(selectedValue * 10);
                double tempValue = 10 - Math.Round(selectedValue);
                if (tempValue == 10 || tempValue == 0)
                {
                    return null;
                }
                else
                {
                    string url = BlendTexPath + "Powder2_0" + tempValue;
                    return url;
                }
            }
            else
                return null;

        }

        /// <summary>
        /// 设置多种贴图的混合
        /// </summary>
        public void SetMixedTexture()
        {
            //贴图标签
            int mIndex = 1;
            // Copies the map into a list so it can be sorted; the loop below indexes the list, not
            // the map.
            List<KeyValuePair<string, float>> tempList = _PowderHeapDic.ToList();
            //排序
            if (tempList.Count > 1)
            {
                tempList.Sort(delegate (KeyValuePair<string, float> pair1, KeyValuePair<string, float> pair2)
                {
                    // The arguments are swapped so ratios sort from largest to smallest.
                    return pair2.Value.CompareTo(pair1.Value);
                });
                _PowderHeapDic.Clear();
                //转换为字典
                _PowderHeapDic = tempList.ToDictionary(item => item.Key, item => item.Value);
            }

            for (int i = 0; i < _PowderHeapDic.Count; i++)
            {
                // The shader has slots _PowderTex1 to _PowderTex3, so only the three largest
                // ratios get a texture and the rest are skipped.
                if (mIndex > 3)
                    return;
                var ItemStr = tempList[i].Key;
                string nameProperty = "_PowderTex" + mIndex.ToString();
                FenDuiMat.SetTexture(nameProperty, ChemistryLoadResource.GetChemistryResource<Texture>(ItemStr));
                mIndex++;
            }
        }

        /// <summary>
        /// 贴图路径及其比例
        /// </summary>
        private Dictionary<string, float> _PowderHeapDic = new Dictionary<string, float>();
    }
}

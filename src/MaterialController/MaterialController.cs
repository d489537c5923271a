/*
 * Changes materials, textures, colours and shader properties on a Renderer: either the one stored
 * by SetRender or one passed per call, with the passed one taking precedence. Path-based calls
 * load the asset from the asset bundle named in the constructor, through a loader created and
 * disposed for each load, then forward to private overloads that apply it. Most index checks log
 * through DebugLogWarning and skip the change instead of throwing. Writes go through
 * Renderer.materials, which gives the renderer its own material instances; the exception is index
 * 0 of SetMainColor, which uses a property block.
 */
using System;
using UnityEngine;
namespace VLabGeneralAbility.MaterialController
{
    /// <summary>
    /// 材质控制器
    /// </summary>
    public class MaterialController
    {
        /// <summary>
        /// Fallback renderer, used whenever a call is not given a renderer of its own.
        /// </summary>
        private Renderer render;
        private RalvoRo.ElementAssetLoader loader;
        /// <summary>
        /// Asset bundle name handed to every loader that Load creates.
        /// </summary>
        private string abName;
        /// <summary>
        /// 材质控制器
        /// </summary>
        /// <param name="_name">加载材质球的AB包名称，用来卸载加载的资源</param>
        public MaterialController(string _name)
        {
            abName = _name;
        }
        /// <summary>
        /// 设置Renderer
        /// </summary>
        /// <param name="_r">当别处使用单例模式共享材质球时可以使用此方法设置想要修改的物体Renderer</param>
        /// <returns></returns>
        public bool SetRender(Renderer _r)
        {
            // A null renderer is rejected and logged, so any previously set renderer stays in
            // place.
            if (_r == null)
            {
                DebugLogWarning(0);
                return false;
            }
            else
            {
                render = _r;
                return true;
            }
        }
        /// <summary>
        /// 更换材质球
        /// </summary>
        /// <param name="_matPath">材质球路径</param>
        /// <param name="_r">如果没有使用SetRender设置Renderer这里必须传入一个当前使用材质的Renderer</param>
        public void ChangeMat(string _matPath, Renderer _r = null)
        {
            // The renderer is checked before loading. A path that loads nothing makes the private
            // ChangeMat return without any change.
            if (!IsExitRender(_r)) return;
            Material mat = Load<Material>(_matPath);
            // Without an index, the material in slot 0 is replaced.
            ChangeMat(0, mat, _r);
        }
        /// <summary>
        /// 更换材质球
        /// </summary>
        /// <param name="_index">材质球索引</param>
        /// <param name="_matPath">材质球路径</param>
        /// <param name="_r">如果没有使用SetRender设置Renderer这里必须传入一个当前使用材质的Renderer</param>
        public void ChangeMat(int _index, string _matPath, Renderer _r = null)
        {
            if (!IsExitRender(_r)) return;
            Material mat = Load<Material>(_matPath);
            ChangeMat(_index, mat, _r);
        }
        /// <summary>
        /// 更换主纹理贴图
        /// </summary>
        /// <param name="_texPath">贴图路径</param>
        /// <param name="_r">如果没有使用SetRender设置Renderer这里必须传入一个当前使用材质的Renderer</param>
        public void ChangeTexture(string _texPath, Renderer _r = null)
        {
            if (!IsExitRender(_r)) return;
            Texture t = Load<Texture>(_texPath);
            ChangeTexture(0, t, _r);
        }

        /// <summary>
        /// 更换主纹理贴图
        /// </summary>
        /// <param name="_index">材质球索引</param>
        /// <param name="_texPath">贴图路径</param>
        /// <param name="_r">如果没有使用SetRender设置Renderer这里必须传入一个当前使用材质的Renderer</param>
        public void ChangeTexture(int _index, string _texPath, Renderer _r = null)
        {
            if (!IsExitRender(_r)) return;
            Texture t = Load<Texture>(_texPath);
            ChangeTexture(_index, t, _r);
        }
        /// <summary>
        /// 更换指定颜色（+特效）纹理贴图
        /// </summary>
        /// <param name="_index">材质球索引</param>
        /// <param name="_propertyName">颜色（+特效）通道</param>
        /// <param name="_texPath">贴图路径</param>
        /// <param name="_r">如果没有使用SetRender设置Renderer这里必须传入一个当前使用材质的Renderer</param>
        public void ChangeTexture(int _index, string _propertyName, string _texPath, Renderer _r = null)
        {
            if (!IsExitRender(_r)) return;
            Texture t = Load<Texture>(_texPath);
            ChangeTexture(_index, _propertyName, t, _r);
        }

        /// <summary>
        /// 把主纹理设为空
        /// </summary>
        /// <param name="_index">材质球索引</param>
        /// <param name="_r">如果没有使用SetRender设置Renderer这里必须传入一个当前使用材质的Renderer</param>
        public void SetEmptyMainTexture(int _index, Renderer _r = null)
        {
            if (!IsExitRender(_r)) return;
            Renderer r = (_r != null ? _r : render);
            // The index must lie in 0..materials.Length−1. With two materials, index 2 logs code 3
            // and changes nothing.
            if (_index >= r.materials.Length || _index < 0)
            {
                DebugLogWarning(3);
            }
            else
            {
                r.materials[_index].mainTexture = null;
            }

        }
        /// <summary>
        /// 设置指定属性float值
        /// </summary>
        /// <param name="_index">材质球索引</param>
        /// <param name="_propertyName">属性名称</param>
        /// <param name="_a">float值</param>
        /// <param name="_r">如果没有使用SetRender设置Renderer这里必须传入一个当前使用材质的Renderer</param>
        public void ChangeFloat(int _index, string _propertyName, float _a, Renderer _r = null)
        {
            if (!IsExitRender(_r)) return;
            Renderer r = (_r != null ? _r : render);
            if (r == null) return;
            if (_index >= r.materials.Length || _index < 0)
            {
                DebugLogWarning(3);
            }
            else
                r.materials[_index].SetFloat(_propertyName, _a);
        }
        /// <summary>
        /// 改变主颜色
        /// </summary>
        /// <param name="_index">材质球索引 0为带MaterialProperyBlock组件的材质球(用来优化STD球体，可以不改材质直接改颜色以节省性能)</param>
        /// <param name="_color">颜色</param>
        /// <param name="_r">如果没有使用SetRender设置Renderer这里必须传入一个当前使用材质的Renderer</param>
        public void SetMainColor(int _index, Color _color, Renderer _r = null)
        {
            Renderer r = (_r != null ? _r : render);
            if (r == null) return;
            // Index 0 uses a property block, which tints the renderer as a whole without creating
            // material instances and skips the range check. Other indices set the colour on that
            // material instance.
            if (_index == 0)
            {
                MaterialPropertyBlock block = new MaterialPropertyBlock();
                r.GetPropertyBlock(block);
                block.SetColor("_Color", _color);
                r.SetPropertyBlock(block);
            }
            else if (_index >= r.materials.Length || _index < 0)
            {
                DebugLogWarning(3);
            }
            else
                r.materials[_index].color = _color;
        }

        /// <summary>
        /// 设置指定颜色（+特效）值
        /// </summary>
        /// <param name="_index">材质球索引 0为带MaterialProperyBlock组件的材质球(用来优化STD球体，可以不改材质直接改颜色以节省性能)</param>
        /// <param name="_propertyName">颜色（+特效）通道</param>
        /// <param name="_color">颜色</param>
        /// <param name="_r">如果没有使用SetRender设置Renderer这里必须传入一个当前使用材质的Renderer</param>
        public void SetColor(int _index, string _propertyName, Color _color, Renderer _r = null)
        {
            Renderer r = (_r != null ? _r : render);
            if (r == null) return;
            if (_index >= r.materials.Length || _index < 0)
            {
                DebugLogWarning(3);
            }
            else
                r.materials[_index].SetColor(_propertyName, _color);
        }
        /// <summary>
        /// 常规属性设置
        /// </summary>
        /// <param name="_index">材质球索引</param>
        /// <param name="_propertyName">属性名称</param>
        /// <param name="value">float值（0-1之间）</param>
        /// <param name="_r">如果没有使用SetRender设置Renderer这里必须传入一个当前使用材质的Renderer</param>
        public void SetFloat(int _index, string _propertyName, float value, Renderer _r = null)
        {
            Renderer r = (_r != null ? _r : render);
            if (r == null) return;
            if (_index >= r.materials.Length || _index < 0)
            {
                DebugLogWarning(3);
            }
            else
                r.materials[_index].SetFloat(_propertyName, Mathf.Clamp(value, 0f, 1f));
        }
        /// <summary>
        /// 主纹理平铺偏移
        /// </summary>
        /// <param name="_index">材质球索引</param>
        /// <param name="_mapOffset">向量值</param>
        /// <param name="_r">如果没有使用SetRender设置Renderer这里必须传入一个当前使用材质的Renderer</param>
        public void SetMainTextureOffset(int _index, Vector2 _mapOffset, Renderer _r = null)
        {
            Renderer r = (_r != null ? _r : render);
            if (r == null) return;
            if (_index >= r.materials.Length || _index < 0)
            {
                DebugLogWarning(3);
            }
            else
                r.materials[_index].mainTextureOffset = _mapOffset;
        }
        /// <summary>
        /// 指定纹理平铺偏移
        /// </summary>
        /// <param name="_index">材质球索引</param>
        /// <param name="propertyName">属性名称 ，如（_MainTex）</param>
        /// <param name="_mapOffset">向量值</param>
        public void SetTextureOffset(int _index, string propertyName, Vector2 _mapOffset, Renderer _r = null)
        {
            Renderer r = (_r != null ? _r : render);
            if (r == null) return;
            if (_index >= r.materials.Length || _index < 0)
            {
                DebugLogWarning(3);
            }
            else
                r.materials[_index].SetTextureOffset(propertyName, _mapOffset);
        }
        /// <summary>
        /// 指定纹理缩放扩大
        /// </summary>
        /// <param name="_index">材质球索引</param>
        /// <param name="propertyName">属性名称 ，如（_MainTex）</param>
        /// <param name="_mapOffset">向量值</param>
        /// <param name="_r">如果没有使用SetRender设置Renderer这里必须传入一个当前使用材质的Renderer</param>
        public void SetTextureScale(int _index, string propertyName, Vector2 _mapOffset, Renderer _r = null)
        {
            Renderer r = (_r != null ? _r : render);
            if (r == null) return;
            if (_index >= r.materials.Length || _index < 0)
            {
                DebugLogWarning(3);
            }
            else
                r.materials[_index].SetTextureScale(propertyName, _mapOffset);
        }

        private T Load<T>(string _assetsPath) where T : UnityEngine.Object
        {
            // An empty path returns null before any loader is created, and callers treat null as
            // nothing to change.
            if (string.IsNullOrEmpty(_assetsPath)) return null;
            T t = null;
            // The using block disposes the loader as soon as the asset is read, so a new loader is
            // created and disposed for every load.
            using (loader = new RalvoRo.ElementAssetLoader(abName))
            {
                if (loader != null)
                {
                    t = loader.LoadAsset<T>(_assetsPath);
                }
            }
            return t;
        }
        private void ChangeMat(int _index, Material _m, Renderer _r = null)
        {
            if (_m == null) return;
            Renderer r = (_r != null ? _r : render);
            if (_index >= r.materials.Length || _index < 0)
            {
                return;
            }
            // Renderer.materials returns a copy of the array, so the edited array has to be
            // assigned back for the new material to take effect.
            Material[] mats = r.materials;
            mats[_index] = _m;
            r.materials = mats;
        }
        private void ChangeTexture(int _index, Texture _t, Renderer _r = null)
        {
            if (_t == null) return;
            Renderer r = (_r != null ? _r : render);
            r.materials[_index].mainTexture = _t;
        }
        private void ChangeTexture(int _index, string _propertyName, Texture _t, Renderer _r = null)
        {
            Renderer r = (_r != null ? _r : render);
            if (_t == null) return;
            if (_index >= r.materials.Length || _index < 0)
            {
                DebugLogWarning(3);
            }
            else
                r.materials[_index].SetTexture(_propertyName, _t);
        }
        /// <summary>
        /// Passes when either the stored or the passed renderer exists. It does not check which one
        /// the caller will actually use.
        /// </summary>
        private bool IsExitRender(Renderer _r = null)
        {
            if (render == null && _r == null)
            {
                DebugLogWarning(0);
                return false;
            }
            else return true;
        }
        /// <summary>
        /// Maps a code to an error log: 0 is a missing renderer, 1 a missing material, 2 a missing
        /// texture and 3 an index out of range. Any other code logs nothing.
        /// </summary>
        private void DebugLogWarning(int _type)
        {
            switch (_type)
            {
                case 0:
                    Debug.LogError("the Render component is null , please check it out!");
                    break;
                case 1:
                    Debug.LogError("the Mat object is null, please check the asset path");
                    break;
                case 2:
                    Debug.LogError("the Texture object is null, please check the asset path");
                    break;
                case 3:
                    Debug.LogError("the index is out of range the length of materials");
                    break;
                default:
                    break;
            }
        }
    }
}

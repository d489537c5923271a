/*
 * Links a draggable scene element to a floating scrollbar so that both show the same 0–1 progress,
 * and reports every change to a callback supplied from Lua. InitSliderValue resolves the element,
 * normalises the axis and display codes, and resets the defaults. It then creates an
 * InteractiveSlider on the element and a ScrollBarSliderDisPlay on a new sibling object. Dragging
 * the element flows into SetScrollbarValue, and moving the bar flows into SetInteractiveValue,
 * which moves the element by the change since the last known value. Clicking the element shows the
 * bar unless it has been disabled through SetScrollbarAcitve.
 */
using System;
using SRInputInteractiveLib;
using UnityEngine;
using VLabFramework;


namespace VLabGeneralAbility
{
    /// <summary>
    /// UI 交互式滚动条 滑块位置控制器 T
    /// </summary>
    public class UISliderValueDisplay : MonoBehaviour
    {
        private Transform ElementTrs = null;//交互物体模型坐标
        string strAxisKeyName = "";//按键名称

        /// <summary>
        /// Last progress shared by both directions; SetInteractiveValue subtracts it to get the
        /// element's move distance.
        /// </summary>
        float currentAount = 0;//当前数值大小

        float scrollbarScale = 1;//滚动条缩放尺寸
        bool scrollbarActive = true;//滚动条状态
        Vector3 scrollbarPosition = new Vector3(0,150,0);//滚动条位置信息

        private SliderType sliderType;//滑块移动方向
        private UITextShowType textshowType;//UI显示类型

        Coroutine showtips = null;//显示协程的引用

        private InteractiveSlider interactiveSlider;
        private ScrollBarSliderDisPlay scrollbar;

        /// <summary>
        /// 初始化交互满滚动条UI
        /// </summary>
        /// <param name="elementPath">交互元件模型</param>
        /// <param name="startValue">滑动轴起始值</param>
        /// <param name="endValue">想滑动轴结束值</param>
        /// <param name="slidertypeValue">移动轴枚举类型，0：x 1：y 2：z</param>
        /// <param name="textshowTypeValue">显示类型枚举类型0：angle 1:percent 2:calibration </param>
        /// <param name="_luaActCallBack">lua传入回调控制柄</param>
        public void InitSliderValue(string elementPath,float startValue, float endValue,float slidertypeValue, float textshowTypeValue, System.Action<float> _luaActCallBack)
        {
            if (!string.IsNullOrEmpty(elementPath))
            {
                try
                {
                    // Transform.Find returns null for a missing path, and reading .transform from
                    // that null throws, so the catch is the path that handles a missing element.
                    ElementTrs = transform.Find(elementPath).transform;
                }
                catch
                {
                    Debug.LogError("UISliderValueDisplay Init error ： ElementTrs is null");
                    return;
                }
                
                if (ElementTrs != null)
                {
                    LuaCallBack = _luaActCallBack;
                    // Codes outside 0–2 fall back to 0; fractions are truncated afterwards, so 1.7
                    // becomes 1.
                    if (slidertypeValue > 2f || slidertypeValue < 0) slidertypeValue = 0f;
                    if (textshowTypeValue > 2f || textshowTypeValue < 0) textshowTypeValue = 0f;
                    slidertypeValue = (int)slidertypeValue;
                    textshowTypeValue = (int)textshowTypeValue;
                    // Resets scale, position and the active flag, so values set before
                    // initialisation are overwritten; it also sets the axis key name used by the
                    // next line.
                    InitDefaultValue(textshowTypeValue, slidertypeValue);
                    InitUIDisplay(ElementTrs, strAxisKeyName, sliderType, startValue, endValue, textshowType, scrollbarScale, scrollbarPosition);
                }
                
            }
            else {
                Debug.LogError("UISliderValueDisplay Init error ： elementPath is null");
            }
        }
        /// <summary>
        /// 设置滚轮缩放尺寸
        /// </summary>
        public bool SetScrollBarScale(float ScrollbarScale)
        {
            try
            {
                // Scales at or below 0.1 become 0.1, then are truncated to two decimals: 1.237
                // becomes 1.23.
                if (ScrollbarScale <= 0.1f)
                {
                    ScrollbarScale = 0.1f;
                }
                scrollbarScale = FloatRetainTwoDecimals(ScrollbarScale);
                // Throws before initialisation because scrollbar is still null; the catch turns
                // that into a false return.
                scrollbar.SetScrollBarScale(scrollbarScale);
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 设置滚轮位置
        /// </summary>
        public bool SetScrollBarPosition(Vector3 ScrollbarPosition)
        {
            try
            {
                scrollbarPosition = ScrollbarPosition;
                scrollbar.SetScrollBarPosition(scrollbarPosition);
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 设置滚轮显示或隐藏状态
        /// </summary>
        public bool SetScrollbarAcitve(bool state)
        {
            // Only stores the flag; it takes effect the next time the element is clicked and
            // SetScrollbarState runs.
            scrollbarActive = state;
            return true;
        }


        /// <summary>
        /// 设置滚轮文字显示或隐藏状态
        /// </summary>
        public bool SetScrollbarTextActive(bool isActive)
        {
            try
            {
                scrollbar.SetTextAcitve(isActive);
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 初始化默认参数
        /// </summary>
        private void InitDefaultValue(float textshowTypeValue,float slidertypeValue)
        {
            strAxisKeyName = "mastercontrol" + 0;
            scrollbarScale = 1;
            scrollbarPosition = new Vector3(0, 150, 0);
            scrollbarActive = true;
            foreach (object _item in Enum.GetValues(typeof(SliderType)))
            {
                if ((int)_item == slidertypeValue)
                    sliderType = (SliderType)_item;
            }
            foreach (object _item in Enum.GetValues(typeof(UITextShowType)))
            {
                if ((int)_item == textshowTypeValue)
                    textshowType = (UITextShowType)_item;
            }
        }

        /// <summary>
        /// 创建F交互BUFF
        /// </summary>
        private void InitUIDisplay(Transform ElementTrs, string strAxisKeyName, SliderType sliderType, float startValue, float endValue, UITextShowType textshowType, float scrollbarScale, Vector3 scrollbarPosition)
        {
            GameObject _uiSliderShowGameObject = new GameObject("UISliderShowGameObject");
            // The display object becomes a sibling of the element at the element's world position,
            // with zero local rotation and unit scale.
            _uiSliderShowGameObject.transform.SetParent(ElementTrs.parent.transform);
            _uiSliderShowGameObject.transform.position = ElementTrs.transform.position;
            _uiSliderShowGameObject.transform.localEulerAngles = Vector3.zero;
            _uiSliderShowGameObject.transform.localScale = Vector3.one;

            interactiveSlider = ElementTrs.gameObject.AddComponent<InteractiveSlider>();

            scrollbar = _uiSliderShowGameObject.gameObject.AddComponent<ScrollBarSliderDisPlay>();

            // Both callbacks are handed over before the scrollbar exists; they only fire later, on
            // a drag or a click.
            interactiveSlider.InitInteractiveSlider(ElementTrs.gameObject, strAxisKeyName, sliderType, startValue, endValue, SetScrollbarValue, SetScrollbarState);

            scrollbar.InitScrollBarSlider(scrollbarScale, scrollbarPosition, endValue, textshowType,SetInteractiveValue);

            // Copies the initial progress before seeding the bar, so the change event from
            // SetValue yields a zero delta and SetSlidePosition returns without moving the
            // element.
            currentAount = interactiveSlider.currentAount;
            // A failed init leaves -1 here, and the bar is then left unseeded.
            if(currentAount >= 0f && currentAount <= 1f)
            {
                SetScrollbarValue(currentAount);
            }
        }

        /// <summary>
        /// 设置滚轮显示值
        /// </summary>
        /// <param name="value"></param>
        private void SetScrollbarValue(float value)
        {
            // Writing the bar raises its change event, which reaches SetInteractiveValue; during a
            // drag the element ignores that delta.
            scrollbar.SetValue(value);
            currentAount = value;
            LuaCallBack?.Invoke(value);
        }

        /// <summary>
        /// 设置滚轮是否显示
        /// </summary>
        private void SetScrollbarState(bool active)
        {
            if(scrollbarActive)
                scrollbar.SetScrollbarActive(active);
            else
                scrollbar.SetScrollbarActive(false);
        }

        /// <summary>
        ///  设置F交互值
        /// </summary>
        private void SetInteractiveValue(float value)
        {
            // Example: progress at 0.30 and a bar value of 0.45 give a 0.15 delta, which
            // SetSlidePosition scales by the element's start-to-end distance.
            float posChange = value - currentAount;
            currentAount = value;
            LuaCallBack?.Invoke(currentAount);
            interactiveSlider.SetSlidePosition(posChange);
        }

        /// <summary>
        /// 浮点数保留两位小数
        /// </summary>
        /// <param name="_value"></param>
        /// <returns></returns>
        private float FloatRetainTwoDecimals(float _value)
        {
            float _cache = _value;
            // Truncates toward zero rather than rounding: 0.999 becomes 0.99.
            int _cacheint = (int)(_cache * 100);
            _cache = _cacheint / 100f;
            return _cache;
        }

        /// <summary>
        /// lua传入的数值变化回调
        /// </summary>
        private System.Action<float> LuaCallBack = null;
    }
}

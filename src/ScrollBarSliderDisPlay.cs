/*
 * Builds and drives a world-positioned UI scrollbar that shows a 0–1 value, with an optional
 * percentage label on its handle. InitScrollBarSlider asks the ScrollBarCtrl base to instantiate
 * the canvas prefab, then looks up the bar, the handle label and the caption inside that clone. It
 * writes the caption for the chosen display type and wraps the label background in its own parent
 * so the label can be toggled as a group. User changes to the bar go out through the stored
 * callback, while SetValue pushes values in from code. Update hides the bar when any mouse button
 * is pressed outside its rectangle.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace VLabGeneralAbility
{
    /// <summary>
    /// 交互式滚动条UI创建类, 由UISliderDisPlay内调用
    /// </summary>
    public class ScrollBarSliderDisPlay : ScrollBarCtrl, IScrollBarSliderDisPlay
    {
        /// <summary>
        /// Resource path handed to the base Init; the Find paths below expect its clone to appear
        /// as "ScrollbarCanvas(Clone)" under this object.
        /// </summary>
        string SCROLLBAR_PATH = "Prefabs/ScrollbarCanvas";
        private float _Scale;

        private UnityAction<float> callBack;
        private UITextShowType textshowType;

        private GameObject scrollbar;
        private GameObject TextParentObj;
        private GameObject TextBg;
        private Scrollbar process;
        private Text angleText;

        /// <summary>
        /// 初始化交互式滚动条
        /// </summary>
        /// <param name="barScale">滚动条缩放尺寸</param>
        /// <param name="barPosition">滚动条位置信息</param>
        /// <param name="endValue">滚动显示终点值</param>
        /// <param name="_textshowType">显示类型</param>
        /// <param name="callback">滚动回馈</param>
        public void InitScrollBarSlider(float barScale, Vector3 barPosition, float endValue, UITextShowType _textshowType, UnityAction<float> callback)
        {
            Scale = barScale;
            textshowType = _textshowType;
            callBack = callback;
            Init(SCROLLBAR_PATH,Quaternion.identity, barPosition, Vector3.one * Scale, endValue);

            // These lookups depend on Init having already created the clone, so they must stay
            // after the Init call.
            scrollbar = transform.Find("ScrollbarCanvas(Clone)/ScrollbarBg").gameObject;
            process = scrollbar.transform.Find("Scrollbar").GetComponent<Scrollbar>();
            TextBg = scrollbar.transform.Find("Scrollbar/progressImage/Handle/angleBg").gameObject;
            angleText = scrollbar.transform.Find("Scrollbar/progressImage/Handle/angleBg/angle_value").GetComponent<Text>();

            // Fires for both user drags and programmatic writes to process.value, so SetValue also
            // routes through ValueChange and the callback.
            process.onValueChanged.AddListener((value) => ValueChange(value));

            Text targetText = scrollbar.transform.Find("AngleText").GetComponent<Text>();

            switch(textshowType)
            {
                case UITextShowType.Angle:
                    targetText.text = "角度";
                    break;
                case UITextShowType.Percent:
                    targetText.text = "百分比";
                    break;
                case UITextShowType.Calibration:
                    targetText.text = "电阻";
                    break;
            }

            // The new parent sits at zero local offset with unit scale under the handle, so TextBg
            // keeps its place when reparented, and SetTextAcitve can hide it with a single
            // SetActive.
            TextParentObj = new GameObject("TextParentObj");
            TextParentObj.transform.SetParent(TextBg.transform.parent);
            TextParentObj.transform.localPosition = Vector3.zero;
            TextParentObj.transform.localScale = Vector3.one;
            TextParentObj.transform.localRotation = Quaternion.identity;
            TextBg.transform.SetParent(TextParentObj.transform);
        }

        /// <summary>
        /// 设置滚动条大小
        /// </summary>
        public float Scale { get => _Scale; set => _Scale = value; }

        /// <summary>
        /// 设置滚动条大小
        /// </summary>
        /// <param name="scrollbarScale"></param>
        public void SetScrollBarScale(float scrollbarScale)
        {
           Scale = scrollbarScale;
           // Rescales the ScrollbarBg child directly, rather than the scale given to Init at
           // creation.
           scrollbar.transform.localScale = Scale * Vector3.one;
        }

        /// <summary>
        /// 设置滚动条位置
        /// </summary>
        /// <param name="scrollbarPosition"></param>
        public void SetScrollBarPosition(Vector3 scrollbarPosition)
        {
           Vector3 _cachePos = scrollbarPosition;
           scrollbar.transform.localPosition = _cachePos;
        }

        /// <summary>
        /// 设置滚动条文字是否显示
        /// </summary>
        /// <param name="isActive"></param>
        public void SetTextAcitve(bool isActive)
        {
            TextParentObj.SetActive(isActive);
        }

        /// <summary>
        /// 设置滚动条值
        /// </summary>
        /// <param name="value"></param>
        public void SetValue(float value)
        {
            float _cacheValue = value;
            // Out-of-range input is clamped before it reaches the bar: 1.3 shows as full, -0.2 as
            // empty.
            _cacheValue = Mathf.Clamp01(_cacheValue);
            process.value = _cacheValue;
            // The label is refreshed here as well as in ValueChange, so it stays correct even if
            // assigning the same value raises no change event.
            SetTextValue(_cacheValue);
        }

        /// <summary>
        /// 设置文本显示
        /// </summary>
        /// <param name="process"></param>
        public void SetTextValue(float process)
        {
            switch (textshowType)
            {
                case UITextShowType.Angle:
                    // The Angle display shows the caption only; the handle label is cleared.
                    angleText.text = "";
                    break;
                case UITextShowType.Percent:
                    // Truncates to one decimal place: 0.4567 becomes 456 and then 45.6, shown as
                    // "45.6%".
                    float percentValue = (int)(process*1000);
                    percentValue = percentValue / 10;
                    angleText.text = percentValue.ToString() + "%";
                    break;
                case UITextShowType.Calibration:
                    break;
            }
        }

        private void ValueChange(float value)
        {
            // The callback runs before the label refresh, so the owner sees the new value first.
            callBack.Invoke(value);
            SetTextValue(value);
        }

        private void Update()//用于检测UI范围外的鼠标点击关闭 滚动窗口
        {

            // Any of the three mouse buttons counts as a click; GetActiveSelf and
            // SetScrollbarActive come from the ScrollBarCtrl base.
            if (Input.GetMouseButtonDown(0)||Input.GetMouseButtonDown(1)||Input.GetMouseButtonDown(2))
            {
                if (GetActiveSelf())
                {
                    Vector3 _pointPositon = Input.mousePosition;
                    bool _enabled = IsPointerOnUI(_pointPositon, scrollbar.transform as RectTransform);
                    if (!_enabled)
                    {
                       SetScrollbarActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// 检测鼠标停留的UI面板（Panel）范围
        /// </summary>
        public static bool IsPointerOnUI(Vector2 pointPosition, RectTransform rectTransform, Camera camera=null)
        {
            Vector2 _localPosition;
            // Converts the point with a null camera, which RectTransformUtility treats as a
            // screen-space overlay canvas; a point that cannot be converted counts as outside.
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, pointPosition, null, out _localPosition))
            {
                if (rectTransform.rect.Contains(_localPosition)) //这里应该是检测鼠标是否在RectTransform中绝对点 
                {
                    return true;
                }
            }
            return false;
        }
    }
}

/*
 * Makes a scene element draggable along one local axis between a start and an end coordinate, and
 * reports drag progress as a 0–1 fraction measured from start toward end. InitInteractiveSlider
 * reads the element's current position through GetCurrentAmount and rejects positions outside the
 * range. It then registers a slider component whose updates flow through OnDrag into the caller's
 * callback, and a click component that asks the caller to show its UI. SetSlidePosition handles
 * the reverse direction: it moves the element by a progress delta and ignores that delta while a
 * drag is in progress.
 */
using System;
using SRInputInteractiveLib;
using SRInputPerformanceLib;
using UnityEngine;
using UnityEngine.Events;
using VLabFramework;

namespace VLabGeneralAbility
{
    /// <summary>
    /// F 交互滑动条
    /// </summary>
    public class InteractiveSlider : MonoBehaviour,IInteractiveSlider,NDVLab.LabEvent.IMsgReceiver
    {
        /// <summary>
        /// Receives the slider component's id first, then is overwritten by the id of the click
        /// component created on the same element.
        /// </summary>
        private int ObjId = 0;
        private float EndValue = 0;
        private float StartValue = 0;
        /// <summary>
        /// Absolute distance between StartValue and EndValue, used to convert progress fractions
        /// into axis units and back.
        /// </summary>
        private float AmountValue = 0;
        /// <summary>
        /// Element's local coordinate on the slide axis, captured by GetCurrentAmount and checked
        /// against the min..max range.
        /// </summary>
        private float OriginPosValue = 0;

        private bool isDraging = false;

        /// <summary>
        /// Progress from StartValue toward EndValue in 0..1, or -1 when initialisation rejected the
        /// starting position; UISliderValueDisplay reads it right after init.
        /// </summary>
        public float currentAount = 0;
        private SliderType sliderType;

        private UnityAction<float> callBack;
        private UnityAction<bool> showCallBack;
        /// <summary>
        /// 初始化交互脚本，并添加至element模型上
        /// </summary>
        /// <param name="element">物理模型模型</param>
        /// <param name="strAxisKeyName">按键名字</param>
        /// <param name="slidertype">移动轴</param>
        /// <param name="startValue">初始值</param>
        /// <param name="endValue">结束值</param>
        /// <param name="callback">每帧回调方法</param>
        public void InitInteractiveSlider(GameObject element, string strAxisKeyName, SliderType slidertype, float startValue, float endValue, UnityAction<float> callback,UnityAction<bool> showcallback)
        {
            sliderType = slidertype;
            callBack = callback;
            EndValue = endValue;
            StartValue = startValue;
            showCallBack = showcallback;
            float min = 0;
            float max = 0;
            // The range handed to the slider component must be ascending, so min and max are
            // sorted here while StartValue and EndValue keep the caller's direction.
            if (EndValue < StartValue)
            {
                min = EndValue;
                max = StartValue;
                AmountValue = StartValue - EndValue;
            }
            else {
                min = StartValue;
                max = EndValue;
                AmountValue = EndValue - StartValue;
            }
            // Must run before the range check below, because it is what fills in OriginPosValue.
            currentAount = GetCurrentAmount(max);
            if (currentAount < 0 || currentAount>1 || OriginPosValue< min || OriginPosValue>max)
            {
                // -1 marks a failed init; no components are created, and the caller skips seeding
                // its scrollbar from this value.
                currentAount = -1;
                Debug.LogError("UISliderValueDisplay Init error ：起点值、终点值有误，请重新确认");
                return;
            }
            SRPerformanceFacade.CreatePerformance<ISRPartSliderComponent>(element, "", out ObjId);
            SRPerformanceFacade.GetPerformance<ISRPartSliderComponent>(ObjId).SetPartSliderRange(sliderType, min, max);

            SRPerformanceFacade.GetPerformance<ISRPartSliderComponent>(ObjId).SetCallBack(strAxisKeyName, actionInfo =>
            {
                if (actionInfo.m_strType == "SliderUpdate")
                {
                    // Set while a drag is under way, so SetSlidePosition ignores the echo of this
                    // update coming back through the scrollbar.
                    isDraging = true;
                    float value = actionInfo.m_fProcess;
                    // The component works on the ascending min..max range, so when the slider runs
                    // backwards the process is mirrored to stay measured from StartValue, matching
                    // GetCurrentAmount.
                    if (EndValue < StartValue) value = 1f-value;
                    OnDrag(value);
                }
                if (actionInfo.m_strType == "SliderEnd")
                {
                    isDraging = false;
                }
            }); 
            string objectname = element.transform.name;
            SRPerformanceFacade.CreatePerformance<ISRClickComponent>(element, "", out ObjId);
            SRPerformanceFacade.GetPerformance<ISRClickComponent>(ObjId).SetCallBack(strAxisKeyName, actionInfo =>
            {
                // Only clicks that hit an object with this element's name open the UI.
                if (actionInfo.m_goInteractiveObj.name.Equals(objectname))
                {
                    showCallBack?.Invoke(true);
                }
            });
        }

        /// <summary>
        /// 获取晨动比例
        /// </summary>
        private float GetCurrentAmount(float max)
        {
            float amount = 0;
            switch (sliderType)
            {
                case SliderType.x:
                    // Example: start 0, end 2, position 0.5 gives 1 - 1.5/2 = 0.25; with start 2
                    // and end 0 the same position gives 0.25, which is then flipped to 0.75, i.e.
                    // (2 - 0.5) / 2.
                    amount =1f - Math.Abs(transform.localPosition.x- max) / AmountValue;
                    if (EndValue < StartValue) amount = 1f - amount;
                    OriginPosValue = transform.localPosition.x;
                    break;
                case SliderType.y:
                    amount = 1f-Math.Abs(transform.localPosition.y- max) / AmountValue;
                    if (EndValue < StartValue) amount = 1f - amount;
                    OriginPosValue = transform.localPosition.y;
                    break;
                case SliderType.z:
                    amount = 1f-Math.Abs(transform.localPosition.z- max) / AmountValue;
                    if (EndValue < StartValue) amount = 1f - amount;
                    OriginPosValue = transform.localPosition.z;
                    break;
            }
            return amount;
        }
        /// <summary>
        /// 通过设置传送带位置，滑动块随动。
        /// </summary>
        public void SetSlidePosition(float value)
        {
            // A positive progress delta must move the element toward EndValue, which lies on the
            // negative side of the axis when the range is reversed.
            if (EndValue < StartValue) value =  - value;
            // Skipping during a drag breaks the loop in which a drag updates the scrollbar, the
            // scrollbar reports a change, and that change would move the element a second time.
            if (value == 0f || isDraging) return;
            switch (sliderType)
            {
                case SliderType.x:
                    transform.localPosition += new Vector3(value * AmountValue,0,0);
                    break;
                case SliderType.y:
                    transform.localPosition += new Vector3(0, value * AmountValue,0);
                    break;
                case SliderType.z:
                    transform.localPosition += new Vector3(0, 0, value * AmountValue);
                    break;
            }
            // currentAount follows the bar's change in progress, not the sign of the flipped value.
            currentAount += (EndValue < StartValue) ? -value : value;
        }

        public void EndDrag()
        {
        }

        public void OnDrag(float prcess)
        {
            // Receives progress already oriented from start to end, as produced by the
            // SliderUpdate handler.
            callBack.Invoke(prcess);
        }
    }
}

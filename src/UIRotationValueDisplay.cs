/*
 * Links one scene element to a rotation ring, a slider and hand rotation, and keeps a single 0..1
 * value in currentAount. Each change is reported to a Lua-side callback together with the current
 * input event name. Init checks its inputs, fills in defaults, creates a display object beside the
 * element, adds InteractiveRotate to the element, and adds the ring and slider components to the
 * display object. Values then arrive three ways: drags through SetValueAndActive, slider moves
 * through SetElementRotateAndValue, and scripted angles through SetRotationAngle, and each path
 * updates the other views. SetRootGameObject must run before Init, because the ring scale is read
 * from the root's "GameObjScale" child.
 */
using UnityEngine;
using NDVLab.LabFramework;
using Autofac;
using SRInputPerformanceLib;
using SRInputInteractiveLib;
using ObjectComponentMechanicRuntime;
using System;

namespace VLabGeneralAbility
{
    public class UIRotationValueDisplay : MonoBehaviour
    {
        private float currentAount = .0f; //当前值，0-1

        private Transform ElementTrs;

        private CircleRotateDisplay circleObj;
        private ScrollBarRotateDisPlay scrollbarObj;
        private InteractiveRotate interactiveObj;

        private bool circleActive;
        private bool scrollbarActive;

        private float radius;
        private float scrollbarScale;
        private float maxAngle;
        private bool isShowCirText;
        private string strAxisKeyName;
        private GameObject rootGameObj;
        private Vector3 scrollbarPosition;
        private RotateType rotatetype;
        private Action<float, string> LuaCallback;
        private string elementGuid;
        /// <summary>
        /// Valid only after Init has created interactiveObj.
        /// </summary>
        public string eventType
        {
            get
            {
                return interactiveObj.eventType;
            }
        }
        public void Init(string elementPath,int rotatetypeValue, bool isLimitAngle, float startangle, float maxangle, bool isAngleOrPercent, Action<float, string> _luaactcallback)
        {
            if (!string.IsNullOrEmpty(elementPath))
            {
                try
                {
                    // The path is relative to this object. A missing path makes Find return null,
                    // so reading .transform throws and the error is logged here.
                    ElementTrs = transform.Find(elementPath).transform;
                }
                catch (Exception e)
                {
                    Debug.LogError("Error: " + e.Message);
                    return;
                }
                if (ElementTrs != null)
                {
                    // Out-of-range type values fall back to 0, and InitDefalutValue maps the
                    // integer onto RotateType by numeric value.
                    if (rotatetypeValue > 2 || rotatetypeValue < 0)
                        rotatetypeValue = 0;
                    if (startangle<0 || startangle>360)
                        startangle = 0;
                    InitDefalutValue(rotatetypeValue);
                    // Worked examples: limited with maxangle 900 gives 720, unlimited always gives
                    // 360, and a maxangle of 0 or less gives 1. A start angle outside 0..360, or
                    // above the resulting max, resets to 0. Both values are then truncated to
                    // whole degrees.
                    maxAngle = isLimitAngle?maxangle:360;
                    maxAngle = maxAngle <= 0 ? 1 : maxAngle;
                    maxAngle = maxAngle > 720 ? 720 : maxAngle;
                    if (startangle > maxAngle)
                        startangle = 0;

                    startangle = (int)startangle;
                    maxAngle = (int)maxAngle;
                    InitUIDisplay(ElementTrs, strAxisKeyName, isLimitAngle, rotatetype, startangle, true, radius, maxAngle, isShowCirText, isAngleOrPercent, scrollbarScale, scrollbarPosition);
                    // The callback is assigned after InitUIDisplay, so the initial value pushes
                    // made during setup do not reach it.
                    LuaCallback = _luaactcallback;
                }
            }
            else
            {
                Debug.LogError("UIRatationValueDisplay Init error ： elementPath is null");
            }
        }
        /// <summary>
        /// Each of these setters returns false instead of throwing when the call fails, for example
        /// before Init has created the components.
        /// </summary>
        public bool SetCirclePos(Vector3 pos)
        {
            try
            {
                circleObj.SetCirClePosition(pos);
            }
            catch
            {
                return false;
            }
            return true;
        }
        public bool SetCircleRotation(Vector3 eulerAngles)
        {
            try
            {
                circleObj.SetCirCleRotation(eulerAngles);
            }
            catch
            {
                return false;
            }
            return true;
        }
        public bool SetCircleRadius(float Radius)
        {
            try
            {
                radius = Radius;
                // The radius is floored at 0.1 and truncated to two decimals, so 1.239 becomes
                // 1.23.
                if (radius <= 0.1f)
                {
                    radius = 0.1f;
                }
                radius = FloatRetainTwoDecimals(radius);
                circleObj.SetCirCleRadius(radius);
            }
            catch
            {
                return false;
            }
            return true;
        }
        public void SetCircleActiveState(bool state)
        {
            // Only takes effect on the next value update, where SetCircleValueAndActive checks it.
            circleActive = state;
        }
        public bool SetCircleIsShowCirText(bool isshowCirText)
        {
            try
            {
                circleObj.SetCircleIsShowCirText(isshowCirText);
            }
            catch
            {
                return false;
            }
            return true;
        }
        public bool SetScrollBarScale(float ScrollbarScale)
        {
            try
            {
                if (ScrollbarScale <= 0.1f)
                {
                    ScrollbarScale = 0.1f;
                }
                scrollbarScale = FloatRetainTwoDecimals(ScrollbarScale);
                scrollbarObj.SetScrollBarScale(scrollbarScale);
            }
            catch
            {
                return false;
            }
            return true;
        }
        public bool SetScrollBarPosition(Vector3 ScrollbarPosition)
        {
            try
            {
                scrollbarPosition = ScrollbarPosition;
                scrollbarObj.SetScrollBarPosition(scrollbarPosition);
            }
            catch
            {
                return false;
            }
            return true;
        }
        public bool SetDirection(bool direction)
        {
            if (interactiveObj)
            {
                interactiveObj.SetDirection(direction);
                return true;
            }
            else
            {
                Debug.LogError("Set Error,interactiveObj is null");
                return false;
            }
        }
        public void SetScrollbarActiveState(bool state)
        {
            scrollbarActive = state;
            // Disabling hides the slider at once; enabling only lets SetScrollbarActive show it
            // later.
            if (!state)
                scrollbarObj.SetScrollbarActive(state);
        }
        /// <summary>
        /// Example: maxAngle 360 with a current value of 0.25 (90°) and curangle 180 gives an
        /// offset of 90 for the input component and a new value of 0.5. The element itself is not
        /// turned here; only the input offset, the callback and the views change.
        /// </summary>
        public void SetRotationAngle(int curangle)
        {
            var temp = curangle - currentAount * maxAngle;
            currentAount = curangle / maxAngle;
            interactiveObj.ChangeInputRotateOffset(temp);
            LuaCallback?.Invoke(currentAount, eventType);
            SetValueAndActive(currentAount, false);
        }
        public bool SetInteractiveEnable(bool active)
        {
            if (interactiveObj)
            {
                interactiveObj.SetInteractiveEnable(active);
                SetCircleActiveState(active);
                SetScrollbarActiveState(active);
                return true;
            }
            else
            {
                Debug.LogError("Set Error,interactiveObj is null");
                return false;
            }
        }
        public bool SetElementGUID(string guid)
        {
            elementGuid = guid;
            if (interactiveObj)
            {
                interactiveObj.SetElementObj(elementGuid);
                return true;
            }
            return false;
        }
        public void SetRootGameObject(GameObject rootobj)
        {
            rootGameObj = rootobj;
        }
        private void InitDefalutValue(int rotatetypeValue)
        {
            strAxisKeyName = "mastercontrol0";
            // If no enum member has that value, rotatetype keeps its previous value.
            var rotatetypevalues = Enum.GetValues(typeof(RotateType));
            foreach (var item in rotatetypevalues)
            {
                if ((int)item == rotatetypeValue)
                    rotatetype = (RotateType)item;
            }

            radius = 1;
            isShowCirText = true;
            scrollbarScale = 1f;
            scrollbarPosition = new Vector3(0, 150, 0);
            circleActive = true;
            scrollbarActive = true;
        }
        private void InitUIDisplay(Transform elementTrs, string strAxisKeyName, bool isLimitAngle, RotateType rotatetype, float startangle, bool isclockwise, float radius, float maxangle, bool isShowCirText, bool isAngleOrPercent, float scrollbarScale, Vector3 scrollbarPosition)
        {
            // The display object sits at the element's world position under the element's parent,
            // so the ring and slider stay beside the element rather than turning with it.
            GameObject newUI = new GameObject("UIRotateShowGameObject");
            newUI.transform.SetParent(elementTrs.parent.transform);
            newUI.transform.position = elementTrs.transform.position;
            newUI.transform.localEulerAngles = Vector3.zero;
            newUI.transform.localScale = Vector3.one;
            interactiveObj = elementTrs.gameObject.AddComponent<InteractiveRotate>();
            circleObj = newUI.gameObject.AddComponent<CircleRotateDisplay>();
            scrollbarObj = newUI.gameObject.AddComponent<ScrollBarRotateDisPlay>();
            circleObj.SetScale(rootGameObj.transform.Find("GameObjScale").localScale);
            // InteractiveRotate must be set up before SetElementRotateAndValue runs below, because
            // that method calls into it. Drag progress is routed to SetValueAndActive, and click
            // requests go to SetScrollbarActive.
            interactiveObj.InitInteractive(elementTrs.gameObject, strAxisKeyName, isLimitAngle, rotatetype, maxangle, SetValueAndActive, SetScrollbarActive);
            circleObj.Init(isclockwise, radius , maxangle, isShowCirText, isAngleOrPercent);
            scrollbarObj.Init(scrollbarScale, scrollbarPosition, SetElementRotateAndValue, maxangle, isAngleOrPercent);

            interactiveObj.SetCircle(circleObj);
            // Turns the element from zero to the start angle. For example, a start of 90 with a
            // max of 360 rotates it by 0.25 * 360 = 90°. The next line syncs the ring and slider
            // without showing the ring.
            SetElementRotateAndValue(startangle / maxangle);
            SetValueAndActive(startangle / maxangle, false);
            if(PlatformUtl.IsPSVR())
            {
                SetScrollbarActiveState(false);
            }
        }
        private void SetValueAndActive(float progress, bool isActive)
        {
            // A negative progress, sent at the start or end of a drag, keeps the stored value, so
            // the views refresh without moving.
            progress = progress < 0 ? currentAount : progress;
            currentAount = progress;
            SetCircleValueAndActive(progress, isActive);
            SetScrollbarValue(progress);
            LuaCallback?.Invoke(progress, eventType);
        }
        private void SetCircleValueAndActive(float progress, bool isActive)
        {
            if (!circleActive)
            {
                circleObj.SetAngleCanvasActive(false);
            }
            else
            {
                progress = progress < 0 ? currentAount : progress;
                circleObj.SetAngle(progress);
                circleObj.SetCircleGlobalScale();
                // While a drag is in progress, a refresh that asks to hide the ring leaves it
                // visible.
                if (!isActive && interactiveObj.IsRotating())
                    return;
                circleObj.SetAngleCanvasActive(isActive);
            }
        }
        private void SetScrollbarValue(float progress)
        {
            progress = progress < 0 ? currentAount : progress;
            scrollbarObj.SetValue(progress);
        }
        private void SetScrollbarActive(bool isActive)
        {
            // The flag from SetScrollbarActiveState overrides any request to show the slider.
            if (!scrollbarActive)
            {
                isActive = false;
            }
            scrollbarObj.SetScrollbarActive(isActive);
        }
        private void SetElementRotateAndValue(float value)
        {
            // A slider move becomes a degree delta: going from 0.25 to 0.5 with maxAngle 360 turns
            // the element by 90°.
            var offset = value - currentAount;
            currentAount = value;
            interactiveObj.SetElementRotate(currentAount, offset * maxAngle);
            LuaCallback?.Invoke(currentAount, eventType);
        }
        private float FloatRetainTwoDecimals(float _value)
        {
            float result = _value;
            // Truncates toward zero rather than rounding, so 0.129 becomes 0.12.
            int tempresult = (int)(result * 100);
            result = tempresult / 100.0f;
            return result;
        }
        public void RemoveRotationDisplay()
        {
            // Unregisters input and restores the element's parenting before the display objects
            // and this component are destroyed.
            interactiveObj.Remove();
            Destroy(circleObj.gameObject);
            Destroy(scrollbarObj.gameObject);
            Destroy(this);
        }

    }
}

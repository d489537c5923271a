/*
 * Turns left-button pointer input into switch state changes and events, and moves a target
 * transform between a stored on pose and a stored off pose. SetSwitchInfo sets the mode and the
 * target, and it must run before any pointer event or SetSwitchState call, because every state
 * change writes to the target transform. NormalSwitch toggles when the button goes down.
 * HoldSwitch stays on while the button is held and goes off on release or when the application
 * loses focus. ClickSwitch toggles only on a completed click.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace VLabGeneralAbility.PhoneScreenComp
{
    /// <summary>
    /// 可点击的开关
    /// </summary>
    public class ClickSwitch : MonoBehaviour, IPointerDownHandler/*鼠标按下弹起*/, IPointerUpHandler, IPointerClickHandler/*鼠标点击*/
    {
        /// <summary>
        /// The mode stays NormalSwitch until SetSwitchInfo picks another.
        /// </summary>
        private ClickSwitchType _switchType = ClickSwitchType.NormalSwitch;
        private Transform _targetTrans;
        private bool _isSwitchOn = false;
        private Vector3 _offPosition;
        private Vector3 _onPosition;
        private Quaternion _offQuaternion;
        private Quaternion _onQuaternion;

        public void SetSwitchInfo(ClickSwitchType switchType, Transform trans)
        {
            _switchType = switchType;
            // A null trans falls back to this object's own transform.
            _targetTrans = trans ? trans : transform;
            // Both poses start as the current pose, so the switch moves nothing until
            // SetPressOffsetInfo or SetPressRotationInfo is called. Call those after this method,
            // because this method resets both poses.
            _onPosition = _offPosition = _targetTrans.localPosition;
            _onQuaternion = _offQuaternion = _targetTrans.localRotation;
        }

        public void SetPressOffsetInfo(Vector3 onPosition, Vector3 offPosition)
        {
            _offPosition = offPosition;
            _onPosition = onPosition;
        }
        public void SetPressRotationInfo(Quaternion onQuaternion, Quaternion offQuaternion)
        {
            _offQuaternion = offQuaternion;
            _onQuaternion = onQuaternion;
        }

        /// <summary>
        /// 设置开关状态
        /// </summary>
        public void SetSwitchState(bool isOn)
        {
            // OnSwitchClicked fires on every state change, hold and release included. It also
            // fires when this method is called directly with the current value.
            _isSwitchOn = isOn;
            _targetTrans.localPosition = _isSwitchOn ? _onPosition : _offPosition;
            _targetTrans.localRotation = _isSwitchOn ? _onQuaternion : _offQuaternion;
            OnSwitchClicked?.Invoke();
        }

        /// <summary>
        /// 鼠标按下
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            // ClickSwitch mode is handled only in OnPointerClick, so down and up events are
            // ignored for it.
            if (_switchType == ClickSwitchType.ClickSwitch) return;
            // Only the down path runs CheckCondition; the click path skips it.
            if (!CheckCondition(eventData)) return;
            switch (_switchType)
            {
                case ClickSwitchType.NormalSwitch:
                    OnSwitchClickedInternal();
                    break;
                case ClickSwitchType.HoldSwitch:
                    OnSwitchHoldedInternal();
                    break;
            }
        }
        /// <summary>
        /// 鼠标点击
        /// </summary>

        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (_switchType == ClickSwitchType.ClickSwitch)
            {
                OnSwitchClickedInternal();
            }
        }
        /// <summary>
        /// 鼠标弹起
        /// </summary>
        public void OnPointerUp(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (_switchType == ClickSwitchType.ClickSwitch) return;
            if (ClickSwitchType.HoldSwitch == _switchType)
            {
                OnSwitchReleasedInternal();
            }
        }
        /// <summary>
        /// 当程序失去焦点时
        /// </summary>
        public void OnApplicationFocus(bool focus)
        {
            // A held HoldSwitch is released here when focus is lost, without waiting for a pointer
            // up event.
            if (!focus)
            {
                if (ClickSwitchType.HoldSwitch == _switchType)
                {
                    OnSwitchReleasedInternal();
                }
            }
        }
        /// <summary>
        /// 响应点击开关
        /// </summary>
        private void OnSwitchClickedInternal()
        {
            _isSwitchOn = !_isSwitchOn;
            SetSwitchState(_isSwitchOn);
        }

        /// <summary>
        /// 响应开关持续激活
        /// </summary>
        private void OnSwitchHoldedInternal()
        {
            // OnSwitchClicked, fired inside SetSwitchState, runs before OnSwitchHolded.
            SetSwitchState(true);
            OnSwitchHolded?.Invoke();

        }
        /// <summary>
        /// 开关释放
        /// </summary>
        private void OnSwitchReleasedInternal()
        {
            SetSwitchState(false);
            OnSwitchReleased?.Invoke();
        }

        /// <summary>
        /// 验证条件是否符合
        /// </summary>
        protected virtual bool CheckCondition(PointerEventData eventData)
        {
            // This passes only when the object under the pointer has the same name as the target.
            // Any other object with that name passes too.
            return eventData.pointerCurrentRaycast.gameObject.name == _targetTrans.gameObject.name;
        }

        public CommonEvent OnSwitchClicked = new CommonEvent();
        public CommonEvent OnSwitchHolded = new CommonEvent();
        public CommonEvent OnSwitchReleased = new CommonEvent();
    }
}

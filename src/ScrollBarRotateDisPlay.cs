/*
 * Shows the rotation amount on a slider with a label in degrees or percent, and turns slider moves
 * into a 0..1 callback. Init hands the prefab path, pose, scale and max angle to the ScrollBarCtrl
 * base. It then finds the background, slider and label in the spawned "(Clone)" object and
 * subscribes to the slider's value changes. The other members rely on those lookups, so Init must
 * run first. While the slider is shown, a mouse press outside its background rectangle hides it.
 */
using Autofac;
using ObjectComponentMechanicRuntime;
using UnityEngine;
using NDVLab.LabFramework;
using UnityEngine.Events;
using System;
using DG.Tweening;
using UnityEngine.UI;
using Dvtb.Math;
namespace VLabGeneralAbility
{
    public class ScrollBarRotateDisPlay : ScrollBarCtrl, IScrollBarRotateDisPlay
    {
        private string SCROLLBAR_PATH = "Prefabs/ScrollbarCanvas";
        private UnityAction<float> callBack;
        private float _Scale;
        private float maxAngle;
        public float Scale
        {
            get { return _Scale; }
            set
            {
                _Scale = value;
            }
        }
        public bool IsAngleOrPercent
        {
            get { return _IsAngleOrPercent; }
            set
            {
                 _IsAngleOrPercent = value;
            }
        }
        private bool _IsAngleOrPercent;
        private Vector3 position;
        private Scrollbar process;
        private GameObject scrollbar;
        private Text angleText;
        public void Init(float barScale,Vector3 barPosition,UnityAction<float> callback, float maxangle, bool isangleorpercent)
        {
            Scale = barScale;
            position = barPosition;
            callBack = callback;
            maxAngle = maxangle;
            IsAngleOrPercent = isangleorpercent;
            // The position and scale are applied by the base class; the later setters adjust the
            // background object directly.
            Init(SCROLLBAR_PATH, Quaternion.identity, position, Vector3.one * Scale, maxAngle);
            scrollbar = transform.Find("ScrollbarCanvas(Clone)/ScrollbarBg").gameObject;
            process = scrollbar.transform.Find("Scrollbar").GetComponent<Scrollbar>();
            angleText= scrollbar.transform.Find("Scrollbar/progressImage/Handle/angleBg/angle_value").GetComponent<Text>();
            // Each onValueChanged notification forwards the raw slider value to the owner, then
            // refreshes the label.
            process.onValueChanged.AddListener((value) => ValueChange(value));
        }
        public void SetScrollBarScale(float scrollbarScale)
        {
            Scale = scrollbarScale;
            // Scale is uniform on all three axes.
            scrollbar.transform.localScale = Scale * Vector3.one;
        }
        public void SetScrollBarPosition(Vector3 scrollbarPosition)
        {
            position = scrollbarPosition;
            scrollbar.transform.localPosition = position;
        }
        private void ValueChange(float value)
        {
            callBack.Invoke(value);
            SetTextValue();
        }
        public void SetTextValue()
        {
            if (IsAngleOrPercent)
            {
                // currentAmout is the base class's stored value. The label is truncated, so 0.25
                // with maxAngle 360 shows "90°" and 0.257 in percent mode shows "25%".
                angleText.text = ((int)(currentAmout * maxAngle)).ToString() + "°";
            }
            else
            {
                angleText.text = ((int)((currentAmout * 100))).ToString() + "%";
            }
        }
        /// <summary>
        /// 点击滚动条以外区域时关闭
        /// </summary>
        private void Update()
        {
           
            // A press of any of the three mouse buttons counts; presses inside the slider
            // background keep it open.
            if ((Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || Input.GetMouseButtonDown(2))&& GetActiveSelf())
            {
                var temp = Input.mousePosition;
                if (!IsPointerOnUI(temp, scrollbar.transform as RectTransform))
                {
                    SetScrollbarActive(false);
                }
            }
        }

        
        /// <summary>
        /// Converts the screen point into the rectangle's local space and tests it against the
        /// rectangle's bounds, returning false if the conversion fails. Null is passed as the
        /// camera, which is what Unity expects for a Screen Space - Overlay canvas.
        /// </summary>
        public static bool IsPointerOnUI(Vector2 pointPosition, RectTransform rectTransform, Camera camera = null)
        {
            UnityEngine.Vector2 localPos;

            if (UnityEngine.RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, pointPosition, null, out localPos))
            {
                if (rectTransform.rect.Contains(localPos))
                {
                    return true;
                }
            }
            return false;
        }    }
}

/*
 * Shows a rotation amount as a ring image filled from 0 to 1, with an optional label in degrees or
 * percent. Init stores the settings and has the base class create the ring prefab under this
 * object, scaled by Radius. It then finds the spawned canvas, the fill image and the label by
 * path, and every later setter depends on those lookups, so Init must run first. SetAngle clamps
 * the value, fills the ring and rewrites the label. SetScale must be called before
 * SetCircleGlobalScale, because the ring's final scale is built from that stored root scale.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using NDVLab.LabFramework;
using Autofac;
/// <summary>
/// 圆环旋转数值可视化
/// </summary>
namespace VLabGeneralAbility
{
    public class CircleRotateDisplay : RotationAngleDisplay, ICircleRotateDisplay
    {
        /// <summary>
        /// Resource path of the ring prefab and the path of the fill image inside it; both are
        /// handed to the base Init.
        /// </summary>
        private string CIRCLE_PATH = "Prefabs/RotationCavas";
        private string PROCESS_CIRCLE_PATH = "RotationUI/fill_slider";
        private float _Radius;
        private float _maxAngle;
        private float _startAngle;
        private Vector3 originalScale;

        /// <summary>
        /// Last clamped fill value in 0..1; SetTextValue reads it to build the label.
        /// </summary>
        private float currentAmout = 0;
        public bool IsClockWise
        {
            get { return _isClockWise; }
            set
            {
                _isClockWise = value;
            }
        }
        private bool _isClockWise;

        public bool IsAngleOrPercent
        {
            get { return _isAngleOrPercent; }
            set
            {
                _isAngleOrPercent = value;
            }
        }
        private bool _isAngleOrPercent;

        public float MaxAngle
        {
            get { return _maxAngle; }
            set
            {
                _maxAngle = value;
            }
        }

        public float Radius
        {
            get { return _Radius; }
            set { _Radius = value; }
        }

        public float StartAngle
        {
            get { return _startAngle; }
            set { _startAngle = value; }
        }
        
        private GameObject textbg;
        public GameObject RotationCavas;
        private Image processImage;
        private Text angleText;
        public void Init(bool isclockwise, float radius, float maxangle, bool isShowCirText, bool isangleOrPercent)
        {

            IsClockWise = isclockwise;
            Radius = radius;
            MaxAngle = maxangle;
            IsAngleOrPercent = isangleOrPercent;
            // The lookups below expect the instantiated child to carry Unity's "(Clone)" suffix
            // after the prefab name.
            Init(CIRCLE_PATH, PROCESS_CIRCLE_PATH, Quaternion.identity, Vector3.zero, Vector3.one*Radius);
            RotationCavas = transform.Find("RotationCavas(Clone)").gameObject;
            Canvas yy = RotationCavas.GetComponent<Canvas>();
            // A world-space canvas uses this camera to turn screen events into canvas positions;
            // here it is the main camera.
            yy.worldCamera = Camera.main;
            RotationCavas.transform.localEulerAngles = Vector3.zero;
            processImage = transform.Find("RotationCavas(Clone)/RotationUI/fill_slider").GetComponent<Image>();
            // The fill direction is read from IsClockWise only at this point, so later changes to
            // the property do not reach the image.
            processImage.fillClockwise = IsClockWise;
            textbg = transform.Find("RotationCavas(Clone)/Textbg").gameObject;
            angleText = textbg.transform.Find("angle_value").GetComponent<Text>();
            textbg.SetActive(isShowCirText);
        }
        public void SetScale(Vector3 rootScale)
        {
            originalScale = rootScale;
        }
        /// <summary>
        /// 0-1.0f process的范围在0-1.0f之间，超出则会钳为0或1.0f
        /// </summary>
        /// <param name="process"></param>
        public void SetAngle(float process)
        {
            process = Mathf.Clamp01(process);
            processImage.fillAmount = process;
            currentAmout = process;
            SetTextValue();
        }
        public void SetCircleGlobalScale()
        {
            // Worked example: Radius 1 and a root scale of (1,1,1) give 1 * 0.75 * 0.0005 =
            // 0.000375 on each axis. The result scales linearly with both Radius and
            // originalScale, and originalScale stays zero until SetScale has run.
            float globalradius = Radius*0.75f;
            RotationCavas.transform.localScale = Vector3.one;
            Vector3 vector = originalScale * 0.0005f * globalradius;
            RotationCavas.transform.localScale = vector;
        }

        public void SetCirClePosition(Vector3 pos)
        {
            RotationCavas.transform.localPosition = pos;
        }


        public void SetCirCleRotation(Vector3 eulerAngles)
        {
            RotationCavas.transform.localEulerAngles = eulerAngles;

        }
        public void SetCirCleRadius(float radius)
        {
            Radius = radius;
            SetCircleGlobalScale();
        }
        public void SetCircleIsShowCirText(bool isshowCirText)
        {
            textbg.SetActive(isshowCirText);
        }
        public void SetTextValue()
        {
            if (IsAngleOrPercent)
            {
                // The label is truncated, not rounded. A fill of 0.5 with MaxAngle 270 shows
                // "135°", and a fill of 0.337 in percent mode shows "33%".
                angleText.text = ((int)(currentAmout * MaxAngle)).ToString() + "°";
            }
            else
            {
                angleText.text = ((int)((currentAmout * 100))).ToString() + "%";
            }
            
        }
        
    }
}

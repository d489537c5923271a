/*
 * Shows a circular fill indicator and two crosshair lines under a child named UIPoint while a knob
 * is dragged. InitPath must run first to locate the objects; SetUIActive switches drag mode and
 * visibility together. SetChange maps a 0–360 angle onto the fill, and near the quarter angles it
 * starts a timed blink of one line. While dragging, Update redraws both LineRenderers each frame
 * between four marker transforms.
 */
using UnityEngine;
using UnityEngine.UI;


namespace VLabGeneralAbility
{
    public class SimpleEleUICtrl : MonoBehaviour
    {
        GameObject _obj;
        Image circule_show;

        GameObject LineX;
        GameObject LineY;

        LineRenderer _lineX;
        LineRenderer _lineY;

        Transform X_Left;
        Transform X_Right;
        Transform Y_Up;
        Transform Y_Down;

        GameObject UIPoint;

        /// <summary>
        /// Gates both SetChange and the per-frame line drawing; SetUIActive sets it together with
        /// UIPoint's visibility.
        /// </summary>
        bool isHandDrag = false;
        public bool IsHandDrag
        {
            get { return isHandDrag; }
            set { isHandDrag = value; }
        }

        public void InitPath(string childPath)
        {
            if (string.IsNullOrEmpty(childPath))
            {
                Debug.LogError(string.Format("InitPath ERROR : UIPoint挂载路径设置为空"));
                return;
            }

            // childPath is joined directly to each name, so it must end with a slash: "Knob/"
            // gives "Knob/UIPoint". A missing child makes .gameObject throw.
            UIPoint = transform.Find(childPath + "UIPoint").gameObject;

            _obj = transform.Find(childPath + "UIPoint/Canvas").gameObject;
            circule_show = _obj.GetComponent<Image>();
            // The fill starts empty until SetChange sets it.
            circule_show.fillAmount = 0;

            LineX = transform.Find(childPath + "UIPoint/LineX").gameObject;
            LineY = transform.Find(childPath + "UIPoint/LineY").gameObject;

            _lineX = LineX.GetComponent<LineRenderer>();
            _lineY = LineY.GetComponent<LineRenderer>();

            X_Left = transform.Find(childPath + "UIPoint/Point/X_Left");
            X_Right = transform.Find(childPath + "UIPoint/Point/X_Right");
            Y_Up = transform.Find(childPath + "UIPoint/Point/Y_Up");
            Y_Down = transform.Find(childPath + "UIPoint/Point/Y_Down");

            // Hidden until SetUIActive(true).
            UIPoint.SetActive(false);

        }

        public void SetChange(float angle, bool isleft)
        {
            if (UIPoint == null)
            {
                Debug.LogError(string.Format("SetChange ERROR : UIPoint挂载路径设置错误，无法加载UI对象"));
                return;
            }
            // Angle changes are ignored unless drag mode is on.
            if (!IsHandDrag)
            {
                return;
            }
            if (angle < 0 || angle > 360)
            {
                Debug.LogError(string.Format("SetChange ERROR : 旋转角度请设置为[0,360]"));
                return;
            }
            if (isleft)
            {
                circule_show.fillClockwise = true;
            }
            else
            {
                circule_show.fillClockwise = false;
            }
            // Example: 90 gives a fill of 0.25; isleft only picks the fill direction.
            circule_show.fillAmount = angle / 360;

            //直流有控制工具演示效果时触发
            if (Mathf.Abs(angle - 90) <= 2 || Mathf.Abs(angle - 270) <= 2)
            {
                if (IsInvoking("BlinkLineX"))
                {
                    return;
                }
                InvokeRepeating("BlinkLineX", 0f, 0.4f);
            }

            // Within 2 degrees of 0 or 180 (for example 358 is not matched, 1.5 is), LineY blinks.
            if (Mathf.Abs(angle - 0) <= 2 || Mathf.Abs(angle - 180) <= 2)
            {
                if (IsInvoking("BlinkLineY"))
                {
                    return;
                }
                InvokeRepeating("BlinkLineY", 0f, 0.4f);
            }
        }

        int looptimeX = 0;
        /// <summary>
        /// Runs every 0.4 s, the first call immediately. Six toggles take about 2.4 s, then the
        /// seventh call cancels the repeat, forces the line visible and resets the counter for the
        /// next blink.
        /// </summary>
        void BlinkLineX()
        {
            if (looptimeX >= 6)
            {
                CancelInvoke("BlinkLineX");
                LineX.SetActive(true);
                looptimeX = 0;
            }
            else
            {
                if (LineX.activeSelf)
                {
                    LineX.SetActive(false);
                }
                else
                {
                    LineX.SetActive(true);
                }
                looptimeX++;
            }
        }
        int looptimeY = 0;
        /// <summary>
        /// Same blink cycle as BlinkLineX, with its own counter so both lines can blink
        /// independently.
        /// </summary>
        void BlinkLineY()
        {
            if (looptimeY >= 6)
            {
                CancelInvoke("BlinkLineY");
                LineY.SetActive(true);
                looptimeY = 0;
            }
            else
            {
                if (LineY.activeSelf)
                {
                    LineY.SetActive(false);
                }
                else
                {
                    LineY.SetActive(true);
                }
                looptimeY++;
            }
        }

        private void Update()
        {
            if (IsHandDrag)
            {
                // Runs every frame while dragging so the lines follow the markers as they move.
                DoDrawLine();
            }
        }

        private void DoDrawLine()
        {
            if (UIPoint == null)
            {
                Debug.LogError(string.Format("DoDrawLine ERROR : UIPoint挂载路径设置错误，无法加载UI对象"));
                return;
            }
            // Each line is set to exactly two points, the current positions of its pair of
            // markers.
            _lineX.positionCount = 2;
            _lineY.positionCount = 2;
            _lineX.SetPosition(0, X_Left.position);
            _lineX.SetPosition(1, X_Right.position);
            _lineY.SetPosition(0, Y_Up.position);
            _lineY.SetPosition(1, Y_Down.position);

        }

        public void SetUIActive(bool value)
        {
            if (UIPoint == null)
            {
                Debug.LogError(string.Format("SetUIActive ERROR : UIPoint挂载路径设置错误，无法加载UI对象"));
                return;
            }
            // The drag flag and visibility are always switched together, so hiding the UI also
            // stops SetChange and the per-frame drawing.
            IsHandDrag = value;
            UIPoint.SetActive(value);
        }
    }
}

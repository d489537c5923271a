/*
 * Lets a pointer drag turn this object about one local axis, with the result snapped into fixed
 * steps. OnBeginDrag records the pointer's angle at the start of the drag as an offset. Each
 * OnDrag first resets the object to its Awake rotation and measures the pointer angle again. It
 * subtracts the offset and, if the result is inside the allowed range, rotates to the midpoint of
 * the step that contains it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace VLabGeneralAbility
{
    public class FollowRotate : MonoBehaviour, IBeginDragHandler, IDragHandler
    {
        //  配置
        public VLabGeneralAbility.Constant.AxisType normalAxisType = VLabGeneralAbility.Constant.AxisType.Y;
        public float minAngle = -60;
        public float maxAngle = 60;
        /// <summary>
        /// When there are at least two entries, the first and last replace minAngle and maxAngle as
        /// the allowed range. Neighbouring entries bound the steps that FilterAngles snaps to.
        /// </summary>
        public float[] anglesGears = new float[] { -60, -30, 0, 30, 60 };

        //  内部变量
        Vector3 _originAngles;
        bool _rotateEnable = true;
        public float _offsetAngle = 0;

        public void Awake()
        {
            // Every drag angle is measured from this starting pose, not from the current one.
            _originAngles = transform.localEulerAngles;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            _offsetAngle = Caculate(ray);
            UnityEngine.Debug.Log(" offset angle = " + _offsetAngle);
        }

        public void OnDrag(PointerEventData eventData)
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

            Vector3 oldAngles = transform.localEulerAngles;
            // Resetting first makes Caculate and Rotate work from the original pose, so each drag
            // sets an absolute angle instead of adding to the last one.
            transform.localEulerAngles = _originAngles;
            float angle = Caculate(ray);
            angle -= _offsetAngle;
            if (_rotateEnable)
            {
                if (CheckInRange(angle))
                {
                    angle = FilterAngles(angle);
                    transform.Rotate(Util.Math.Axis2Direction(normalAxisType), angle, Space.Self);
                }
                else
                {
                    // An angle outside the range restores the pose from before this event, so the
                    // object holds its last valid position.
                    transform.localEulerAngles = oldAngles;
                }
            }
        }

        //  检测物体和射线的角度
        float Caculate(Ray ray)
        {
            // Projects the pointer ray onto a plane through the pivot. The plane's normal is the
            // first tangent-space axis. Returns the signed angle from the third axis to the hit
            // point, measured about the negated second axis.
            Vector3[] space = Util.Math.GetTangentSpace(normalAxisType);

            Vector3 worldXDir = transform.TransformDirection(space[0]);
            Vector3 worldYDir = transform.TransformDirection(space[1]);
            Vector3 worldZDir = transform.TransformDirection(space[2]);

            Plane plane = new Plane(worldXDir, transform.position);

            Vector3 hitPoint = Util.Math.RayPointOnPlane(plane, ray);
            Vector3 hitPointDir = hitPoint - transform.position;

            //  计算角度
            float angle = Util.Math.SignedAngle(worldZDir, hitPointDir, -worldYDir);
            return angle;
        }

        //  检测角度是否在刻度范围内
        bool CheckInRange(float angle)
        {
            float startAngle = minAngle;
            float endAngle = maxAngle;
            if (anglesGears.Length >= 2)
            {
                startAngle = anglesGears[0];
                endAngle = anglesGears[anglesGears.Length - 1];
            }
            return Util.Math.CheckAngleInRange(angle, startAngle, endAngle);
        }

        //  过滤角度
        float FilterAngles(float angle)
        {
            if (anglesGears.Length < 2)
            {
                return angle;
            }

            if (angle < 0)
            {
                angle += 360;
            }


            for (int i = 0; i < anglesGears.Length - 1; ++i)
            {
                float start = anglesGears[i];
                float end = anglesGears[i + 1];
                if (Util.Math.CheckAngleInRange(angle, start, end))
                {
                    // With the default steps, an angle of 40 falls in 30..60 and becomes (60 - 30)
                    // / 2 + 30 = 45.
                    angle = (end - start) / 2 + start;
                    return angle;
                }
            }

            return angle;
        }
    }
}

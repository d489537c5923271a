/*
 * Turns a needle object toward a target rotation. Init records the needle, and SetRotateAngle
 * computes the target and starts a half-second tween. From then on, Update also moves the rotation
 * halfway toward the target every frame.
 */
using UnityEngine;
using NdGui.Tweening;

namespace VLabGeneralAbility
{
    /// <summary>
    /// 尤其小磁针的旋转
    /// rotateAngle：要旋转的角度
    /// </summary>
    public class XiaoCiZhenPointerRotation : MonoBehaviour
    {
        private GameObject needle;
        private Quaternion StartQuaternion;
        private Quaternion EndQuaternion;
        private Tween tw;

        public void Init(GameObject _needle)
        {
            needle = _needle;
            StartQuaternion = needle.transform.rotation;
        }
        public void SetRotateAngle(float rotateAngle)
        {
            //需要先使magnetic中心始终垂直于地面
            Quaternion reset = Quaternion.Euler(0, 0, needle.transform.eulerAngles.z);
            // The target keeps the needle's current z angle, then applies a 90° tilt about x and
            // the requested angle about z; for rotateAngle 30 and current z 0 that is Euler(90, 0,
            // 30).
            EndQuaternion = reset * Quaternion.Euler(new Vector3(90, 0, rotateAngle));
            tw = needle.transform.DORotate(EndQuaternion.eulerAngles, 0.5f);
            _stopRotate = false;
        }

        bool _stopRotate = true;
        float RotateSpeed = 36;
        private void Update()
        {
            if (!_stopRotate)
            {
                DoRotate();
            }
        }

        private void DoRotate()
        {
            if (needle.transform.rotation != EndQuaternion)
            {
                Quaternion LStartQuaternion = needle.transform.rotation;
                float t = RotateSpeed / Quaternion.Angle(LStartQuaternion, EndQuaternion) * Time.deltaTime;
                needle.transform.rotation = Quaternion.Slerp(LStartQuaternion, EndQuaternion, 0.5f);
            }
        }
    }
}

/*
 * Rotates two paddle transforms in opposite directions about their local Y axis toward an angle
 * measured from their poses at Init. PaillonsRotateV2 sets the targets and starts the motion.
 * Update then steps both paddles each frame at a fixed angular speed until the left paddle reaches
 * its target.
 */
using UnityEngine;

namespace VLabGeneralAbility
{
    public class BoPianCtrl : MonoBehaviour
    {
        private Transform TPaillon1;
        private Transform TPaillon2;

        /// <summary>
        /// 转动速度
        /// </summary>
        private float RotateSpeed = 36f;

        /// <summary>
        /// 是否停止转动
        /// </summary>
        private bool _stopRotate = true;

        void Update()
        {
            if (!_stopRotate)
            {
                DoPaillonsRotate();
            }
        }

        /// <summary>
        /// 拨盘开始转动标记
        /// </summary>
        private Quaternion _leftStartQuaternion;
        private Quaternion _rightStartQuaternion;

        /// <summary>
        /// 左右两个拨盘的终止角度
        /// </summary>
        private Quaternion _leftEndQuaternion;
        private Quaternion _rightEndQuaternion;

        public void Init(Transform BoPian)
        {
            TPaillon1 = BoPian.Find("BoPian01/BoPian01");
            TPaillon2 = BoPian.Find("BoPian02/BoPian02");
            _leftStartQuaternion = TPaillon1.rotation;
            _rightStartQuaternion = TPaillon2.rotation;
        }


        public void PaillonsRotateV2(float RotateAngle)
        {
            // Targets are offsets from the start poses, not the current ones, so repeating the
            // same angle aims at the same pose. For example, 30 turns the left paddle by -30° and
            // the right by +30°.
            _leftEndQuaternion = _leftStartQuaternion * Quaternion.Euler(0, -RotateAngle, 0);
            _rightEndQuaternion = _rightStartQuaternion * Quaternion.Euler(0, RotateAngle, 0);
            _stopRotate = false;
        }

        private void DoPaillonsRotate()
        {
            if (TPaillon1.rotation != _leftEndQuaternion)
            {
                //执行旋转动作
                Quaternion curRotation = TPaillon1.rotation;
                // Dividing the speed by the remaining angle makes each Slerp step about
                // RotateSpeed degrees per second. With 90° left and a 0.02 s frame, t = 36/90*0.02
                // = 0.008, a 0.72° turn. Slerp clamps t above 1, so the last step lands on the
                // target.
                float perRotation = RotateSpeed / Quaternion.Angle(curRotation, _leftEndQuaternion) * Time.deltaTime;
                TPaillon1.rotation = Quaternion.Slerp(curRotation, _leftEndQuaternion, perRotation);

                Quaternion curRotation2 = TPaillon2.rotation;
                float perRotation2 = RotateSpeed / Quaternion.Angle(curRotation2, _rightEndQuaternion) * Time.deltaTime;
                TPaillon2.rotation = Quaternion.Slerp(curRotation2, _rightEndQuaternion, perRotation2);
            }
            else
            {
                _stopRotate = true;
            }
        }
    }

}

/*
 * Turns an electricity meter's disc in step with the energy used. Each frame while IsPowerOn is
 * true, Update adds the energy of that frame to a stored angle and writes it as the disc's local Y
 * rotation. Init must supply the disc transform before the first frame, because the rotation is
 * applied to it with no check.
 */
using UnityEngine;

namespace VLabGeneralAbility
{
    /// <summary>
    /// 电表转盘组件
    /// </summary>
    public class DianDuBiaoZhuanPanCtrl : MonoBehaviour
    {
        private Transform dianDuBiaoZhuanPan;
        private float dianDuBiaoAngle = 0;
        private bool isPowerOn = true;
        private float power;

        /// <summary>
        /// 电源是否开启
        /// </summary>
        public bool IsPowerOn
        {
            get
            {
                return isPowerOn;
            }
            set
            {
                isPowerOn = value;
            }
        }

        /// <summary>
        /// 功率（单位W=J/s）
        /// </summary>
        public float Power
        {
            get
            {
                return power;
            }
            set
            {
                power = value;
            }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public void Init(Transform DianDuBiaoZhuanPan)
        {
            dianDuBiaoZhuanPan = DianDuBiaoZhuanPan;
        }

        /// <summary>
        /// 转盘转动
        /// </summary>
        public void DianDuBiaoZhuanPanRoate()
        {
            // Power in watts times frame seconds gives joules, and dividing by 3600000 gives
            // kilowatt-hours; the factors 720 and 360 turn that into degrees. For example, 1000 W
            // over 0.02 s adds 1.44 degrees.
            dianDuBiaoAngle += Power * Time.deltaTime * 720 * 360 / 3600000;
            // The float remainder keeps the sign, so the angle stays within (-360, 360) and
            // becomes negative when Power is negative.
            dianDuBiaoAngle = dianDuBiaoAngle % 360;
            dianDuBiaoZhuanPan.localRotation = Quaternion.Euler(0, -dianDuBiaoAngle, 0);
        }

        void Update()
        {
            var transform = this.transform;
            if (null != transform)
            {
                if (IsPowerOn)
                {
                    DianDuBiaoZhuanPanRoate();
                }
            }
        }
    }
}

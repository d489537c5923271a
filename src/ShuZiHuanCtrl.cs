/*
 * Turns a meter's number ring in step with the energy used. While isPowerOn is true, Update adds
 * the energy of each frame to a running total and sets the ring's local Y rotation from that
 * total. Init stores the ring and resets it to zero rotation, and it must run before the first
 * frame.
 */
using UnityEngine;

namespace VLabGeneralAbility
{
    /// <summary>
    /// 数字环组件
    /// </summary>
    public class ShuZiHuanCtrl : MonoBehaviour
    {
        private Transform dianDuBiaoShuZiHuan;
        private float dianDuBiaoValue = 0;
        private float power;
        private int num;
        /// <summary>
        /// 定义数字环0的原始位置
        /// </summary>
        private Quaternion Shuzi0 = Quaternion.Euler(0, 0, 0);
        private bool isPowerOn=true;

        public bool IsPowerOn { get => isPowerOn;
            set { 
                isPowerOn = value;
               
            } }
        /// <summary>
        /// 功率（单位W=J/s）
        /// </summary>
        public float Power { get => power; set => power = value; }
        public int Num { get => num; set => num = value; }

        /// <summary>
        /// 初始化
        /// </summary>
        public void Init(Transform ShuZiHuan)
        {   
            dianDuBiaoShuZiHuan = ShuZiHuan;
            dianDuBiaoShuZiHuan.localRotation = Shuzi0;
        }
      
        /// <summary>
        /// 数字环转动（示数规则与机械电表一致）
        /// </summary>
        public void SetDianDuBiaoShiShu()
        {
            // Zero or negative power leaves the total and the ring unchanged, so the reading never
            // goes backwards.
            if (power <= 0)
                return;
            // Watts times frame seconds, divided by 3600000, gives kilowatt-hours.
            dianDuBiaoValue += Power * Time.deltaTime / 3600000;
            if (dianDuBiaoValue >= 10000)
                dianDuBiaoValue = 0;
            // The ring turns -36 degrees for every 1000 of the total. A total of 500 gives number
            // 5000, then 0.5, so -18 degrees; the total goes back to 0 at 10000, which is one full
            // turn.
            float number = dianDuBiaoValue * 10;
            SetDianDuBiaoShuzi(dianDuBiaoShuZiHuan, number / 10000);
        }

        private void SetDianDuBiaoShuzi(Transform dianDuBiaoShuZiHuan, float number)
        {
            dianDuBiaoShuZiHuan.localRotation = Quaternion.Euler(0, -36 * number, 0);
        }
        void Update()
        {
            var transform = this.transform;
            if (null != transform)
            {
                if (isPowerOn)
                {
                    SetDianDuBiaoShiShu();
                }
            }
        }
    }
   
}

/*
 * Static helpers that turn angle inputs in the 0 to MAX_ANGLE range into scale, offset, focus and
 * frequency values, and clamp plotted coordinates into a fixed rectangle. The gain, shift and
 * reduction results match the parameters of ConverterX and ConverterY, which apply them and clamp
 * the result to the MIN and MAX bounds.
 */
using UnityEngine;

namespace VLabGeneralAbility
{
    class ShiBoQiConverter
    {
        public const float MIN_X = -0.076f;
        public const float MAX_X = 0.076f;
        public const float MIN_Y = -0.036f;
        public const float MAX_Y = 0.036f;

        public const float MIN_ANGLE = 0;
        public const float MAX_ANGLE = 300.0f;
        public const float HALF_ANGLE = 150.0f;

        //基础焦点
        public const float BASE_FOCUS = 0.01f;
        //焦点调节最大值
        public const float MAX_FOCUS = 0.025f;
        //辅助焦点最大值
        public const float MAX_FOCUSASS = 0.005f;
        //焦点最大劣化参数
        public const float MAX_FOCUS_RATIO = 1.0f;
        //平均一格移动距离
        public const float X_PER_CELL = 0.00138904f;
        public const float Y_PER_CELL = 0.00144f;
        //光栅高度增益,这里乘以10，考虑到实际是对百分比的计算，输入值[50,5000],除以1000则为[0.05,5.00]
        public const int MIN_Y_GAIN = 50;
        public const int MAX_Y_GAIN = 5000;
        public const int Y_GAIN_STEP = 5;
        public const int MAX_X_GAIN = 1;    //实际为2，因为第3档图形反转
        public const int MIN_X_GAIN = 0;

        private enum EFreq
        {
            Freq10 = 10,
            Freq100 = 100,
            Freq1000 = 1000,
            Freq100000 = 100000

        }

        /// <summary>
        /// 亮度按钮归一化
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static float ToBrigthness(float input)
        {
            // The result is not clamped: 150 gives 0.5, and inputs above 300 give more than 1.
            var res = input / MAX_ANGLE;
            return res;
        }

        /// <summary>
        /// y增益调节
        /// </summary>
        /// <param name="gear">档位</param>
        /// <returns></returns>
        public static float ToReduction(int gear)
        {
            // Gears 0 and 4 give 1, and any other gear gives 10 raised to that gear: gear 2 gives
            // 100 and gear -1 gives 0.1.
            if (gear == 4 || gear == 0)
            {
                return 1.0f;
            }
            else
            {
                return Mathf.Pow(10, gear);
            }

        }


        public static float ToFocus(float focus, float focusAss)
        {
            // For example, focus 150 and focusAss 0 give 150/300*0.025 + 0 + 0.01 = 0.0225; inputs
            // within 0..300 keep the result between 0.01 and 0.04.
            var res = focus / MAX_ANGLE * MAX_FOCUS + focusAss / MAX_ANGLE * MAX_FOCUSASS + BASE_FOCUS;
            return res;
        }

        public static float ToXGain(float value)
        {
            // Maps 0..300 onto 0..0.001, so 150 gives 0.0005.
            var res = (1.0f) * value / MAX_ANGLE * 0.001f;
            return res;
        }

        public static float ToYGain(float value)
        {
            var res = (1.0f) * value / MAX_ANGLE * 0.001f;
            return res;
        }


        public static float ConverterX(float x, float xGain, float xShift)
        {
            // For example, x 10 with xGain 0.01 and xShift 0 gives 0.1, which is clamped to MAX_X,
            // 0.076.
            var res = x * xGain + xShift;
            if (res < MIN_X)
            {
                res = MIN_X;
            }
            else if (res > MAX_X)
            {
                res = MAX_X;
            }
            return res;
        }

        public static float ConverterY(float y, float yGain, float yShift, float yReduction)
        {
            float res = 0f;
            // ToReduction never returns 0, so the division is defined whenever yReduction comes
            // from it.
            res = y * yGain / yReduction + yShift;
            if (res < MIN_Y)
            {
                res = MIN_Y;
            }
            else if (res > MAX_Y)
            {
                res = MAX_Y;
            }

            return res;
        }

        /// <summary>
        /// X移动值转换
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static float ToXShift(float value)
        {
            // The midpoint 150 gives 0, while 0 gives 150*0.00138904 = 0.208356, which ConverterX
            // would clamp; values above 150 shift negative.
            var res = (HALF_ANGLE - value) * X_PER_CELL;
            return res;
        }

        /// <summary>
        /// Y移动值转换
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static float ToYShift(float value)
        {
            // Same as ToXShift but with Y_PER_CELL, so 0 gives 0.216.
            var res = (HALF_ANGLE - value) * Y_PER_CELL;
            return res;
        }

        public static float GetScanFreq(int index, float weitiao)
        {
            float min, max;
            float value = weitiao / MAX_ANGLE;
            // The index picks a band (0: 10..99, 1: 100..999, 2: 1000..99999), and any other index
            // falls back to band 0.
            switch (index)
            {
                case 0:
                    {
                        min = (int)EFreq.Freq10;
                        max = (int)EFreq.Freq100 - 1;
                        break;
                    }
                case 1:
                    {
                        min = (int)EFreq.Freq100;
                        max = (int)EFreq.Freq1000 - 1;
                        break;
                    }
                case 2:
                    {
                        min = (int)EFreq.Freq1000;
                        max = (int)EFreq.Freq100000 - 1;
                        break;
                    }
                default:
                    {
                        min = (int)EFreq.Freq10;
                        max = (int)EFreq.Freq100 - 1;
                        break;
                    }

            }

            // For example, index 1 with weitiao 150 gives value 0.5, and 899*0.5 = 449.5, which
            // RoundToInt rounds to the even 450, so the result is 550.
            return min + Mathf.RoundToInt((max - min) * value);

        }


    }
}

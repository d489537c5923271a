/*
 * Turns a child "pointer" transform to a requested angle about one local Euler axis. It then
 * wobbles the pointer briefly around that angle before it settles. PointerRotate starts a 0.2
 * second eased rotation that Update advances each frame. When the rotation ends and the angle
 * differs from the last settled one, Intertance chains five more short rotations by the offsets
 * filled in Start, then records the settled angle. Init must run first, because it locates the
 * pointer.
 */
using UnityEngine;

namespace VLabGeneralAbility
{
    public class PointerRotation : MonoBehaviour
    {
        /// <summary>
        /// 当前旋转角度
        /// </summary>
        float rotateAngle;
        /// <summary>
        /// 限制最小值
        /// </summary>
        public float MinRotateAngle
        {
            get
            {
                return minRotateAngle;
            }
            private set
            {
                minRotateAngle = value;
            }
        }
        /// <summary>
        /// 限制最大值value
        /// </summary>
        public float MaxRotateAngle
        {
            get
            {
                return maxRotateAngle;
            }
            private set
            {
                maxRotateAngle = value;
            }
        }
        /// <summary>
        /// 旋转速率
        /// </summary>
        public float RotateSpeed
        {
            get
            {
                return rotateSpeed;
            }
            private set
            {
                rotateSpeed = Mathf.Clamp(value, 0.3f, 1f);
            }
        }
        public float RotateAngle
        {
            get
            {
                return rotateAngle;
            }
            set
            {
                // The extra 3 degrees on each side let the wobble overshoot the limits; a request
                // of 70 with a limit of 60 becomes 63.
                rotateAngle = Mathf.Clamp(value, MinRotateAngle - 3, MaxRotateAngle + 3);
            }
        }

        /*指针*/
        Transform rotateObj;
        /// <summary>
        /// 查找指针
        /// </summary>
        /// <returns></returns>
        Transform FindPointer(GameObject go, string path)
        {
            return go.transform.FindChild(path);
        }

        /*旋转*/
        private float minRotateAngle = -60f;
        private float maxRotateAngle = 60f;
        public int axis = 1;
        private float rotateSpeed = 0.5f;

        /*旋转状态*/
        Quaternion endRotation;
        bool isRotate;
        float countTime;
        /// <summary>
        /// Writes the backing fields directly, so the 0.3 to 1 clamp in the RotateSpeed setter is
        /// not applied to speed.
        /// </summary>
        public void Init(GameObject go, string path, float minAngle, float maxAngle, int rotateAxis, float speed)
        {
            minRotateAngle = minAngle;
            maxRotateAngle = maxAngle;
            axis = rotateAxis;
            rotateSpeed = speed;

            rotateObj = FindPointer(go, path);
        }
        /// <summary>
        /// Size of the largest wobble step in degrees; the later steps use half of it and then
        /// zero.
        /// </summary>
        private const float intertanceValue = 3f;
        float[] intertanceArray;
        int intertanceTime = 5;
        int intertanceIndex;
        float lastAngle;
        bool needIntertance;
        /// <summary>
        /// 用于外部调用的指针旋转方法
        /// </summary>
        /// <param name="angle"></param>
        public void PointerRotate(float angle)
        {
            // Restarts the wobble sequence from its first offset on every external request.
            intertanceIndex = 0;
            BeginRotate(angle);

        }
        void BeginRotate(float angle)
        {
            RotateAngle = angle;
            // axis 0, 1 and 2 select local x, y and z, and the other two components keep their
            // current values; any other value keeps the previous endRotation.
            if (axis == 0)
                endRotation = Quaternion.Euler(RotateAngle, rotateObj.localEulerAngles.y, rotateObj.localEulerAngles.z);
            else if (axis == 1)
                endRotation = Quaternion.Euler(rotateObj.localEulerAngles.x, RotateAngle, rotateObj.localEulerAngles.z);
            else if (axis == 2)
                endRotation = Quaternion.Euler(rotateObj.localEulerAngles.x, rotateObj.localEulerAngles.y, RotateAngle);
            countTime = 0f;

            isRotate = true;
        }
        void StopRotate()
        {
            isRotate = false;
            countTime = 0f;
            // A wobble is needed only when the new angle differs from the last settled one.
            if (lastAngle != RotateAngle)
                needIntertance = true;
        }

        private void Start()
        {
            // Fixed offsets in the order +3, -3, +1.5, -1.5, 0. They are applied to the current
            // RotateAngle, so they add up, for example from 30 to 33, 30, 31.5, 30 and 30.
            intertanceArray = new float[intertanceTime];
            intertanceArray[0] = intertanceValue;
            intertanceArray[1] = -intertanceValue;
            intertanceArray[2] = intertanceValue / 2;
            intertanceArray[3] = -intertanceValue / 2;
            intertanceArray[4] = 0f;

            lastAngle = 0;
        }

        private void Update()
        {
            DoRotate();
        }
        void DoRotate()
        {
            if (isRotate)
            {
                countTime += Time.deltaTime;
                // Each rotation step lasts 0.2 seconds of scaled time.
                float rate = countTime / 0.2f;
                if (rate >= 1)
                {
                    rate = 1;
                    rotateObj.localRotation = Quaternion.Slerp(rotateObj.localRotation, endRotation, rate);
                    StopRotate();
                    ///震颤
                    Intertance();
                }
                else
                {
                    // Slerps from the current rotation toward the target, so the motion eases in;
                    // at the end the full step (t of 1) snaps exactly onto the target.
                    rotateObj.localRotation = Quaternion.Slerp(rotateObj.localRotation, endRotation, RotateSpeed * rate);
                }
            }
        }

        void Intertance()
        {
            if (needIntertance)
            {
                if (intertanceIndex >= 0 && intertanceIndex < intertanceTime)
                {
                    float targetAngle;
                    // The sign follows the direction of approach: going from 30 down to 0 gives
                    // -3, then 0, then -1.5, mirroring the upward case.
                    if (lastAngle > RotateAngle)
                    {
                        targetAngle = RotateAngle - intertanceArray[intertanceIndex];
                    }
                    else
                    {
                        targetAngle = RotateAngle + intertanceArray[intertanceIndex];
                    }
                    intertanceIndex++;
                    BeginRotate(targetAngle);
                }
                else
                {
                    // After the five offsets, the current angle is recorded as settled and
                    // rotation stops at once, so the final BeginRotate only sets endRotation.
                    needIntertance = false;
                    BeginRotate(RotateAngle);
                    lastAngle = RotateAngle;
                    isRotate = false;
                    intertanceIndex = 0;
                }
            }
        }
    }
}

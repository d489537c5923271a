/*
 * Keeps this object's position equal to connectedBody's by copying it in LateUpdate, after
 * ordinary Update movement, without using physics; rotation is not copied.
 */
using UnityEngine;
using System.Collections;

namespace VLabGeneralAbility
{
    /// <summary>
    /// 类似于unity的FixedJoint  用于另一个刚体保持与当前刚体相同的位置 而不依赖与物理引擎
    /// </summary>
    public class LabFixedJoint : MonoBehaviour
    {
        public GameObject connectedBody;

        void LateUpdate()
        {
            Follow();
        }

        public void Follow()
        {
            // While connectedBody is unset or inactive nothing moves, and the last copied position
            // is kept.
            if (null != connectedBody && connectedBody.activeSelf)
            {
                this.transform.position = connectedBody.transform.position;
            }
        }

        /// <summary>
        /// Waits one frame, then copies the position once.
        /// </summary>
        IEnumerator FlowPosition()
        {
            yield return null;
            if (null != connectedBody && connectedBody.activeSelf)
            {
                this.transform.position = connectedBody.transform.position;
            }
        }
    }
}

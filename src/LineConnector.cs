/*
 * Draws a straight line between head and tail with a LineRenderer on this object, refreshing its
 * two end points every frame so the line follows both objects as they move.
 */
using UnityEngine;

namespace VLabGeneralAbility
{
    /// <summary>
    /// 连接导线
    /// </summary>
    public class LineConnector : MonoBehaviour
    {
        //要连接的物体
        public GameObject head;
        public GameObject tail;

        /// <summary>
        /// 链接的线
        /// </summary>
        private LineRenderer lineRender;

        void Awake()
        {
            // Reuses an existing LineRenderer on the object or adds one, then sets a width of 0.1
            // at both ends.
            lineRender = Util.GetOrAddComponent<LineRenderer>(gameObject);
            lineRender.SetWidth(0.1F, 0.1f);
        }

        void Update()
        {
            // While either end is unset, the line keeps its last positions.
            if (null != head && null != tail)
            {
                //渲染那两个物体之间的导线
                Vector3[] points = new Vector3[] { head.transform.position, tail.transform.position };
                lineRender.SetPositions(points);
            }
        }
    }
}

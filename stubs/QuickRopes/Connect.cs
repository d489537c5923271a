// Stand-in for the maker's Connect add-on to QuickRopes: ties a body to a rope end, either by a
// FixedJoint on the body or by moving the body with the rope end after each frame. Disconnect undoes both.
using UnityEngine;

namespace PicoGames.Utilities
{
    public class Connect : MonoBehaviour
    {
        FixedJoint m_Joint;
        Transform m_Body;
        Transform m_RopeHead;
        Vector3 m_Offset;
        Quaternion m_Turn;

        /// <summary>The body's FixedJoint (added if it has none) holds the rope end.</summary>
        public void SetJointConnect(Rigidbody ropeHead, Rigidbody body)
        {
            m_Joint = body.GetComponent<FixedJoint>();
            if (m_Joint == null) m_Joint = body.gameObject.AddComponent<FixedJoint>();
            m_Joint.connectedBody = ropeHead;
        }

        /// <summary>The body keeps its present pose relative to the rope end as the end moves.</summary>
        public void SetRelativeConnect(Transform body, Transform ropeHead)
        {
            m_Body = body;
            m_RopeHead = ropeHead;
            m_Offset = ropeHead.InverseTransformPoint(body.position);
            m_Turn = Quaternion.Inverse(ropeHead.rotation) * body.rotation;
        }

        public void Disconnect()
        {
            if (m_Joint != null) m_Joint.connectedBody = null;
            m_Joint = null;
            m_Body = null;
            m_RopeHead = null;
        }

        void LateUpdate()
        {
            if (m_Body == null || m_RopeHead == null) return;
            m_Body.position = m_RopeHead.TransformPoint(m_Offset);
            m_Body.rotation = m_RopeHead.rotation * m_Turn;
        }
    }
}

using UnityEngine;

namespace VLabGeneralAbility
{
    /// <summary>
    /// Keeps the direction, in its projector's local space, to the last surface the projector hit
    /// straight ahead, so that a real image stays on that surface instead of jumping when something
    /// passes in between and leaves.
    /// </summary>
    [RequireComponent(typeof(Projector))]
    public class ShadowClipper : MonoBehaviour
    {
        public Vector3 m_hitForward = Vector3.forward;

        private Projector projector;

        private void Awake()
        {
            projector = GetComponent<Projector>();
        }

        private void Update()
        {
            RaycastHit hit;
            if (Physics.Raycast(transform.position, transform.forward, out hit, projector.farClipPlane, ~projector.ignoreLayers))
            {
                m_hitForward = transform.InverseTransformDirection(hit.point - transform.position).normalized;
            }
        }
    }
}

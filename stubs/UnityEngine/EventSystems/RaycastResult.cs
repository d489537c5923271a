// Stand-in for UnityEngine.EventSystems.RaycastResult: what the pointer's ray hit, which the host sets on the
// pointer data it delivers.
namespace UnityEngine.EventSystems
{
    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }
}

// Stand-in for UnityEngine.UI.ScrollRect: only its value-changed event, to which the code listens. The stand-in
// scrolls nothing by itself.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        public ScrollRectEvent onValueChanged { get; } = new ScrollRectEvent();

        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }
    }
}

// Stand-in for UnityEngine.UI.Scrollbar: its value, 0..1, which the user drags or code sets, and the event it
// raises when the value changes.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Scrollbar : MonoBehaviour
    {
        [SerializeField] float m_Value;

        public ScrollEvent onValueChanged { get; } = new ScrollEvent();

        /// <summary>Clamped to 0..1; raises onValueChanged when it changes. The user's drag sets it too (the host's part).</summary>
        public float value
        {
            get => m_Value;
            set
            {
                float clamped = Mathf.Clamp01(value);
                if (m_Value == clamped) return;
                m_Value = clamped;
                onValueChanged.Invoke(clamped);
            }
        }

        public class ScrollEvent : UnityEvent<float>
        {
        }
    }
}

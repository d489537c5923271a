// Stand-ins for UnityEngine.UI.InputField and Dropdown: their value, which the host sets, and the event a
// dropdown raises when its value changes.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : MonoBehaviour
    {
        public string text { get; set; } = "";
    }

    public class Dropdown : MonoBehaviour
    {
        int m_Value;

        public DropdownEvent onValueChanged { get; } = new DropdownEvent();

        /// <summary>Raises onValueChanged when it changes.</summary>
        public int value
        {
            get => m_Value;
            set
            {
                if (m_Value == value) return;
                m_Value = value;
                onValueChanged.Invoke(value);
            }
        }

        public class DropdownEvent : UnityEvent<int>
        {
        }
    }
}

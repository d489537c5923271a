// Stand-in for UnityEngine.UI.Button: a left click that the host delivers (ExecuteEvents) raises onClick.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Button : UIBehaviour, IPointerClickHandler
    {
        /// <summary>Listeners added at run time; a copy made with Instantiate starts with none.</summary>
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !isActiveAndEnabled) return;
            onClick.Invoke();
        }

        public class ButtonClickedEvent : UnityEvent
        {
        }
    }
}

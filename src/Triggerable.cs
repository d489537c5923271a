/*
 * Forwards Unity's trigger enter and exit messages to two events, and each event is created on the
 * first read of its property. Messages that arrive before any property read, or with a null
 * collider, are dropped. OnDestroy clears the listeners and drops both events.
 */
using UnityEngine;
using UnityEngine.Events;
namespace VLabGeneralAbility
{
    public class Triggerable : MonoBehaviour
    {
        protected CommonEvent1<Collider> onTriggerEnterEvent;
        protected CommonEvent1<Collider> onTriggerExitEvent;
        public CommonEvent1<Collider> OnTriggerEnterEvent
        {
            get
            {
                if (onTriggerEnterEvent == null)
                {
                    onTriggerEnterEvent = new CommonEvent1<Collider>();
                }
                return onTriggerEnterEvent;
            }
        }
        public CommonEvent1<Collider> OnTriggerExitEvent
        {
            get
            {
                if (onTriggerExitEvent == null)
                {
                    onTriggerExitEvent = new CommonEvent1<Collider>();
                }
                return onTriggerExitEvent;
            }
        }

        public virtual void OnTriggerEnter(Collider collider)
        {
            if (collider == null)
            {
                return;
            }
            // The field is read directly rather than through the property, so a trigger never
            // creates an event that nobody subscribed to.
            if (onTriggerEnterEvent != null)
            {
                onTriggerEnterEvent.Invoke(collider);
            }
        }

        public virtual void OnTriggerExit(Collider collider)
        {
            if (collider == null)
            {
                return;
            }
            if (onTriggerExitEvent != null)
            {
                onTriggerExitEvent.Invoke(collider);
            }
        }

        public virtual void OnDestroy()
        {
            if (onTriggerEnterEvent != null)
            {
                onTriggerEnterEvent.RemoveAllListeners();
                // With the field nulled, a later read of the property builds a new, empty event.
                onTriggerEnterEvent = null;
            }
            if (onTriggerExitEvent != null)
            {
                onTriggerExitEvent.RemoveAllListeners();
                onTriggerExitEvent = null;
            }
        }
    }
}

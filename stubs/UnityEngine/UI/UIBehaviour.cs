// Stand-in for UnityEngine.EventSystems.UIBehaviour: the base of the UI components, declaring the messages
// that UI subclasses override. PlayerLoop calls them by name, as for any MonoBehaviour.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
        }
    }
}

/*
 * Lets the user drag this object across a surface named Table. Each drag event casts a ray from
 * the mouse, and the object jumps to the hit point while keeping its own height. The start and end
 * of a drag are announced through the two CommonEvent fields.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace VLabGeneralAbility
{
    public class LabTableDrag : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {

        public CommonEvent onBeginDragEvent = new CommonEvent();
        public CommonEvent onEndDragEvent = new CommonEvent();

        public void OnBeginDrag(PointerEventData eventData)
        {
            onBeginDragEvent.Invoke();
        }

        public void OnDrag(PointerEventData eventData)
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

            RaycastHit[] rayHit = Physics.RaycastAll(ray);
            // If the ray hits nothing, or nothing named exactly Table, the object stays where it
            // is for this drag step.
            if (rayHit.Length == 0)
            {
                return;
            }

            rayHit = Util.FilterObjects<RaycastHit>(rayHit, (hit) =>
            {
                return hit.collider.gameObject.name.Equals("Table");
            }
            );

            if (rayHit.Length == 0)
            {
                return;
            }

            Vector3 point = rayHit[0].point;
            // Keeping the current y limits movement to the horizontal plane: a hit at (2, 0.8, 5)
            // with the object at y 1.2 moves it to (2, 1.2, 5).
            point.y = transform.position.y;

            transform.position = point;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            onEndDragEvent.Invoke();
        }
    }
}

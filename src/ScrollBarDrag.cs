/*
 * Implements Unity's begin-drag, drag and end-drag handlers with empty bodies, so drag events on
 * this object stop here instead of reaching its ancestors.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace VLabGeneralAbility
{
    public class ScrollBarDrag : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public void OnBeginDrag(PointerEventData eventData)
        {

        }

        public void OnDrag(PointerEventData eventData)
        {


        }

        public void OnEndDrag(PointerEventData eventData)
        {
        }
    }
}

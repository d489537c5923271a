/*
 * Extends the hover cursor with a drag cursor. Beginning or continuing a drag with any button
 * except the right one adds this object's instance ID under the operate style ID, and ending the
 * drag removes it. While a drag is running, leaving the object keeps the hover entry, and
 * OnEndDrag settles the hover and operate entries together. Disabling, destroying and losing focus
 * remove the entries under all three style IDs in one call. SetOperateCursor fills the three IDs
 * but re-registers nothing, so it belongs before the pointer first enters.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
namespace VLabGeneralAbility
{
    public class BaseOperateCursorObj : BaseCursorObj,
           IBeginDragHandler,
           IDragHandler,
           IEndDragHandler
    {

        // end 是否处于拖拽状态
        protected bool isOperating = false;

        protected int operateCursorStyleID;

        /// <summary>
        /// Only set and removed in this code; no method here adds an entry under it.
        /// </summary>
        protected int endCursorStyleID;

        public int OperateCursorStyleID
        {
            get
            {

                return operateCursorStyleID;
            }
            set
            {
                operateCursorStyleID = value;
            }


        }

        public int EndCursorStyleID
        {

            get
            {
                return endCursorStyleID;
            }
            set
            {
                endCursorStyleID = value;
            }
        }

        public override void OnPointerEnter(PointerEventData eventData)
        {
            base.OnPointerEnter(eventData);

        }


        public override void OnPointerExit(PointerEventData eventData)
        {
            // The hover entry is kept during a drag, so the pointer leaving mid-drag does not drop
            // it before OnEndDrag runs.
            isEnter = false;
            if (!isOperating)
            {
                CursorStyleManager.Instance.RemoveInstanceId(enterCursorStyleID, GetInstanceID());
            }
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Right)
            {
                return;
            }
            isOperating = true;
            CursorStyleManager.Instance.AddInstanceId(operateCursorStyleID, GetInstanceID());

        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Right)
            {
                return;
            }
            // Runs on every drag event, so the operate entry is added again each time the pointer
            // moves while dragging.
            isOperating = true;
            CursorStyleManager.Instance.AddInstanceId(operateCursorStyleID, GetInstanceID());
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Right)
            {
                return;
            }
            isOperating = false;

            // The pointer left during the drag, so the operate and hover entries are removed in
            // one call.
            if (!isEnter)
            {
                int[] _cursorIDs = { operateCursorStyleID, enterCursorStyleID };
                CursorStyleManager.Instance.RemoveInstanceId(_cursorIDs, GetInstanceID());
            }
            else
            {
                // When both IDs are equal, for example 3 and 3, the removal is skipped because it
                // would target the same style ID the still-hovering pointer is registered under.
                if (enterCursorStyleID != operateCursorStyleID)
                {
                    CursorStyleManager.Instance.RemoveInstanceId(operateCursorStyleID, GetInstanceID());
                }
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();

        }


        protected override void OnDisable()
        {
            isEnter = false;
            isOperating = false;
            int[] _cursorIDs = { operateCursorStyleID, enterCursorStyleID, endCursorStyleID };
            CursorStyleManager.Instance.RemoveInstanceId(_cursorIDs, GetInstanceID());
        }

        /// <summary>
        /// Does not call the base, so this three-ID removal replaces the base's single removal.
        /// </summary>
        protected override void OnDestroy()
        {
            int[] _cursorIDs = { operateCursorStyleID, enterCursorStyleID, endCursorStyleID };
            CursorStyleManager.Instance.RemoveInstanceId(_cursorIDs, GetInstanceID());
        }

        protected override void OnApplicationFocus(bool focus)
        {
            if (!focus)
            {
                int[] _cursorIDs = { operateCursorStyleID, enterCursorStyleID, endCursorStyleID };
                CursorStyleManager.Instance.RemoveInstanceId(_cursorIDs, GetInstanceID());
                return;
            }
            // Regaining focus treats any drag as over. The operate entry is always removed, and
            // the hover entry is added or removed depending on whether the pointer is still over
            // the object.
            if (isEnter)
            {
                CursorStyleManager.Instance.RemoveInstanceId(operateCursorStyleID, GetInstanceID());
                CursorStyleManager.Instance.AddInstanceId(enterCursorStyleID, GetInstanceID());
            }
            else
            {
                CursorStyleManager.Instance.RemoveInstanceId(operateCursorStyleID, GetInstanceID());
                CursorStyleManager.Instance.RemoveInstanceId(enterCursorStyleID, GetInstanceID());
            }

        }

        /// <summary>
        /// Sets the IDs without touching enterCursorStyleName, so EnterCursorStyleName keeps its
        /// old value after this call.
        /// </summary>
        public void SetOperateCursor(int _begin, int _operate, int _end)
        {
            enterCursorStyleID = _begin;
            operateCursorStyleID = _operate;
            endCursorStyleID = _end;
        }

        public void SetOperateCursor(string _begin, string _operate, string _end)
        {
            // Each name is turned into an ID through the manager's name-to-ID table.
            enterCursorStyleID = CursorStyleManager.Instance.CursorTypeDic[_begin];
            operateCursorStyleID = CursorStyleManager.Instance.CursorTypeDic[_operate];
            endCursorStyleID = CursorStyleManager.Instance.CursorTypeDic[_end];
        }



    }

}

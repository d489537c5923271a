/*
 * Tracks whether the pointer is over this object and keeps CursorStyleManager's entries in step
 * with it. Entering adds this object's instance ID under its hover style ID. Exiting, disabling,
 * destroying or losing focus removes that entry. ChangeStyle sets the style ID and name together
 * and moves the entry while the pointer is still over the object. Subclasses override the virtual
 * hooks to add more cursor states.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace VLabGeneralAbility
{
    public class BaseCursorObj : MonoBehaviour,
        IPointerEnterHandler,IPointerExitHandler
    {
        
        /// <summary>
        /// True between OnPointerEnter and OnPointerExit. It is cleared on enable and disable, so a
        /// stale hover cannot re-register when focus returns.
        /// </summary>
        protected bool isEnter = false;

        protected string enterCursorStyleName;

        protected int enterCursorStyleID;

        public bool EnableState
        {
            get
            {
                return enabled;
            }
            set
            {
                // The explicit call removes the entry even when Unity would not raise OnDisable
                // itself, such as when the component is already disabled.
                if (!value)
                {
                    OnDisable();
                }
                enabled = value;
            }
        }


        public string EnterCursorStyleName
        {
            get
            {
                return enterCursorStyleName;
            }
        }

        public int EnterCursorStyleID
        {
            get
            {
                return enterCursorStyleID;
            }
        }
        protected virtual void Awake()
        {


        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            isEnter = true;
            // The instance ID is the key for this object's entry, so each add here is paired with
            // a removal under the same style ID.
            CursorStyleManager.Instance.AddInstanceId(enterCursorStyleID, GetInstanceID());
        }


        public virtual void OnPointerExit(PointerEventData eventData)
        {
            isEnter = false;
            CursorStyleManager.Instance.RemoveInstanceId(enterCursorStyleID, GetInstanceID());
        }


        /// <summary>
        /// Only clears the flag; nothing is added again until the next pointer enter.
        /// </summary>
        protected virtual void OnEnable()
        {
            isEnter = false;
        }

        protected virtual void OnDisable()
        {
            isEnter = false;
            CursorStyleManager.Instance.RemoveInstanceId(enterCursorStyleID, GetInstanceID());

        }

        protected virtual void OnDestroy()
        {
            isEnter = false;
            CursorStyleManager.Instance.RemoveInstanceId(enterCursorStyleID, GetInstanceID());
        }

        protected virtual void OnApplicationFocus(bool focus)
        {
            if (!focus)
            {
                CursorStyleManager.Instance.RemoveInstanceId(enterCursorStyleID, GetInstanceID());
                return;
            }
            // On regaining focus, the entry is added again if the pointer is still over the
            // object, and removed otherwise in case an exit was missed while unfocused.
            if (isEnter)
            {
                CursorStyleManager.Instance.AddInstanceId(enterCursorStyleID, GetInstanceID());
            }
            else
            {
                CursorStyleManager.Instance.RemoveInstanceId(enterCursorStyleID, GetInstanceID());
            }
        }

        /// <summary>
        /// 需要重写
        /// </summary>
        public virtual void ChangeStyle(string _name)
        {
            // The old entry is removed before the ID changes, because afterwards the removal would
            // target the new style ID and leave the old one registered.
            if (isEnter)
            {
                CursorStyleManager.Instance.RemoveInstanceId(enterCursorStyleID, GetInstanceID());
            }
            enterCursorStyleName = _name;

            enterCursorStyleID = CursorStyleManager.Instance.CursorTypeDic[enterCursorStyleName];
            if (isEnter)
            {
                CursorStyleManager.Instance.AddInstanceId(enterCursorStyleID, GetInstanceID());
            }
        }

        public virtual void ChangeStyle(int _id)
        {
            if (isEnter)
            {
                CursorStyleManager.Instance.RemoveInstanceId(enterCursorStyleID, GetInstanceID());
            }
            enterCursorStyleID = _id;

            // Here the ID is given and the name is read back from the style table, the reverse of
            // the string overload.
            enterCursorStyleName = CursorStyleManager.Instance.CursorStyleDic[_id].name;
            if (isEnter)
            {
                CursorStyleManager.Instance.AddInstanceId(enterCursorStyleID, GetInstanceID());
            }
        }

        public int GetID()
        {
            return GetInstanceID();
        }
    }

}

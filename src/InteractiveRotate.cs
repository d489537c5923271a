/*
 * Lets the user turn a scene element by hand and reports how far it has turned through a callback.
 * InitInteractive stores the settings, inserts a new empty parent at the element's pose, adds
 * marker objects and registers input handlers with SRPerformanceFacade. A Rotate event sends a
 * 0..1 progress with true. When the angle is limited that progress comes from the input library;
 * when it is not, it is measured from the markers. BeginRotate and EndRotate send -1 with false.
 * The owner can also turn the element through SetElementRotate, which moves the transform and
 * shifts the input component's offset by the same angle. Remove unregisters input and undoes the
 * parenting.
 */
using SRInputInteractiveLib;
using SRInputPerformanceLib;
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
using System;
using ObjectComponentMechanicRuntime;
using NDVLab.LabFramework;
using System.Collections;
using Autofac;
namespace VLabGeneralAbility
{
    /// <summary>
    /// 圆环UI交互
    /// </summary>
    public class InteractiveRotate : MonoBehaviour, IInteractiveRotate
    {
        /// <summary>
        /// Holds the id of the most recently created input component. RegisterInput reuses it for
        /// the point-enter or click component, which is why the rotate component's id is also kept
        /// in rotateObjId.
        /// </summary>
        private int ObjId;
        private int rotateObjId;
        private float currentAmount;
        private string strAxisKeyName;
        private bool isLimitAngle;
        private bool isRotating = false;
        private GameObject element;
        private CircleRotateDisplay _circle;
        private RotateType rotateType;
        private Quaternion originAngle;
        private Vector3 originPosition;
        private Type transformType;
        private Coroutine showtips;
        /// <summary>
        /// Upper bound of the input library's angle range, used only when rotation is limited.
        /// </summary>
        private float maxAngle = 0;
        private GameObject elementObj;
        /// <summary>
        /// Receives (progress, active): 0..1 with true while rotating, and -1 with false at the
        /// start and end of a drag.
        /// </summary>
        private UnityAction<float, bool> callBack;
        private UnityAction<bool> ShowScrollBarCallBack;
        public string eventType = "";

        public void InitInteractive(GameObject _element,string _strAxisKeyName,bool _isLimitAngle,RotateType rotatetype,float maxangle, UnityAction<float, bool> callback, UnityAction<bool> showcallback)
        {
            callBack = callback;
            element = _element;
            strAxisKeyName = _strAxisKeyName;
            ShowScrollBarCallBack = showcallback;
            rotateType = rotatetype;
            isLimitAngle = _isLimitAngle;
            maxAngle = maxangle;
            transformType = transform.GetType();
            // The new parent is first placed under the element so it copies the element's pose
            // exactly. It is then moved beside the element with that pose kept, and the element is
            // placed under it. The element keeps its world pose but now sits under a frame that
            // does not turn with it.
            newElementParent = new GameObject(element.name + "Clone");
            newElementParent.transform.SetParent(element.transform);
            newElementParent.transform.localPosition = Vector3.zero;
            newElementParent.transform.localEulerAngles = Vector3.zero;
            newElementParent.transform.localScale = Vector3.one;
            newElementParent.transform.SetParent(element.transform.parent);
            transform.SetParent(newElementParent.transform);
            // The markers must exist before RegisterInput, because the unlimited branch positions
            // them.
            CreateNewPoints();
            originAngle = transform.rotation;
            originPosition = transform.position;
            RegisterInput();
        }
        private void CreateNewPoints()
        {
            // Pointer1 and Pointer2 turn with the element, while Pointer3 and Pointer4 stay under
            // the fixed parent; comparing the two pairs gives the turn direction.
            Pointer1 = new GameObject("Pointer1");
            Pointer2 = new GameObject("Pointer2");
            Pointer1.transform.SetParent(transform);
            Pointer2.transform.SetParent(transform);
            Pointer1.transform.localPosition = Pointer2.transform.localPosition = Vector3.zero;
            Pointer3 = new GameObject("Pointer3");
            Pointer4 = new GameObject("Pointer4");
            Pointer3.transform.SetParent(newElementParent.transform);
            Pointer4.transform.SetParent(newElementParent.transform);
            Pointer3.transform.localPosition = Pointer4.transform.localPosition = Vector3.zero;
        }
        private Vector3 originalPos;
        private Vector3 originalDirection;
        public bool changeDirection = false; //true为false减，false为true减
        private GameObject newElementParent = null;
        private GameObject Pointer1 = null;
        private GameObject Pointer2 = null;
        private GameObject Pointer3 = null;
        private GameObject Pointer4 = null;
        private Quaternion startQuaternion;
        /// <summary>
        /// Offsets each marker pair by 0.5 along two local axes perpendicular to the rotation axis,
        /// for example x and y for SelfForward. Pointer1 and Pointer2 receive the same local
        /// offsets as Pointer3 and Pointer4, because the compound assignment yields the new value.
        /// It then records a fixed reference vector, the reference normal (that vector crossed with
        /// Pointer4's direction) and the starting local rotation. For WroldAxis no offset is
        /// applied.
        /// </summary>
        private void SetPointsPosAndDirection(RotateType _rotateType)
        {
            switch (_rotateType)
            {
                case RotateType.SelfForward:
                    Pointer1.transform.localPosition = Pointer3.transform.localPosition += new Vector3(0.5f, 0, 0);
                    Pointer2.transform.localPosition = Pointer4.transform.localPosition += new Vector3(0, 0.5f, 0);
                    break;
                case RotateType.SelfUp:
                    Pointer1.transform.localPosition = Pointer3.transform.localPosition += new Vector3(0.5f, 0, 0);
                    Pointer2.transform.localPosition = Pointer4.transform.localPosition += new Vector3(0, 0, 0.5f);
                    break;
                case RotateType.SelfRight:
                    Pointer1.transform.localPosition = Pointer3.transform.localPosition += new Vector3(0, 0.5f, 0);
                    Pointer2.transform.localPosition = Pointer4.transform.localPosition += new Vector3(0, 0, 0.5f);
                    break;
                case RotateType.WroldAxis:
                    break;
                default:
                    break;
            }
            originalPos = Pointer3.transform.position - transform.position;
            originalDirection = Vector3.Cross(originalPos, Pointer4.transform.position - transform.position);
            startQuaternion = transform.localRotation;
        }
        private void RegisterInput()
        {
            // Shared across events by the rotate callback closure.
            float progress = 0f;
            SRPerformanceFacade.CreatePerformance<ISRRotateComponent>(element, "", out ObjId);
            // Saved here because ObjId is overwritten below by the point-enter or click component.
            rotateObjId = ObjId;
            SRPerformanceFacade.GetPerformance<ISRRotateComponent>(ObjId).SetRotateAxies(rotateType);
            if (isLimitAngle)
            {
                // In limited mode the input library clamps to 0..maxAngle and supplies m_fProcess
                // directly. Unlimited mode has no bounds, so the markers are placed and progress
                // is computed by CheckXYZOffset.
                SRPerformanceFacade.GetPerformance<ISRRotateComponent>(ObjId).SetAngleRange(rotateType, 0, maxAngle);
            }
            else
            {
                SRPerformanceFacade.GetPerformance<ISRRotateComponent>(ObjId).SetAngleRange(rotateType, -Mathf.Infinity, Mathf.Infinity);
                SetPointsPosAndDirection(rotateType);
            }
            SRPerformanceFacade.GetPerformance<ISRRotateComponent>(ObjId)
                .SetCallBack(strAxisKeyName, (actionInfo) => {
                    if (actionInfo.m_strType == "BeginRotate")
                    {
                        eventType = actionInfo.m_strType;
                        isRotating = false;
                        BeginRotate();
                    }
                    if (actionInfo.m_strType == "Rotate")
                    {
                        eventType = actionInfo.m_strType;
                        // Rotate events that arrive after Remove has destroyed the inserted parent
                        // are ignored.
                        if (newElementParent == null)
                        {
                            return;
                        }
                        isRotating = true;
                        if (isLimitAngle)
                            progress = actionInfo.m_fProcess;
                        else
                            progress = CheckXYZOffset(rotateType);
                        OnRotating(progress);
                    }
                    if (actionInfo.m_strType == "EndRotate")
                    {
                        eventType = actionInfo.m_strType;
                        isRotating = false;
                        OnRotateEnd();
                    }
                });
            // On PSVR the rotation works in world mode, and hovering starts a delayed tip
            // coroutine. On other platforms, clicking the element asks the owner to show the
            // scroll bar.
            if (PlatformUtl.IsPSVR())
            {
                SRPerformanceFacade.GetPerformance<ISRRotateComponent>(ObjId).SetRotateMode(SRInputInteractiveLib.RotateMode.World);

                SRPerformanceFacade.CreatePerformance<ISRPointEnterComponent>(element, "", out ObjId);
                SRPerformanceFacade.GetPerformance<ISRPointEnterComponent>(element).SetEventTriggerType(2);

                SRPerformanceFacade.GetPerformance<ISRPointEnterComponent>(element).SetCallBack("", (actionInfo) =>
                {
                    // Hover changes are ignored while a drag is in progress.
                    if (isRotating)
                        return;
                    if (actionInfo.m_bEnter)
                    {
                        showtips = StartCoroutine(ShowTipsMotion());
                    }
                    if (!actionInfo.m_bEnter)
                    {
                        if (showtips != null)
                            StopCoroutine(showtips);
                    }
                });
            }
            else
            {
                var objectname = element.transform.name;
                SRPerformanceFacade.CreatePerformance<ISRClickComponent>(element, "", out ObjId);
                SRPerformanceFacade.GetPerformance<ISRClickComponent>(ObjId).SetCallBack(strAxisKeyName, actionInfo =>
                {
                    // Only clicks whose interactive object has the element's name open the scroll
                    // bar.
                    if (actionInfo.m_goInteractiveObj.name.Equals(objectname))
                    {
                        ShowScrollBar(true);
                    }
                });
            }
        }

        private void RemoveInput()
        {
            // The rotate component is deleted by its saved id. The point-enter and click deletes
            // use ObjId, which holds whichever of those two was created on this platform.
            SRPerformanceFacade.DelPerformance<ISRRotateComponent>(rotateObjId);
            SRPerformanceFacade.DelPerformance<ISRPointEnterComponent>(ObjId);
            SRPerformanceFacade.DelPerformance<ISRClickComponent>(ObjId);
        }

        public void SetInteractiveEnable(bool enable)
        {
            // The rotate component uses its own stored id. See the note on ObjId reuse in
            // RegisterInput.
            SRPerformanceFacade.GetPerformance<ISRRotateComponent>(rotateObjId).SetEnableCtrl(enable);
            if (!PlatformUtl.IsPSVR())
                SRPerformanceFacade.GetPerformance<ISRClickComponent>(ObjId).SetEnableCtrl(enable);
        }

        /// <summary>
        /// Waits one second of hovering before calling ShowTips; leaving the element earlier stops
        /// the coroutine.
        /// </summary>
        IEnumerator ShowTipsMotion()
        {
            yield return new WaitForSeconds(1);
            ShowTips();
        }
        private void ShowTips()
        {
            if (currentAmount==0)
            {

            }
            else if (currentAmount == 1)
            {
                return;
            }
        }
        /// <summary>
        /// Measures an unlimited turn as a fraction of a full circle. It takes the unsigned angle
        /// between the start and current local rotation, which is at most 180. It compares
        /// Pointer1's current offset, crossed with the reference vector, against the reference
        /// normal. If the dot product is negative, the angle is multiplied by it and wrapped by
        /// adding 360. Example: 90° with a product of -1 gives -90 + 360 = 270, so 0.75. With a
        /// positive product, 90° gives 0.25, or 0.75 when changeDirection is set.
        /// </summary>
        private float CheckXYZOffset(RotateType rotatetype)
        {
            float result = 0;
            var tempPos = Pointer1.transform.position - transform.position;
            var vec = Vector3.Cross(originalPos, tempPos);
            var product = Vector3.Dot(vec.normalized, originalDirection.normalized);
            float tempresult = Quaternion.Angle(startQuaternion, transform.localRotation);
            result = product < 0 ? CheckAngleValue(tempresult * product) : tempresult;
            result = changeDirection ? 360 - result : result;
            return result / 360;
        }
        private float CheckAngleValue(float value)
        {
            float angle = value;
            if (angle < 0) return angle + 360;
            else return angle;
        }
        public void SetCircle(CircleRotateDisplay circledis)
        {
            _circle = circledis;
        }
        public void SetElementObj(string guid)
        {
            IVLabSceneMgr ivlab = DependencyInjection.Container.Resolve<IVLabSceneMgr>();
            elementObj = ivlab.GetObjectByGuid(guid);
        }
        public void SetElementRigidbodyKinematic(bool state)
        {
            if (elementObj == null)
                return;
            var rigid = elementObj.GetComponent<Rigidbody>();
            if (rigid)
            {
                rigid.isKinematic = state;
            }
        }
        /// <summary>
        /// Turns the element by an outside angle delta about its own chosen axis, taken from the
        /// current transform in world space. It then shifts the input component's offset by the
        /// same delta, so the next drag starts from the new pose. eventType is cleared first, so
        /// the owner reports this change without a drag event name.
        /// </summary>
        public void SetElementRotate(float currentamount,float anlge)
        {
            eventType = "";
            switch (rotateType)
            {
                case RotateType.SelfForward:
                    transform.rotation = Quaternion.AngleAxis(anlge, transform.forward) * transform.rotation;
                    break;
                case RotateType.SelfUp:
                    transform.rotation = Quaternion.AngleAxis(anlge, transform.up) * transform.rotation;
                    break;
                case RotateType.SelfRight:
                    transform.rotation = Quaternion.AngleAxis(anlge, transform.right) * transform.rotation;
                    break;
                case RotateType.WroldAxis:
                    break;
            }
            currentAmount = currentamount;
            ChangeInputRotateOffset(anlge);
        }

        public void SetDirection(bool direction)
        {
            changeDirection = direction;
        }

        /// <summary>
        /// 角度偏移 
        /// </summary>
        public void ChangeInputRotateOffset(float anlge)
        {
            SRPerformanceFacade.GetPerformance<ISRRotateComponent>(rotateObjId).SetRotateOffset(anlge);
        }
        public void Remove()
        {
            RemoveInput();
            // The element is put back under its original parent before the inserted parent,
            // together with Pointer3 and Pointer4, is destroyed.
            transform.SetParent(newElementParent.transform.parent);
            Destroy(newElementParent);
            Destroy(this);
        }
        public void ShowScrollBar(bool isShow)
        {
            ShowScrollBarCallBack?.Invoke(isShow);
        }
        /// <summary>
        /// -1 tells the owner to keep its current value and only refresh the views.
        /// </summary>
        public void OnRotateEnd()
        {
            callBack.Invoke(-1, false);
        }

        public void OnRotating(float progress)
        { 
            callBack.Invoke(progress, true);
        }

        /// <summary>
        /// Re-centres the ring on its display object and freezes the element's physics body for the
        /// drag. It then tells the owner to refresh without showing the ring.
        /// </summary>
        public void BeginRotate()
        {
            _circle.RotationCavas.transform.localPosition = Vector3.zero;
            SetElementRigidbodyKinematic(true);
            callBack.Invoke(-1, false);
        }
        public bool IsRotating()
        {
            return isRotating;
        }
    }
}

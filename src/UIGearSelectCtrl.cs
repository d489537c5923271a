/*
 * Ties a rotatable gear object to a pop-up list of named gear positions and a label naming the
 * current gear. Off PSVR, InitPath builds the two UI prefabs, a PlayerScrollerController over the
 * gear dictionary and the label, then on every platform attaches SR rotate behaviour to the
 * object. Rotating shows the label and names any gear within 5 degrees. Clicking the object opens
 * the list and scrolls to the choice, and picking an entry snaps the object to its Euler angles,
 * calls the registered callback and hides the list. Dictionary values must be boxed Vector3.
 */
using SRInputInteractiveLib;
using SRInputPerformanceLib;

using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
namespace VLabGeneralAbility
{
    /// <summary>
    /// 挂接到实验模块上
    /// 使用说明：
    /// LinqGear CsharpScript:
    /// 1.初始化_linqGear.InitLinqGear(Path:变化跟随挡位一起变的",	传入一个字典数据实时显示,	交互物体路径,	0,		40,	160)
    /// 2.设置回调函数，主脚本中传入此UI控制中新建变量,例如transform的position，设置此变量的位置使其松手后弹到相应的位置5为偏移量
    ///  _linqGear.SetUIGearSelectCallback((Vector3 con) => { _catUItrans.position = new Vector3(_catUItrans.position.x,con.z + 5, _catUItrans.position.z); });
        
    ///挂接方法 
    /// 1.创建UI界面：复制Prefabs/ScrollerUI/GearSelectShow预设体
    ///             复制Prefabs/ScrollerUI/GearSelectItem预设体
    /// 
    ///2.挂到挡位上：挂接BottomMesh上
    ///
    ///3.创建交互脚本:挂接到指针的Mesh上
    ///
    /// </summary>
    public class UIGearSelectCtrl : MonoBehaviour
    {
        private Transform _UIText;         //显示文本的UI对象
        private Transform _SelectItem;     //选择的UIItem的对象
        private Transform _InteractObj;    //交互物体挂接点

        private Text _text;
        private Transform _scrollView;
        private PlayerScrollerController _psc;
        /// <summary>
        /// Its int value picks the Euler component read during rotation: 2 is x, 1 is y, 0 is z.
        /// Other values match no case.
        /// </summary>
        private SRInputInteractiveLib.RotateType rotatetype;

        /// <summary>
        /// 变动UI回调信息
        /// </summary>
        private Action<Vector3> UIselectCallback;
        /// <summary>
        /// Keys are the names shown in the list and label; values are cast straight to Vector3 and
        /// used as local Euler angles.
        /// </summary>
        Dictionary<string, object> _GearMap = new Dictionary<string, object>();
        /// <summary>
        /// Set through SetEntireRotateCallback and given the fields of every BeginRotate, Rotate
        /// and EndRotate event.
        /// </summary>
        ActionSix<string, string, Vector3, Vector3, float, bool> OnEntireRotate;
        /// <summary>
        /// 传入的参数
        /// </summary>
        /// <param name="_UIPath"></param>
        /// <param name="rotateType"></param>
        /// <param name="minAngle"></param>
        /// <param name="maxAngle"></param>
        /// <param name="_map"></param>
        public void InitPath(string _UIPath, string _ScrollerPath,string _RotatePath ,int rotateType, float minAngle, float maxAngle, Dictionary<string, object> _map)
        {
            // Each failed check logs and returns before anything is created, so the component
            // stays uninitialised.
            if (string.IsNullOrEmpty(_UIPath))
            {
                Debug.LogError(string.Format("InitPath ERROR :无法找到目标路径对象,path = {0}", _UIPath));
                return;
            }
            if (string.IsNullOrEmpty(_ScrollerPath))
            {
                Debug.LogError(string.Format("InitPath ERROR :无法找到目标路径对象,path = {0}", _ScrollerPath));
                return;
            }
            if (string.IsNullOrEmpty(_RotatePath))
            {
                Debug.LogError(string.Format("InitPath ERROR :无法找到目标路径对象,path = {0}", _RotatePath));
                return;
            }
            if (rotateType != 0 &&
                rotateType != 1 &&
                rotateType != 2 &&
                rotateType != 3)
            {
                Debug.LogError(string.Format("InitPath ERROR : rotateType 参数输入错误，正确参数为0:Z轴旋转 1:Y轴旋转 2:X轴旋转 3:不旋转 "));
                return;
            }
            // Equal minimum and maximum pass this check.
            if (minAngle > maxAngle)
            {
                Debug.LogError(string.Format("InitPath ERROR : 最小移动坐标{0}大于最大移动坐标{1} ", minAngle, maxAngle));
                return;
            }
            // On PSVR no list or label is built and _GearMap stays empty; only the rotate
            // behaviour is attached.
            if (!PlatformUtl.IsPSVR())
            {
                // Order matters: the clones must exist before the "(Clone)" path lookups, and
                // InitScrollerCtrl must set _psc before InitTextCtrl reads its cell width.
                LoadPrefab(_UIPath, _ScrollerPath);
                _GearMap = _map;
                InitScrollerCtrl(_ScrollerPath, _map);
                InitTextCtrl(_UIPath);
            }
            SetInteractiveComponent(_RotatePath, rotateType, minAngle, maxAngle);
        }

        /// <summary>
        /// 生成ScrollerItem和ScrollerView
        /// </summary>
        /// <param name="_UIPath"></param>
        /// <param name="_ScrollerPath"></param>
        void LoadPrefab(string _UIPath, string _ScrollerPath)
        {
            // Returning here also skips the list prefab, so both later lookups fail and _psc and
            // _UIText stay null.
            Transform _trans = transform.Find(_UIPath);
            if (!_trans)
            {
                Debug.LogError(string.Format("InitPath ERROR : 无法找到设定路径{0}的对象 ", _UIPath));
                return;
            }
            GameObject UITextObj = Instantiate(ResourceHelper.Load<GameObject>("Prefabs/ScrollerUI/GearSelectShow"));
            UITextObj.transform.SetParent(_trans);
            // The instance is placed at the world origin after it is parented.
            UITextObj.transform.position = Vector3.zero;

            Transform _ScrollerItemObj = transform.Find(_ScrollerPath);
            if (!_ScrollerItemObj)
            {
                // On a first InitPath call _SelectItem is still null, so only a list from an
                // earlier call gets hidden.
                if (_SelectItem)
                {
                    _SelectItem.gameObject.SetActive(false);
                }
                Debug.LogError(string.Format("InitPath ERROR : 无法找到设定路径{0}的对象 ", _ScrollerPath));
                return;
            }
            GameObject SelectItemObj = Instantiate(ResourceHelper.Load<GameObject>("Prefabs/ScrollerUI/GearSelectItem"));
            SelectItemObj.transform.SetParent(_ScrollerItemObj);
            SelectItemObj.transform.position = Vector3.zero;
        }

        /// <summary>
        /// 初始化Text
        /// </summary>
        /// <param name="_UIPath"></param>
        void InitTextCtrl(string _UIPath)
        {
            // Relies on Unity appending "(Clone)" to the name of an instantiated object.
            _UIText = transform.Find(_UIPath + "/GearSelectShow(Clone)/");
            if (_UIText)
            {
                Transform textObj = _UIText.transform.Find("GearSelectCanvas/GearSelectIconBg/GearSelectText");
                if (textObj)
                {
                    _text = textObj.GetComponent<Text>();
                }
                RectTransform iconRect = _UIText.transform.Find("GearSelectCanvas/GearSelectIconBg").GetComponent<RectTransform>();
                // Without a scroller controller the label is hidden and never sized.
                if (_psc == null)
                {
                    _UIText.gameObject.SetActive(false);
                    return;
                }
                // Label width follows the cell width; height is fixed at 80.
                iconRect.sizeDelta = new Vector2(_psc._cellWidth, 80);
            }
            else
            {
                Debug.LogError(string.Format("无法找到目标路径对象,path = {0}", _UIPath));
                return;
            }
            // The label stays hidden until a BeginRotate event shows it.
            _UIText.gameObject.SetActive(false);
        }

        /// <summary>
        /// 初始化Scroller的控制器
        /// </summary>
        /// <param name="path"></param>
        /// <param name="_map"></param>
        void InitScrollerCtrl(string path, Dictionary<string, object> _map)
        {
            _scrollView = transform.Find(path + "/GearSelectItem(Clone)/Canvas/ScrollView");
            if (!_scrollView)
            {
                return;
            }
            // The scroller is added at runtime, so its direction and InitAwake are set here,
            // before StartInit reloads it.
            var enhanceSCR = _scrollView.gameObject.AddComponent<EnhancedUI.EnhancedScroller.EnhancedScroller>();
            enhanceSCR.scrollDirection = EnhancedUI.EnhancedScroller.EnhancedScroller.ScrollDirectionEnum.Horizontal;
            enhanceSCR.InitAwake();

            _SelectItem = transform.Find(path + "/GearSelectItem(Clone)");
            if (!_SelectItem)
            {
                Debug.LogError("_SelectItem no exist");
                return;
            }
            _psc = _SelectItem.gameObject.AddComponent<PlayerScrollerController>();
            _psc.scroller = enhanceSCR;
            

            // This one instance becomes the template for every cell in the list and is parented
            // under the list object.
            GameObject cell1 = Instantiate(ResourceHelper.Load<GameObject>("ElementResource/GearSelect/CellView"));
            cell1.transform.SetParent(_SelectItem);
            PlayerCellView cellView1 = cell1.AddComponent<PlayerCellView>();
            cellView1.cellIdentifier = "Miku";       //添加列表项的标记

            // The sprites are assigned after AddComponent, but GearSelectListItem only reads them
            // in its event handlers.
            GearSelectListItem gearSelectListItem = cell1.AddComponent<GearSelectListItem>();                  //添加组件选中的图片
            gearSelectListItem.normalBg = ResourceHelper.Load<Sprite>("ElementResource/GearSelect/operation_label_normal");
            gearSelectListItem.hoverBg = ResourceHelper.Load<Sprite>("ElementResource/GearSelect/operation_label_hover");
            gearSelectListItem.pressBg = ResourceHelper.Load<Sprite>("ElementResource/GearSelect/operation_label_selected");

            cellView1.nameText = cell1.transform.Find("ElementIcon/Text").GetComponent<Text>();
            if (!cellView1)
            {
                Debug.LogError("PlayerCellView no exist");
            }
            _psc.cellViewPrefab = cellView1;
            // Needs scroller and cellViewPrefab set first, because StartInit reloads the scroller.
            _psc.StartInit(_map);

            RectTransform rectTrans = (_scrollView as RectTransform);
            // Example: 3 gears at width 120 gives 3*120+10 = 370; 10 gears gives 1210, capped to
            // 500.
            rectTrans.sizeDelta = new Vector2(CaculateCanvasWidth(_map.Keys.Count ,_psc._cellWidth), 80);
            // The list stays hidden until the gear object is clicked.
            _SelectItem.gameObject.SetActive(false);
            // From now on every list choice goes to SetObjStatus.
            _psc.OnSelect.AddListener(SetObjStatus);
        }

        float CaculateCanvasWidth(int length, float cellWidth)
        {
            float value = length * cellWidth + 10;
            if (value > 500)
            {
                value = 500;
            }
            return value;
        }

        /// <summary>
        /// 回调的控制台
        /// </summary>
        /// <param name="key"></param>
        void SetObjStatus(string key)
        {
            // The key is the clicked cell's text, which matches a dictionary key when the list was
            // built from this same map.
            if(_GearMap.ContainsKey(key))
            {
                object value;
                _GearMap.TryGetValue(key, out value);
                // Throws InvalidCastException if the stored value is not a Vector3. The whole
                // local rotation is replaced, not only the chosen axis.
                Vector3 tf = (Vector3)value;
                _InteractObj.localEulerAngles = tf;
                UIselectCallback?.Invoke(tf);           //注册回调信息 

                // The list closes after each choice.
                SetScrollStatus(false);
            }
        }

        /// <summary>
        /// 设置文本显示
        /// </summary>
        /// <param name="value"></param>
        public void SetTextContent(string value)
        {
            if (_text)
            {
                // Only names found in the dictionary reach the label.
                if (_GearMap.ContainsKey(value))
                {
                    _text.text = value;
                }
            }
        }

        /// <summary>
        /// 设置中的item显示状态
        /// </summary>
        /// <param name="value"></param>
        public void SetScrollStatus(bool value)
        {
            if (_SelectItem == null)
            {
                return;
            }
            _SelectItem.gameObject.SetActive(value);
        }

        /// <summary>
        /// 整体的ui显示
        /// </summary>
        /// <param name="flag"></param>
        public void SetUIActive(bool flag)
        {
            if(_UIText)
            {
                _UIText.gameObject.SetActive(flag);
            }            
        }

        /// <summary>
        /// 注册回调接口
        /// </summary>
        /// <param name="_path"></param>
        /// <param name="type"></param>
        /// <param name="minAngle"></param>
        /// <param name="maxAngle"></param>
        void SetInteractiveComponent(string _path, int type, float minAngle, float maxAngle)
        {
            // Captured by the rotate callback below, so it keeps its value between events.
            float _RoValue = 0f;             //计算差值用
            _InteractObj = transform.Find(_path);
            if (null == _InteractObj)
            {
                Debug.LogError(string.Format("InitPath ERROR :无法找到目标路径{0}对象", _path));
                return;
            }
            // The loop picks the RotateType member whose int value equals type; if none matches,
            // rotatetype keeps its previous value.
            type = Mathf.Clamp(type, 0, 3);
            foreach (RotateType i in Enum.GetValues(typeof(RotateType)))
            {
                if ((int)i == type)
                    rotatetype = i;
            }

            int _InteractformIndex = 0;

            // The returned index is used to fetch the same behaviour again and set its axis and
            // angle range.
            ISRRotateComponent table2Interactform = SRPerformanceFacade.CreatePerformance<ISRRotateComponent>(_InteractObj.gameObject, "", out _InteractformIndex);
            SRPerformanceFacade.GetPerformance<ISRRotateComponent>(_InteractformIndex).SetRotateAxies(rotatetype);
            SRPerformanceFacade.GetPerformance<ISRRotateComponent>(_InteractformIndex).SetAngleRange(rotatetype, minAngle, maxAngle);
            // Dispatches on the event type string. BeginRotate shows the label, EndRotate hides
            // it, Rotate updates it, and each of the three is forwarded to OnEntireRotate. Other
            // event types are ignored.
            table2Interactform.SetCallBack("mastercontrol0", (SRInteractiveData actionInfo) =>
            {
                if (actionInfo.m_strType == "BeginRotate")
                {
                    if (!PlatformUtl.IsPSVR())
                    {
                        SetUIActive(true);
                    }
                    OnEntireRotate?.Invoke(actionInfo.m_strPath, actionInfo.m_strType, actionInfo.m_v3EulerAngles, actionInfo.m_v3Offset, actionInfo.m_fProcess, actionInfo.m_bFocus);
                }
                if (actionInfo.m_strType == "EndRotate")
                {
                    if (!PlatformUtl.IsPSVR())
                    {
                        SetUIActive(false);
                    }
                    OnEntireRotate?.Invoke(actionInfo.m_strPath, actionInfo.m_strType, actionInfo.m_v3EulerAngles, actionInfo.m_v3Offset, actionInfo.m_fProcess, actionInfo.m_bFocus);
                }
                if (actionInfo.m_strType == "Rotate")
                {
                    if (!PlatformUtl.IsPSVR())
                    {
                        // With rotate type 3 no case matches and _RoValue keeps the previous
                        // value.
                        switch ((int)rotatetype)
                        {
                            case 2:
                                _RoValue = _InteractObj.localEulerAngles.x;   //此处传入旋转参数
                                break;
                            case 1:
                                _RoValue = _InteractObj.localEulerAngles.y;
                                break;
                            case 0:
                                _RoValue = _InteractObj.localEulerAngles.z;
                                break;
                        }

                        GetCurrentValue(_RoValue);
                    }
                    OnEntireRotate?.Invoke(actionInfo.m_strPath, actionInfo.m_strType, actionInfo.m_v3EulerAngles, actionInfo.m_v3Offset, actionInfo.m_fProcess, actionInfo.m_bFocus);
                }
            });
            if (!PlatformUtl.IsPSVR())
            {
                // Reuses a click behaviour already on the object and only creates one when none
                // exists.
                ISRClickComponent ellanoGenearSwitch = SRPerformanceFacade.GetPerformance<ISRClickComponent>(_InteractObj.gameObject);

                if (ellanoGenearSwitch == null)
                {
                    int _genearIndex = 0;
                    ellanoGenearSwitch = SRPerformanceFacade.CreatePerformance<ISRClickComponent>(_InteractObj.gameObject, "", out _genearIndex);
                }

                if (ellanoGenearSwitch != null)
                {
                    ellanoGenearSwitch.SetCallBack("mastercontrol0", (SRInteractiveData actionInfo) =>
                    {
                        // Compared by name, so any interactive object with the same name also
                        // opens the list.
                        if (actionInfo.m_goInteractiveObj.name.Equals(_InteractObj.name))
                        {
                            SetScrollStatus(true);
                            if (_psc)
                            {
                                _psc.SetSelectCellView();
                            }
                        }
                    });
                }
            }
            else
            {
                // On PSVR the rotation is set to Limit mode and no click handler is attached.
                SRPerformanceFacade.GetPerformance<ISRRotateComponent>(_InteractformIndex).SetRotateMode(SRInputInteractiveLib.RotateMode.Limit);
            }
        }

        void GetCurrentValue(float value)
        {
            // Maps a negative angle into 0..360, e.g. -30 becomes 330.
            if (value < 0)
            {
                value = value + 360;
            }
            foreach (string i in _GearMap.Keys)
            {
                Vector3 vValue = (Vector3)_GearMap[i];
                float _tempValue = 0;
                switch ((int)rotatetype)
                {
                    case 2:
                        _tempValue = vValue.x;
                        break;
                    case 1:
                        _tempValue = vValue.y;
                        break;
                    case 0:
                        _tempValue = vValue.z;
                        break;
                }
                // Example: a gear with z = 90 matches 93 because the difference of 3 is under 5.
                // Angles do not wrap, so a gear at 0 does not match 358. If several gears match,
                // the last one in enumeration order sets the label.
                if (Mathf.Abs(_tempValue - value) < 5f)
                {
                    SetTextContent(i);
                }
            }
        }

        /// <summary>
        /// 自动隐藏
        /// </summary>
        private void Update()
        {
            // Any press of the left, right or middle mouse button counts.
            if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || Input.GetMouseButtonDown(2))
            {
                // Clicks are ignored while the list is not active.
                if (!GetActive())
                {
                    return;
                }
                Vector3 pointPosition = Input.mousePosition;
                if (_scrollView == null)
                    return;

                // A press outside the list rectangle hides the list and cancels any pending
                // scroll.
                if (!IsPointerOnUI(pointPosition, (_scrollView as Transform) as RectTransform))
                {
                    SetScrollStatus(false);
                    _psc.StopSelectCellView();
                }
            }
        }

        /// <summary>
        /// 检测按下位置是否在scrollerview的区域
        /// </summary>
        /// <param name="pointPosition"></param>
        /// <param name="rectTransform"></param>
        /// <param name="camera"></param>
        /// <returns></returns>
        public static bool IsPointerOnUI(Vector2 pointPosition, RectTransform rectTransform, Camera camera = null)
        {
            //计算选择屏幕点 对应 的局部屏幕坐标
            Vector2 selfPosition;
            // Converts the screen point to the rectangle's local space with no camera, as for a
            // Screen Space Overlay canvas, then tests it against the rectangle.
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, pointPosition, null, out selfPosition))
            {
                //判断局部坐标是否在RectTransform矩形区域内
                if (rectTransform.rect.Contains(selfPosition))
                {
                    return true;
                }
            }
            return false;

        }


        /// <summary>
        /// 获取Scroller对象
        /// </summary>
        /// <returns></returns>
        public bool GetActive()
        {
            if (_scrollView)
            {
                // activeSelf reads only this object's own flag, not whether its parents are
                // active.
                bool isActive = _scrollView.gameObject.activeSelf;
                return isActive;
            }
            return false;
        }

        /// <summary>
        /// //注册ui状态发生变化时的委托
        /// </summary>
        /// <param name="act"></param>
        public void SetUIGearSelectCallback(Action<Vector3> act)
        {
            // Replaces any earlier callback; only one is kept.
            UIselectCallback = act;
        }

        //web替代功能的开放
        public void SetEntireRotateCallback(ActionSix<string, string, Vector3, Vector3, float, bool> act)
        {
            // Replaces any earlier handler; only one is kept.
            OnEntireRotate = act;
        }
    }
}

/*
 * Controls a gear selector: a part that slides along one local axis, a floating label naming the
 * gear whose stored position matches the part, and a horizontal scroll list of gear names.
 * InitPath validates its arguments, then loads both prefabs and builds the scroll list before the
 * label, because the label's width comes from the list's cell width. It then attaches slider and
 * click components to the part. Dragging shows the label and updates it by position, and clicking
 * the part opens the list. Choosing a name in the list snaps the part to that gear's position and
 * closes the list. On PSVR only the slider component is created, and the process callback still
 * fires.
 */
using System;
using System.Collections.Generic;
using HighlightingSystem;
using SRInputInteractiveLib;
using SRInputPerformanceLib;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;
using VLabFramework;
using VLabFramework.ElementsLib;

namespace VLabGeneralAbility
{
    ///<summary>
    ///滚轮控制器UI脚本
    ///</summary>
    public class UIGearSliderCtrl : MonoBehaviour
    {
        /// <summary>
        /// Maps each gear's display name to its target local position; values are cast to Vector3,
        /// so any other boxed type throws when used.
        /// </summary>
        private Dictionary<string, object> _GearMap = new Dictionary<string, object>();
        private Transform _UIText;
        private Transform _SelectItem;
        private Transform _InteractObj;
        private Text _text;
        private Transform _scrollView;
        /// <summary>
        /// Scroll list controller; it stays null on PSVR or when the list could not be built, and
        /// then the label keeps its default width.
        /// </summary>
        private PlayerScrollerController _psc;

        private SliderType slidertype;

        /// <summary>
        /// Receives the target position after a gear is picked from the list.
        /// </summary>
        private Action<Vector3> UIsliderCallback;
        /// <summary>
        /// Receives the slider component's process value on SliderBegin and SliderUpdate only, not
        /// on SliderEnd.
        /// </summary>
        private Action<float> SliderProcessCallback;
        public void InitPath(string _UIPath, string _ScrollerPath,string _RotatePath,int sliderType ,float minpos,float maxpos, Dictionary<string, object> _map)//滑块向目标坐标滑动定位文字显示初始化
        {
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

            // Axis codes map to SliderType values in SetInteractiveComponent; anything outside 0–2
            // aborts the whole setup.
            if (sliderType != 0 && sliderType!=1 && sliderType != 2)
            {
                Debug.LogError(string.Format("InitPath ERROR : sliderType 参数输入错误，正确参数为0:x轴 1:Y轴 2:Z轴 "));
                return;
            }

            // Equal bounds pass this check and yield a zero-length range.
            if (minpos > maxpos)
            {
                Debug.LogError(string.Format("InitPath ERROR : 最小移动坐标{0}大于最大移动坐标{1} ", minpos,maxpos));
                return;
            }

            if(!PlatformUtl.IsPSVR())
            {
                LoadPrefab(_UIPath, _ScrollerPath);
                // The map is stored only on this branch, so on PSVR _GearMap stays empty and no
                // label or selection lookups occur.
                _GearMap = _map;
                // Must run before InitTextCtrl, which reads _psc to size the label.
                InitScrollerCtrl(_ScrollerPath, _map);

                InitTextCtrl(_UIPath);
            }

            SetInteractiveComponent(_RotatePath,sliderType,minpos,maxpos);
        }


         /// <summary>
        ///在指定路径位置下加载文字显示与滚动条控制器预制,path为Tag下层路径 Element(clone) / Lift_Element_blue（单元部件）/ ParticlePart
        /// </summary>
        private void LoadPrefab(string _UIPath, string _ScrollerPath)
        {
            // Paths are relative to this object; if the scroller path is missing, the label prefab
            // has already been created but the list prefab is not.
            Transform UIRootTrs = transform.Find(_UIPath);
            if (!UIRootTrs)
            {
                Debug.LogError(string.Format("InitPath ERROR : 无法找到设定路径{0}的对象 ", _UIPath));
                return;
            }

            GameObject tipTextPrefab = GameObject.Instantiate(ResourceHelper.Load<GameObject>("Prefabs/ScrollerUI/GearSelectShow"));
            tipTextPrefab.transform.SetParent(UIRootTrs);
            // Sets the world position, so the clone is placed at the world origin, not at its
            // parent's origin.
            tipTextPrefab.transform.position = Vector3.zero;

            Transform ScrollerRootTrs = transform.Find(_ScrollerPath);
            if(!ScrollerRootTrs)
            {
                Debug.LogError(string.Format("InitPath ERROR : 无法找到设定路径{0}的对象 ", _ScrollerPath));
                return;    
            }

            GameObject SelectPrefab = GameObject.Instantiate(ResourceHelper.Load<GameObject>("Prefabs/ScrollerUI/GearSelectItem"));
            SelectPrefab.transform.SetParent(ScrollerRootTrs);
            SelectPrefab.transform.position = Vector3.zero;
        }

        /// <summary>
        /// 文字显示控制器初始化
        /// </summary>
        /// <param name="_UIPath"></param>
        private void InitTextCtrl(string _UIPath)
        {
            _UIText = transform.Find(_UIPath + "/GearSelectShow(Clone)/");
            if (!_UIText)
            {
                Debug.LogError(string.Format("无法找到目标路径对象,path = {0}", _UIPath));
                return;
            }

            Transform textTrs = _UIText.transform.Find("GearSelectCanvas/GearSelectIconBg/GearSelectText");
            if (textTrs)
            {
                _text = textTrs.GetComponent<Text>();
            }

            RectTransform iconBg = _UIText.transform.Find("GearSelectCanvas/GearSelectIconBg").GetComponent<RectTransform>();
            // Without a scroll controller the label is left hidden at its prefab size.
            if (_psc == null)
            {
                _UIText.gameObject.SetActive(false);
                return;
            }
            //文字显示背景大小与单个选项宽度一致
            iconBg.sizeDelta = new Vector2(_psc._cellWidth, 80);

            // The label starts hidden; the SliderBegin handler shows it.
            _UIText.gameObject.SetActive(false);
        }

        /// <summary>
        /// 滑动窗口控制器初始化
        /// </summary>
        /// <param name="path"></param>
        /// <param name="_map"></param>
        private void InitScrollerCtrl(string path, Dictionary<string, object> _map)
        {

            _scrollView = transform.Find(path + "/GearSelectItem(Clone)/Canvas/ScrollView");
            if (!_scrollView)
            {
                return;
            }

            //添加滚动条组件EnhancedScroller 并设置横向滚动
            EnhancedScroller scroller = _scrollView.gameObject.AddComponent<EnhancedScroller>();
            scroller.scrollDirection = EnhancedScroller.ScrollDirectionEnum.Horizontal;
            scroller.InitAwake();

            _SelectItem = transform.Find(path + "/GearSelectItem(Clone)");
            if (!_SelectItem)
            {
                Debug.LogError("_SelectItem no exist");
                return;
            }

            // The controller lives on the list root, which SetScrollStatus toggles to open and
            // close the list.
            _psc = _SelectItem.gameObject.AddComponent<PlayerScrollerController>();
            _psc.scroller = scroller;

            GameObject viewPrefab = GameObject.Instantiate(ResourceHelper.Load<GameObject>("ElementResource/GearSelect/CellView"));
            viewPrefab.transform.SetParent(_SelectItem);

            PlayerCellView cellView = viewPrefab.AddComponent<PlayerCellView>();
            // Identifier the controller uses for this cell view type.
            cellView.cellIdentifier = "Miku";

            GearSelectListItem GearItem = viewPrefab.AddComponent<GearSelectListItem>();
            GearItem.normalBg = ResourceHelper.Load<Sprite>("ElementResource/GearSelect/operation_label_normal");
            GearItem.hoverBg = ResourceHelper.Load<Sprite>("ElementResource/GearSelect/operation_label_hover");
            GearItem.pressBg = ResourceHelper.Load<Sprite>("ElementResource/GearSelect/operation_label_selected");

            cellView.nameText = viewPrefab.transform.Find("ElementIcon/Text").GetComponent<Text>();

            if (!cellView)
            {
                Debug.LogError("PlayerCellView no exist");
            }

            _psc.cellViewPrefab = cellView;

            // Must run before the width calculation below, which reads _psc._cellWidth.
            _psc.StartInit(_map);
            RectTransform rt = _scrollView as RectTransform;
            //滚动条可见区域大小
            rt.sizeDelta = new Vector2(CaculateCanvasWidth(_map.Keys.Count, _psc._cellWidth), 80);

            // The list stays hidden until the part is clicked.
            _SelectItem.gameObject.SetActive(false);

            _psc.OnSelect.AddListener(SetObjStatus);
        }

        /// <summary>
        /// Width is cell count times cell width plus 10, never more than 500; an empty map gives
        /// 10.
        /// </summary>
        float CaculateCanvasWidth(int length,float cellWidth)
        {
            float width = length * cellWidth + 10;
            if(width > 500)
            {
                width = 500;
            }
            return width;
        }

        /// <summary>
        /// 滑动窗口选择触发回调
        /// </summary>
        /// <param name="key">文字显示按键名</param>
        void SetObjStatus(string key)
        {
            // Unknown keys are ignored, so the part stays where it is.
            if (_GearMap.ContainsKey(key))
            {
                //根据按键获得到目标坐标
                _GearMap.TryGetValue(key, out object value);
                // Moves the part directly, not through the slider component, and then notifies the
                // owner of the new local position.
                Vector3 targetposition = (Vector3)value;

                //获得选择目标按键调用坐标移动方法
                _InteractObj.localPosition = targetposition;

                //坐标改变后调用坐标移动回调方法
                UIsliderCallback?.Invoke(targetposition);
                // Closing the list after a selection mirrors the close-on-outside-click behaviour
                // in Update.
                SetScrollStatus(false);
            }
            return;
        }

        /// <summary>
        /// 设置文字显示
        /// </summary>
        /// <param name="value"></param>
        public void SetTextContent(string value)
        {
            if(_text)
            {
                // Names missing from the map are ignored, so the label keeps its previous text.
                if(_GearMap.ContainsKey(value))
                {
                    _text.text = value;
                }
            }
        }

        /// <summary>
        /// 设置滑动窗口打开或关闭状态
        /// </summary>
        /// <param name="value"></param>
        public void SetScrollStatus(bool value)
        {
            if(_SelectItem==null)
            {
                return;
            }
            _SelectItem.gameObject.SetActive(value);
        }

        /// <summary>
        /// 设置UIText打开或关闭状态
        /// <param name="flag"></param>
        /// </summary>
        public void SetUIActive(bool flag)
        {
            // Safe to call before InitTextCtrl or on PSVR, where _UIText is null.
            if (_UIText)
            {
                _UIText.gameObject.SetActive(flag);
            }
        }

          /// <summary>
        /// 初始化操作脚本并添加到实验器件上
        /// </summary>
          private void SetInteractiveComponent(string _path, int type,float minpos,float maxpos)
           {
                //记录初始位置
                float _posValue = 0;
                _InteractObj = transform.Find(_path);
                if (null == _InteractObj)
                {
                    Debug.LogError(string.Format("InitPath ERROR :无法找到目标路径{0}对象",_path));
                    return;
                }
                // InitPath has already rejected codes outside 0–2; the loop keeps the enum member
                // whose integer value equals the code.
                type = Mathf.Clamp(type, 0, 2);
                foreach (object _item in Enum.GetValues(typeof(SliderType)))
                {
                    if ((int)_item == type)
                        slidertype = (SliderType)_item;
                }

                int _index = 0;
                ISRPartSliderComponent _motor = null;
                if (_motor == null)
                {
                    _motor = SRPerformanceFacade.CreatePerformance<ISRPartSliderComponent>(_InteractObj.gameObject, "", out _index);
                    SRPerformanceFacade.GetPerformance<ISRPartSliderComponent>(_index).SetPartSliderRange(slidertype, minpos, maxpos);
                }

                // Listens on the "mastercontrol0" input key; the handlers below react to the three
                // slider phases by type name.
                _motor.SetCallBack("mastercontrol" + 0,actionInfo =>
                {
                    if (actionInfo.m_strType == "SliderBegin")
                    {
                        if(!PlatformUtl.IsPSVR())
                        {   
                            SetUIActive(true);
                        }

                        SliderProcessCallback?.Invoke(actionInfo.m_fProcess);
                    }
                    if (actionInfo.m_strType == "SliderEnd")
                    {
                        if (!PlatformUtl.IsPSVR())
                        {
                            SetUIActive(false);
                        }
                    }

                    if (actionInfo.m_strType == "SliderUpdate")
                    {
                        if (!PlatformUtl.IsPSVR())
                        {
                            switch (slidertype)
                            {
                                case SliderType.x:
                                    // Only the coordinate on the slide axis is compared with the
                                    // gear positions.
                                    _posValue = _InteractObj.localPosition.x;
                                    break;
                                case SliderType.y:
                                    _posValue = _InteractObj.localPosition.y;
                                    break;
                                case SliderType.z:
                                    _posValue = _InteractObj.localPosition.z;
                                    break;
                            }
                            // Matching uses the part's actual local position after the move, not
                            // the process fraction.
                            GetCurrentValue(_posValue);
                        }
                        SliderProcessCallback?.Invoke(actionInfo.m_fProcess);
                    }
                });

                if (!PlatformUtl.IsPSVR())
                {
                    // Reuses a click component already on the part and creates one only when none
                    // exists.
                    var click = SRPerformanceFacade.GetPerformance<ISRClickComponent>(_InteractObj.gameObject);
                    if (click == null)
                    {
                        int _index_click;
                        click = SRPerformanceFacade.CreatePerformance<ISRClickComponent>(_InteractObj.gameObject, "", out _index_click);
                    }

                    if (click != null)
                    {
                        click.SetCallBack("mastercontrol" + 0, actionInfo =>
                        {
                            // Clicks are matched by object name, so another object with the same
                            // name would also open the list.
                            if (actionInfo.m_goInteractiveObj.name.Equals(_InteractObj.name))
                            {
                                SetScrollStatus(true);
                                if (_psc)
                                {
                                    // Lets the list show the current selection when it opens.
                                    _psc.SetSelectCellView();
                                }
                            }
                        });
                    }
                }
           }
        

        /// <summary>
        /// 根据当前传入的坐标、按键模型位置与传入坐标进行比较，进行按键文字赋值
        /// </summary>
        /// <param name="value"></param>
        private void GetCurrentValue(float value)
        {
            foreach(string _key in _GearMap.Keys)
            {
                Vector3 _targetposition = (Vector3)(_GearMap[_key]);
                float _flag = 0;
                switch (slidertype)
                {
                    case SliderType.x:
                        _flag = _targetposition.x;
                        break;
                    case SliderType.y:
                        _flag = _targetposition.y;
                        break;
                    case SliderType.z:
                        _flag = _targetposition.z;
                        break;
                }
                // Tolerance of 0.005 on one axis: a gear at x = 0.12 matches a part at 0.1235
                // (difference 0.0035) but not one at 0.126. Between gears the label keeps its last
                // text; if several gears fall within tolerance, the last one enumerated wins.
                if (Mathf.Abs(_flag - value)<0.005)
                {
                     SetTextContent(_key);
                }
            }
        }

        void Update()//用于检测UI范围外的鼠标点击关闭 滚动窗口
        {

            // Any mouse button press outside the scroll view's rectangle closes the list.
            if (Input.GetMouseButtonDown(0)||Input.GetMouseButtonDown(1)||Input.GetMouseButtonDown(2))
            {
                if(GetActive())
                {
                    Vector3 _pointPositon = Input.mousePosition;

                    if (_scrollView == null) return;
                    bool _enabled = IsPointerOnUI(_pointPositon, _scrollView.transform as RectTransform);
                    if (!_enabled)
                    {
                       SetScrollStatus(false);
                    }
                }
            }
        }


        /// <summary>
        /// 检测鼠标停留的UI面板（Panel）范围
        /// </summary>
        public static bool IsPointerOnUI(Vector2 pointPosition, RectTransform rectTransform, Camera camera = null)
        {
            Vector2 _localPosition;
            // A null camera is passed, so the conversion assumes a screen-space overlay canvas; a
            // point that cannot be converted counts as outside.
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, pointPosition, null, out _localPosition))
            {
                if (rectTransform.rect.Contains(_localPosition)) //这里应该是检测鼠标是否在RectTransform中绝对点 
                {
                    return true;
                }
            }
            return false;
        }

         /// <summary>
        ///获取滑动窗口是否激活
        /// </summary>
        public bool GetActive()
        {
            // Reports the scroll view's own activeSelf flag, and false before InitScrollerCtrl has
            // found the view.
            if(_scrollView)
            {
                bool _value = _scrollView.gameObject.activeSelf;
                return _value;
            }
            return false;
        }

        public void SetUIGearSliderCallback(Action<Vector3> act)
        {
            UIsliderCallback = act;
        }

        public void SetUIGearSliderProcessCallback(Action<float> act)
        {
            SliderProcessCallback = act;
        }
    }
}

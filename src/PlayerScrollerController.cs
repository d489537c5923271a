/*
 * Feeds a horizontal EnhancedScroller from the keys of a dictionary, gives every cell one width
 * estimated from the longest key, and tracks the chosen cell. StartInit must run first: it sets
 * the delegate, fills _data and computes _cellWidth before reloading the scroller. A click goes
 * from PlayerCellView to CellViewSelected, which resets the old cell's look, stores the new data
 * index and sets CurSelect, and that fires OnSelect with the key text. When views are recycled,
 * CellViewVisibilityChanged reapplies text and highlight from the stored index. SetSelectCellView
 * then moves the container so the chosen cell is in view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace VLabGeneralAbility
{
    public class PlayerScrollerController : MonoBehaviour, IEnhancedScrollerDelegate
    {
        /// <summary>
        /// One entry per dictionary key, in the dictionary's enumeration order, so data indices
        /// follow that order.
        /// </summary>
        SmallList<Data> _data;
        public EnhancedScroller scroller;
        public EnhancedScrollerCellView cellViewPrefab;
        /// <summary>
        /// Stays 0 unless StartInit finds the Container child. SelectCellView only moves the list
        /// when this exceeds CanvMax.
        /// </summary>
        private float containerX = 0.0f;           //容器
        /// <summary>
        /// Same 500 cap that UIGearSelectCtrl.CaculateCanvasWidth puts on the visible list width.
        /// </summary>
        private float CanvMax = 500.0f;            //最大长度
        /// <summary>
        /// Public so UIGearSelectCtrl can size its label to match the cells. StartInit overwrites
        /// it.
        /// </summary>
        public float _cellWidth =100; 

        //存储点击的Item的索引和对象
        public struct LastSelectData
        {
            public EnhancedScrollerCellView _LastSelectCell;
            /// <summary>
            /// Data index of the chosen entry, with -1 meaning nothing is chosen. It is compared
            /// against cell data indices, not view objects, because views are reused.
            /// </summary>
            public float _index;
        }
        LastSelectData _lastData;

        private RectTransform _Contrans;
        private string _curSelect;
        private Coroutine _selectCoroutine;


        public class SetUIEvent : UnityEvent<string> { }
        public SetUIEvent OnSelect = new SetUIEvent();
        public string CurSelect
        {
            get { return _curSelect; }
            // Every assignment fires OnSelect, even when the value is unchanged.
            set
            {
                _curSelect = value;
                OnSelect.Invoke(_curSelect);
            }
        }
        /// <summary>
        /// 传入的字典数据
        /// </summary>
        /// <param name="_map"></param>
        /// 
        public void StartInit(Dictionary<string, object> _map)
        {
            // Clears any earlier choice so no recycled cell is drawn as selected after a reload.
            _lastData._index = -1;
            _lastData._LastSelectCell = null;
            scroller.Delegate = this;
            scroller.cellViewVisibilityChanged = CellViewVisibilityChanged;
            _data = new SmallList<Data>();
            int length= 0;
            foreach (string i in _map.Keys)
            {
                if (i.Length > length)
                {
                    length = i.Length;
                }
                _data.Add(new Data { someText = i});
            }

            // Uses the length of the longest key, counting characters.
            _cellWidth = CaculateCellWidth(length);

            scroller.ReloadData();
            // If this child is missing, _Contrans stays null and containerX keeps its last value.
            Transform tf = transform.Find("Canvas/ScrollView/Container");
            if (tf)
            {
                _Contrans = tf.GetComponent<RectTransform>();
                containerX = _Contrans.sizeDelta.x;
            }
        }

        /// <summary>
        /// 通过字符串长度来估算宽度
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        float CaculateCellWidth(int value)
        {
            // Example: longest key of 10 characters gives 10*40 = 400; 25 characters clamps to 20
            // and gives 800; 1 character clamps to 3 and gives 120.
            value = Mathf.Clamp(value, 3, 20);
            float rValue = value * 40;
            if (rValue < 100)
            {
                rValue = 100;
            }
            return rValue;
        }

        /// <summary>
        /// 列表项数量
        /// </summary>
        /// <param name="scroller"></param>
        /// <returns></returns>
        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            return _data.Count;
        }

        /// <summary>
        /// 列表项宽度
        /// </summary>
        /// <param name="scroller"></param>
        /// <param name="dataIndex"></param>
        /// <returns></returns>
        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            // Every cell gets the same width whatever its dataIndex.
            return _cellWidth;
        }

        /// <summary>
        /// 创建列表项
        /// </summary>
        /// <param name="scroller"></param>
        /// <param name="dataIndex"></param>
        /// <param name="cellIndex"></param>
        /// <returns></returns>
        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            //利用列表项对象名称标记显示哪个cell
            PlayerCellView cellView = scroller.GetCellView(cellViewPrefab) as PlayerCellView;
            // Views are pooled and reused, so the name and the click delegate are set again each
            // time a view is handed out.
            cellView.name = "Cell " + dataIndex.ToString();
            cellView.selected = CellViewSelected;        //注册按键事件
            return cellView;
        }

        /// <summary>
        /// 设置UI显示
        /// </summary>
        /// <param name="cellView"></param>
        private void CellViewVisibilityChanged(EnhancedScrollerCellView cellView)
        {
            //设置列表项显示的数据
            PlayerCellView view = cellView as PlayerCellView;
            if(cellView.active)
            {
                // A reused view may have shown another entry, so text and look are set again.
                // Comparing with the stored data index keeps the highlight on the chosen entry,
                // not on whichever view object was clicked.
                view.SetData(_data[cellView.dataIndex]);
                GearSelectListItem image = cellView.gameObject.GetComponent<GearSelectListItem>();                
                if(cellView.dataIndex != _lastData._index)
                {
                    image.SetImageBG();
                }
                else
                {
                    image.SetImageSelectBG();
                }
            }
        }

        /// <summary>
        /// 选择_cell对象
        /// </summary>
        /// <param name="cellView"></param>
        private void CellViewSelected(EnhancedScrollerCellView cellView)
        {
            if (cellView != null)
            {
                // The Unity bool check is false for null or destroyed objects. The new cell's own
                // OnPointerClick applies its pressed look.
                if (_lastData._LastSelectCell)
                {
                    GearSelectListItem image = _lastData._LastSelectCell.gameObject.GetComponent<GearSelectListItem>();
                    image.SetImageBG();
                }
                // Fires OnSelect with the cell's text, which UIGearSelectCtrl uses as a key into
                // its gear dictionary.
                CurSelect = (cellView as PlayerCellView).nameText.text;
                _lastData._LastSelectCell = cellView;
                _lastData._index = cellView.dataIndex;
            }
        }

        //设置显示坐标
        public void SetSelectCellView()
        {
            // The handle is kept so StopSelectCellView can cancel the pending move.
            _selectCoroutine = StartCoroutine(SelectCellView());
        }
 
        IEnumerator SelectCellView()
        {
            // Waits 0.1 s; UIGearSelectCtrl calls this right after it activates the list.
            yield return new WaitForSeconds(0.1f);
            if (containerX > CanvMax)
            {
                // Number of whole cells that fit in the 500-wide view, e.g. 500/120 gives 4, so
                // fill/2 is 2.
                int fill = (int)(CanvMax / _cellWidth);
                if(_lastData._index != -1)
                {
                    // Centres the choice when there are more than fill/2 cells on each side.
                    // Example with 20 cells of width 120: index 10 gives x = -((10-2+1)*120) =
                    // -1080.
                    if ((_data.Count - 1 - _lastData._index) > (fill / 2) && (_lastData._index > fill / 2))
                    {
                        _Contrans.anchoredPosition3D = new Vector3(-((_lastData._index - (fill / 2) + 1) * _cellWidth), 0, 0);
                    }
                    else
                    {
                        // Near the start (e.g. index 1, since 2 < 4) the list snaps to 0. Near the
                        // end (e.g. index 18) it is set to CanvMax - containerX, so the last cell
                        // meets the right edge.
                        if (_lastData._index + 1 < fill)
                        {
                            _Contrans.anchoredPosition3D = new Vector3(0, 0, 0);
                        }
                        else
                        {
                            _Contrans.anchoredPosition3D = new Vector3(CanvMax - containerX, 0, 0);
                        }
                    }
                }
            }
        }

        public void StopSelectCellView()
        {
            // Does nothing when no move is pending.
            if (_selectCoroutine != null)
            {
                StopCoroutine(_selectCoroutine);
                _selectCoroutine = null;
            }
        }

        public string GetCurrentSelect()
        {
            return CurSelect;
        }
    }
}

/*
 * Shows one Data entry's someText in nameText and, on click, passes itself to the selected
 * delegate, which PlayerScrollerController assigns to its CellViewSelected.
 */
using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;
using UnityEngine.EventSystems;

namespace VLabGeneralAbility
{
    /// <summary>
    /// 自定义列表项
    /// </summary>
    public class PlayerCellView : EnhancedScrollerCellView, IPointerClickHandler
    {
        public Text nameText;
        public SelectedDelegate selected;

        /// <summary>
        /// 数据保存
        /// </summary>
        /// <param name="data"></param>
        public void SetData(Data data)
        {
            nameText.text = data.someText;
        }

        /// <summary>
        /// 单项点击事件
        /// </summary>
        /// <param name="eventData"></param>
        public void OnPointerClick(PointerEventData eventData)
        {
            // Clicks do nothing until GetCellView has assigned the delegate.
            if (selected != null) selected(this);
        }
    }
}

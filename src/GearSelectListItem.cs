/*
 * Swaps the background sprite of a list item's "ElementIcon" image between normal, hover and
 * pressed looks, and keeps a selected flag so the pressed look survives after the pointer leaves.
 * A click or SetImageSelectBG marks the item selected, and SetImageBG clears it. OnPointerExit
 * then chooses the pressed or normal sprite from that flag. Awake must run before any handler,
 * because every handler does nothing while imgBg is null.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace VLabGeneralAbility
{
    //鼠标点击变颜色,选择后必须保持点击后的效果，官方提供的按键显示都不能实现，所以进行自定义。
    public class GearSelectListItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        public Sprite normalBg;
        public Sprite hoverBg;    //鼠标经过item的背景图片
        public Sprite pressBg;    //鼠标按下item的背景图片
        private Image imgBg;
        private Text txtName;    //item的name
        /// <summary>
        /// Read by OnPointerExit. Only OnPointerClick and SetImageSelectBG set it true, and only
        /// SetImageBG sets it false.
        /// </summary>
        private bool _isSelect = false;
        /// <summary>
        /// 初始化引用
        /// </summary>
        public void Awake()
        {
            // Both lookups expect a child named "ElementIcon" with a "Text" child. If one is
            // missing, Find returns null and the GetComponent call on it throws.
            imgBg = transform.Find("ElementIcon").GetComponent<Image>();
            txtName = transform.Find("ElementIcon/Text").GetComponent<Text>();
        }
        /// <summary>
        /// 鼠标进入改变背景
        /// </summary>
        /// <param name="eventData"></param>
        public void OnPointerEnter(PointerEventData eventData)
        {
            // Hover replaces the sprite even on a selected item, and OnPointerExit later puts the
            // pressed sprite back.
            if (imgBg != null && hoverBg != null)
            {
                imgBg.sprite = hoverBg;
            }
        }

        /// <summary>
        /// 鼠标离开item，且是选中时，设置背景图为按下时背景
        /// 鼠标离开时，非选中时，设置背景图片为正常图片
        /// </summary>
        /// <param name="eventData"></param>
        public void OnPointerExit(PointerEventData eventData)
        {
            // If normalBg is unassigned, leaving keeps whatever sprite hover set, whether or not
            // the item is selected.
            if (imgBg != null && normalBg != null)
            {
                if (_isSelect)
                {
                    imgBg.sprite = pressBg;     //保持按键显示
                }
                else
                {
                    imgBg.sprite = normalBg;    //没有按下的时候显示正常图片
                }
            }
        }

        /// <summary>
        /// 鼠标按下事件，不改变显示
        /// </summary>
        /// <param name="eventData"></param>
        public void OnPointerDown(PointerEventData eventData)
        {
            if (imgBg != null && pressBg != null)
            {
            }
        }


        /// <summary>
        /// 鼠标松开事件，不改变显示
        /// </summary>
        /// <param name="eventData"></param>
        public void OnPointerUp(PointerEventData eventData)
        {
            if (imgBg != null && hoverBg != null)
            {
            }
        }


        /// <summary>
        /// 点击改变状态和图片
        /// </summary>
        /// <param name="eventData"></param>
        public void OnPointerClick(PointerEventData eventData)
        {
            // A second click does not deselect the item; only an outside call to SetImageBG does.
            if (imgBg != null && pressBg != null)
            {
                imgBg.sprite = pressBg;
                _isSelect = true;
                
            }
        }

        /// <summary>
        /// 设置ICON背景
        /// </summary>
        /// 
        public void SetImageBG()
        {
            // PlayerScrollerController calls this to drop the highlight on the previously chosen
            // cell and on recycled cells that show another entry.
            if (imgBg != null && normalBg != null)
            {
                imgBg.sprite = normalBg;
                _isSelect = false;
            }
        }

        /// <summary>
        /// 设置ICON点击背景
        /// </summary>
        public void SetImageSelectBG()
        {
            if (imgBg != null && pressBg != null)
            {
                imgBg.sprite = pressBg;
                _isSelect = true;
            }
        }
    }
}

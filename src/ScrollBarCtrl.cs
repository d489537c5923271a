/*
 * Builds a scrollbar UI from a prefab and keeps its handle value, fill image and a short-lived
 * value tip in step. Init loads and instantiates the prefab under this object, finds the child
 * nodes by fixed names, applies the given placement and leaves both the bar and the tip hidden.
 * From then on, each change of the scrollbar value is clamped, copied into the fill image and
 * shown in the tip for one second. Every other public method relies on fields that Init sets, so
 * Init must come first.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace VLabGeneralAbility
{
    public class ScrollBarCtrl : MonoBehaviour
    {
        public float currentAmout = 0;
        private GameObject scrollbarCanvas;
        private GameObject scrollbar;
        private Scrollbar progressScrollbar;
        private Image progressImage;
        private GameObject TextParentObj;
        private Text AngleValue;

        private float maxAngle = 0;
        private Coroutine HideTextTipCor = null;

        public void Init(string ResPath, Quaternion rotation, Vector3 position, Vector3 scale, float maxangle)
        {


            GameObject scollbar = ResourceHelper.Load<GameObject>(ResPath);
            scrollbarCanvas = Instantiate(scollbar);
            if (scrollbarCanvas == null)
            {
                throw new System.ArgumentNullException();
            }
            scrollbarCanvas.transform.SetParent(transform);
            //焦距最大角度
            maxAngle = maxangle;

            // These Find calls depend on the prefab's hierarchy; a missing child makes this line
            // throw NullReferenceException.
            scrollbar = scrollbarCanvas.transform.Find("ScrollbarBg").gameObject;
            scrollbar.AddComponent<ScrollBarDrag>();
            progressScrollbar = scrollbar.transform.Find("Scrollbar").GetComponent<Scrollbar>();
            progressImage = scrollbar.transform.Find("Scrollbar/progressImage").GetComponent<Image>();

            TextParentObj = scrollbar.transform.Find("Scrollbar/progressImage/Handle/angleBg").gameObject;
            AngleValue = TextParentObj.transform.Find("angle_value").GetComponent<Text>();

            // The placement goes to the ScrollbarBg child rather than the instantiated root:
            // rotation is set in world space, while position and scale are relative to its parent.
            InitScrollbarCanvas(scrollbar, rotation, position, scale);

            progressScrollbar.onValueChanged.AddListener((value) => HideTextTip(value));
        }

        private void InitScrollbarCanvas(GameObject go, Quaternion rotation, Vector3 position, Vector3 scale)
        {
            go.transform.rotation = rotation;
            go.transform.localPosition = position;
            go.transform.localScale = scale;

            SetScrollbarActive(false);
            ShowTextTip(false);
        }

        private void HideTextTip(float value)
        {
            SetValue(value);
            // Restarting the coroutine on every change means the tip hides one second after the
            // last change, not the first.
            if (HideTextTipCor != null)
            {
                StopCoroutine(HideTextTipCor);
            }
            HideTextTipCor = StartCoroutine(DelayHideTextTip());
        }

        private IEnumerator DelayHideTextTip()
        {
            ShowTextTip(true);
            yield return new WaitForSeconds(1f);
            ShowTextTip(false);
        }

        /// <summary>
        /// 设置滚动条是否可见
        /// </summary>
        /// <param name="isActive"></param>
        public void SetScrollbarActive(bool isActive)
        {
            scrollbar.gameObject.SetActive(isActive);
        }

        /// <summary>
        /// 设置提示框元素是否可见
        /// </summary>
        /// <param name="isActive"></param>
        public void ShowTextTip(bool isActive)
        {

            TextParentObj?.gameObject.SetActive(isActive);
        }


        /// <summary>
        /// 设置滚动条当前进度
        /// </summary>
        /// <param name="progress"></param>
        public void SetValue(float progress)
        {
            // For example, 1.4 is clamped to 1 and -0.2 to 0; currentAmout and fillAmount then
            // copy the value the scrollbar holds.
            progress = Mathf.Clamp01(progress);
            progressScrollbar.value = progress;
            currentAmout = progressScrollbar.value;
            progressImage.fillAmount = currentAmout;
        }

        //设置提示文本
        public void SetTextValue(int value)
        {
            // For example, 45 becomes "45°".
            AngleValue.text = value.ToString() + "°";
        }

        /// <summary>
        /// 获取滚动条的值
        /// </summary>
        /// <returns></returns>
        public float GetProcess()
        {
            var process = progressScrollbar.value;
            return process;
        }

        public bool GetActiveSelf()
        {
            // activeSelf reflects only this object's own flag, so it can be true while a hidden
            // parent keeps the bar off screen.
            var isActive = this.scrollbar.activeSelf;
            return isActive;
        }
    }
}

/*
 * Creates and controls one 3D TextMeshPro label under a given object. Init loads the font asset
 * from Resources, instantiates a copy of it, and builds a child GameObject carrying a centered
 * TextMeshPro that uses that copy. Each setter then writes position, rotation, size, color or text
 * to that label, and all of them do nothing until Init has run with a non-null object.
 */
using UnityEngine;
using TMPro;

namespace VLabGeneralAbility
{
    /// <summary>
    /// textmesh控制器，直接放在你的gameobject上就行了，方便虚拟实验的动态处理；
    /// </summary>
    public class TextMeshProCtrl : MonoBehaviour
    {
        /// <summary>
        /// 3D文本框；
        /// </summary>
        private TextMeshPro m_text;
        /// <summary>
        /// 字体文件地址；
        /// </summary>
        private static string FONTASSET_PATH = "Font/MicrosoftYaHeiSDF";

        /// <summary>
        /// 3D文本字体文件；
        /// </summary>
        private TMP_FontAsset fontAsset;

        public void Init(GameObject go)
        {
            if(go != null)
            {
                // Resources.Load takes a path relative to a Resources folder, without file
                // extension.
                var res = Resources.Load(FONTASSET_PATH);
                fontAsset = Instantiate(res) as TMP_FontAsset;

                // Calling Init again builds another child; m_text then points only at the newest
                // one.
                var textObj = new GameObject();
                // SetParent keeps world position by default, so the label's local position depends
                // on the parent's transform until SetPosition is called.
                textObj.transform.SetParent(go.transform);
                textObj.name = "GameObject";
                textObj.layer = 8;
                m_text = textObj.AddComponent<TextMeshPro>();
                m_text.alignment = TextAlignmentOptions.Center;
                m_text.font = fontAsset;
            }
        }
        /// <summary>
        /// 设置本地坐标位置；
        /// </summary>
        /// <param name="pos">文本框的位置；</param>
        public void SetPosition(Vector3 pos)
        {
            if(m_text != null)
            {
                m_text.transform.localPosition = pos;
            }
        }
        /// <summary>
        /// 设置本地坐标的旋转角度；
        /// </summary>
        /// <param name="x">x分量</param>
        /// <param name="y">y分量</param>
        /// <param name="z">z分量</param>
        /// <param name="w">w分量</param>
        public void SetRotation(float x, float y, float z, float w)
        {
            if(m_text != null)
            {
                // The four components are used as given, so callers need to pass a unit
                // quaternion; for angles in degrees SetEulerAngles is the simpler path.
                m_text.transform.localRotation = new Quaternion(x, y, z, w);
            }
        }
        /// <summary>
        /// 直接将欧拉角赋值给文本框；
        /// </summary>
        /// <param name="euler">欧拉角；</param>
        public void SetEulerAngles(Vector3 euler)
        {
            if(m_text != null)
            {
                m_text.transform.localEulerAngles = euler;
            }
        }
        /// <summary>
        /// 设置字体大小；
        /// </summary>
        /// <param name="fontSize">字体大小</param>
        public void SetFontSize(float fontSize)
        {
            if (m_text != null)
                m_text.fontSize = fontSize;
        }
        /// <summary>
        /// 设置字体颜色；
        /// </summary>
        /// <param name="color"></param>
        public void SetFontColor(Color color)
        {
            if (m_text != null)
                m_text.color = color;
        }
        /// <summary>
        /// 设置字体内容；
        /// </summary>
        /// <param name="text"></param>
        public void SetText(string text)
        {
            if (m_text != null)
                m_text.text = text;
        }
    }
}

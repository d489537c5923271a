using UnityEngine;
using UnityEngine.UI;

namespace VLabGeneralAbility
{
    /// <summary>
    /// 弧形图片: bends an Image around the cylinder whose axis is the canvas's grandparent, as CurveText
    /// bends a text.
    /// </summary>
    [RequireComponent(typeof(Image))]
    public class CurveImage : BaseCurve
    {
        private Image image;

        protected override void Awake()
        {
            base.Awake();
            image = GetComponent<Image>();
        }

        public override void ForceRefresh()
        {
            image?.SetAllDirty();
        }
    }
}

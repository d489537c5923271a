/*
 * Curve component for a TextMeshProUGUI on the same object: it marks the text fully dirty so its
 * mesh rebuilds, both on ForceRefresh and whenever the component is enabled.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace VLabGeneralAbility
{
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class CurveText : BaseCurve
    {
        private TextMeshProUGUI text;

        protected override void Awake()
        {
            base.Awake();
            text = GetComponent<TextMeshProUGUI>();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            text?.SetAllDirty();
        }

        public override void ForceRefresh()
        {
            text?.SetAllDirty();
        }
    }
}

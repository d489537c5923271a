/*
 * Drives a curved chemical label. Awake finds the Label child, its LabelCanvas, three text
 * children and a Bg image, adds a CurveImage to Bg, and records each text's anchors as the
 * three-line layout. Content setters write text and then make the curve components rebuild.
 * Showing or hiding a line calls Relayout, which reassigns anchors by how many lines are active,
 * so the remaining lines fill the label. Awake must run before any public method, because every
 * one of them uses the references it sets.
 */
using TMPro;
using UnityEngine;

namespace VLabGeneralAbility
{
    /// <summary>
    /// 化学标签
    /// </summary>
    public class ChemistryLabel : MonoBehaviour, IChemistryLabel
    {
        /// <summary>
        /// Child names that Awake looks up; the object hierarchy under this component must match
        /// them.
        /// </summary>
        private const string LABEL = "Label";
        private const string LABEL_CANVAS = "LabelCanvas";
        private const string BG = "Bg";
        private const string CHINESE_NAME = "Text/ChineseName";
        private const string CHEMISTRY_EXPRESSION = "Text/ChemistryExpression";
        private const string CONCENTRATION = "Text/Concentration";
        private Transform labelTransform;
        private TextMeshCurveText textChineseName;
        private TextMeshCurveText textChemistryExpression;
        private TextMeshCurveText textConcentration;
        private CurveImage curveImage;
        private CurveText curveChineseName;
        private CurveText curveChemistryExpression;
        private CurveText curveConcentration;
        /// <summary>
        /// Anchors read from the scene in Awake; Relayout puts them back when all three lines are
        /// shown.
        /// </summary>
        private Vector2 chineseNameAnchorMin;
        private Vector2 chineseNameAnchorMax;
        private Vector2 chemistryExpressionAnchorMin;
        private Vector2 chemistryExpressionAnchorMax;
        private Vector2 concentrationAnchorMin;
        private Vector2 concentrationAnchorMax;

        /// <summary>
        /// Two-line layout: the first active text takes the band from 0.5 to 0.94 of the label
        /// height and the second takes 0.06 to 0.5, whichever texts they are.
        /// </summary>
        private Vector2 chineseNameAnchorMin1 = new Vector2(0f, 0.5f);
        private Vector2 chineseNameAnchorMax1 = new Vector2(1f, 0.94f);
        private Vector2 chemistryExpressionAnchorMin1 = new Vector2(0f, 0.06f);
        private Vector2 chemistryExpressionAnchorMax1 = new Vector2(1f, 0.5f);
        /// <summary>
        /// One-line layout: the single active text spans 0.06 to 0.94, the same margins as the
        /// two-line bands combined.
        /// </summary>
        private Vector2 oneAnchorMin = new Vector2(0f, 0.06f);
        private Vector2 oneAnchorMax = new Vector2(1f, 0.94f);





        /// <summary>
        /// Resolves every reference the other methods use, so no public method may run before it.
        /// </summary>
        private void Awake()
        {
            var myTransform = transform;
            labelTransform = FindUtility.FindChild(myTransform, LABEL);
            var canvasTransform = FindUtility.FindChild(labelTransform, LABEL_CANVAS);
            textChineseName = FindUtility.FindChild(canvasTransform, CHINESE_NAME).gameObject
                .GetComponent<TextMeshCurveText>();
            textChemistryExpression = FindUtility.FindChild(canvasTransform, CHEMISTRY_EXPRESSION).gameObject
                .GetComponent<TextMeshCurveText>();
            textConcentration = FindUtility.FindChild(canvasTransform, CONCENTRATION).gameObject
                .GetComponent<TextMeshCurveText>();

            var bgTransform = FindUtility.FindChild(canvasTransform, BG);
            // The CurveImage is added at runtime rather than expected on Bg; it receives the same
            // IsBend and ForceRefresh calls as the texts.
            curveImage = bgTransform.gameObject.AddComponent<CurveImage>();

            // Captures the authored anchors before any Relayout changes them, because the
            // three-line case needs them back.
            var textComponentRectTransform = textChineseName.GetComponent<RectTransform>();
            chineseNameAnchorMin = textComponentRectTransform.anchorMin;
            chineseNameAnchorMax = textComponentRectTransform.anchorMax;

            var textExpressionRectTransform = textChemistryExpression.GetComponent<RectTransform>();
            chemistryExpressionAnchorMin = textExpressionRectTransform.anchorMin;
            chemistryExpressionAnchorMax = textExpressionRectTransform.anchorMax;

            var textConcentrationRectTransform = textConcentration.GetComponent<RectTransform>();
            concentrationAnchorMin = textConcentrationRectTransform.anchorMin;
            concentrationAnchorMax = textConcentrationRectTransform.anchorMax;
        }

        /// <summary>
        /// Turns the curve on for the background and all three texts, then rebuilds their meshes;
        /// UnBend does the same with the curve off.
        /// </summary>
        public void Bend()
        {
            BendOrUnBend();
            ForceRefresh();
        }

        /// <summary>
        /// Sets position and text first, then hides lines. Relayout runs only if something was
        /// hidden, so with both flags false the Awake anchors stay. A false flag does not show a
        /// line that was hidden earlier.
        /// </summary>
        public void Initialize(float radius, string chineseName, string chemistryExpression, float concentration,
            bool hideChemistryExpression = false, bool hideConcentration = false)
        {
            SetRadius(radius);
            SetContent(chineseName, chemistryExpression, concentration);
            if (hideChemistryExpression)
            {
                textChemistryExpression.gameObject.SetActive(false);
            }

            if (hideConcentration)
            {
                textConcentration.gameObject.SetActive(false);
            }

            if (hideChemistryExpression || hideConcentration)
            {
                Relayout();
            }
        }


        public void SetContent(string chineseName, string chemistryExpression, float concentration)
        {
            textChineseName.text = chineseName;
            textChemistryExpression.text = chemistryExpression;
            // Counts the digits after the '.' in the float's string form. For 0.25, "0.25" gives 4
            // - 1 - 1 = 2 digits, so a whole percent (25%). For 0.1234 it gives 4 digits, so the
            // default two-decimal percent (12.34%). With no '.' IndexOf is -1 and the count equals
            // the string length, so "1" gives 1 and 100%.
            string strTemp = concentration.ToString();
            int nTemp = strTemp.Length - strTemp.IndexOf('.') - 1;
            if (nTemp <= 3)
            {
                textConcentration.text = string.Format("{0:P0}", concentration);
            }
            else
            {
                textConcentration.text = string.Format("{0:P}", concentration);
            }
            ForceRefresh();
        }


        public void SetRadius(float radius)
        {
            // Moves the Label child along the root's local forward axis by radius; the root itself
            // does not move.
            labelTransform.localPosition = Vector3.forward * radius;
            ForceRefresh();
        }

        public void UnBend()
        {
            BendOrUnBend(false);
            ForceRefresh();
        }

        /// <summary>
        /// Only sets the flags; callers follow it with ForceRefresh so the change becomes visible.
        /// </summary>
        private void BendOrUnBend(bool bend = true)
        {
            curveImage.IsBend = bend;
            textChineseName.IsBend = bend;
            textChemistryExpression.IsBend = bend;
            textConcentration.IsBend = bend;
        }

        /// <summary>
        /// Rebuilds the background and all three texts; every public change ends with this or with
        /// a single-text refresh.
        /// </summary>
        private void ForceRefresh()
        {
            curveImage.ForceRefresh();
            textChineseName.ForceRefresh();
            textChemistryExpression.ForceRefresh();
            textConcentration.ForceRefresh();
        }

        public void ShowConcentration()
        {
            textConcentration.gameObject.SetActive(true);
            Relayout();
        }

        public void HideConcentration()
        {
            textConcentration.gameObject.SetActive(false);
            Relayout();
        }

        /// <summary>
        /// Only the anchors are rewritten; the rest of the RectTransform is left as it was set.
        /// </summary>
        private void Modify(TextMeshProUGUI text, Vector2 anchorMin, Vector2 anchorMax)
        {
            var rect = text.GetComponent<RectTransform>();
            rect.anchorMin = anchorMin;
            rect.anchorMax = anchorMax;
        }

        public void ShowChemistryExpression()
        {
            textChemistryExpression.gameObject.SetActive(true);
            Relayout();
        }

        public void HideChemistryExpression()
        {
            textChemistryExpression.gameObject.SetActive(false);
            Relayout();
        }

        public void ShowChineseName()
        {
            textChineseName.gameObject.SetActive(true);
            Relayout();
        }

        public void HideChineseName()
        {
            textChineseName.gameObject.SetActive(false);
            Relayout();
        }

        public void SetChineseName(string chineseName)
        {
            textChineseName.text = chineseName;
            textChineseName.ForceRefresh();
        }

        public void SetChemistryExpression(string chemistryExpression)
        {
            textChemistryExpression.text = chemistryExpression;
            textChemistryExpression.ForceRefresh();
        }

        public void SetConcentration(float concentration)
        {
            // Unlike SetContent, this always shows a whole percent, so 0.1234 appears as 12%.
            textConcentration.text = string.Format("{0:P0}", concentration);
            textConcentration.ForceRefresh();
        }

        /// <summary>
        /// Scratch list shared by every label so no list is allocated per call; Relayout clears it
        /// before returning, so it is empty between calls.
        /// </summary>
        private static System.Collections.Generic.List<TextMeshProUGUI> activeTemp =
            new System.Collections.Generic.List<TextMeshProUGUI>();

        /// <summary>
        /// Lists the active texts in a fixed top-to-bottom order (name, expression, concentration),
        /// then assigns bands by count. For example, hiding the expression leaves name and
        /// concentration in the two-line bands, with concentration moved up to the lower half.
        /// </summary>
        private void Relayout()
        {
            if (textChineseName.gameObject.activeSelf)
            {
                activeTemp.Add(textChineseName);
            }

            if (textChemistryExpression.gameObject.activeSelf)
            {
                activeTemp.Add(textChemistryExpression);
            }

            if (textConcentration.gameObject.activeSelf)
            {
                activeTemp.Add(textConcentration);
            }

            // Zero active lines changes no anchors; three restores the anchors captured in Awake.
            switch (activeTemp.Count)
            {
                case 0:
                    break;
                case 1:
                    Modify(activeTemp[0], oneAnchorMin, oneAnchorMax);
                    break;
                case 2:
                    Modify(activeTemp[0], chineseNameAnchorMin1, chineseNameAnchorMax1);
                    Modify(activeTemp[1], chemistryExpressionAnchorMin1, chemistryExpressionAnchorMax1);
                    break;
                case 3:
                    Modify(activeTemp[0], chineseNameAnchorMin, chineseNameAnchorMax);
                    Modify(activeTemp[1], chemistryExpressionAnchorMin, chemistryExpressionAnchorMax);
                    Modify(activeTemp[2], concentrationAnchorMin, concentrationAnchorMax);
                    break;
            }

            // Clearing here keeps the shared list empty for the next call, whether it comes from
            // this label or any other.
            activeTemp.Clear();
            ForceRefresh();
        }
    }
}

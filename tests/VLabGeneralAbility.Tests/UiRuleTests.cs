/*
 * Rule tests for the text widgets: a bending text with no axis to bend around, and a floating-text
 * control used before it has content. Both build a small holder hierarchy at their own x position
 * and remove it afterwards.
 */
using TMPro;
using UnityEngine;
using Xunit;

namespace VLabGeneralAbility.Tests
{
    /// <summary>The rules, branches and error paths that the UI widget jobs (A7) rest on.</summary>
    public partial class UiRuleTests
    {
        [Fact]
        public void ACurvedTextWithoutAnAxisAboveItsCanvasStaysFlat()
        {
            var holder = new GameObject("holder");
            holder.transform.position = new Vector3(975, 0, 0);
            GameObject canvas = ChargeJobTests.Child(holder, "Canvas");
            canvas.AddComponent<RectTransform>();
            canvas.AddComponent<Canvas>();
            GameObject text = ChargeJobTests.Child(canvas, "Text");
            text.AddComponent<TextMeshProUGUI>();
            var curve = text.AddComponent<CurveText>();
            curve.IsBend = true;
            // A canvas with no axis object above it leaves every vertex where it was, even with
            // bending switched on.
            Vector3[] flat = { Vector3.zero, new Vector3(1, 0.2f, 0), new Vector3(-1, 0, 0) };
            Assert.Equal(flat, UiJobTests.Bent(curve, flat).ConvertAll(v => v.position));
            ChargeJobTests.Remove(holder.transform);
        }

        [Fact]
        public void FloatingTextSettersBeforeInitDoNothing()
        {
            var holder = new GameObject("reading");
            holder.transform.position = new Vector3(978, 0, 0);
            var ctrl = holder.AddComponent<TextMeshProCtrl>();
            // Init with null leaves the control without a text object, so the setters that follow
            // create nothing under the holder.
            ctrl.Init(null);
            ctrl.SetText("5 V");
            ctrl.SetPosition(Vector3.one);
            ctrl.SetRotation(0, 1, 0, 0);
            ctrl.SetFontSize(2);
            ctrl.SetFontColor(Color.red);
            Assert.Equal(0, holder.transform.childCount);
            ChargeJobTests.Remove(holder.transform);
        }
    }
}

/*
 * Tests for the knob and slider readouts and the ring display, each on its own bench at a distinct
 * x position so that scenes do not overlap. Benches come from Bench, which adds a GameObjScale
 * child whose scale later multiplies the ring size. KnobReadout hangs the readout on a holder with
 * a Knob child. Each test asserts on objects found by path under the bench, reads results from the
 * pop-up scrollbar or from logged errors, and removes its root at the end.
 */
using System.Collections.Generic;
using SRInputInteractiveLib;
using SRInputPerformanceLib;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static VLabGeneralAbility.Tests.UiJobTests;

namespace VLabGeneralAbility.Tests
{
    public partial class UiRuleTests
    {
        /// <summary>A knob under its own holder on the bench, with a rotation readout on the holder.</summary>
        static UIRotationValueDisplay KnobReadout(GameObject bench, string holder, out GameObject knob)
        {
            // The readout sits on the holder, not on the knob, and its root is the bench, so
            // Init's element path "Knob" is resolved beneath the holder.
            GameObject parent = ChargeJobTests.Child(bench, holder);
            knob = ChargeJobTests.Child(parent, "Knob");
            var readout = parent.AddComponent<UIRotationValueDisplay>();
            readout.SetRootGameObject(bench);
            return readout;
        }

        static GameObject Bench(float x, Vector3 scale)
        {
            var bench = new GameObject("bench");
            bench.transform.position = new Vector3(x, 0, 0);
            // GameObjScale is the only child a fresh bench has, which is why an unbuilt readout
            // leaves the child count at one.
            ChargeJobTests.Child(bench, "GameObjScale").transform.localScale = scale;
            return bench;
        }

        [Fact]
        public void AnEmptyOrWrongElementPathLogsAndLeavesTheReadoutUnbuilt()
        {
            GameObject bench = Bench(902, Vector3.one);
            var turn = bench.AddComponent<UIRotationValueDisplay>();
            var slide = bench.AddComponent<UISliderValueDisplay>();
            using (var log = new LogCapture())
            {
                // An empty path and an unknown path are separate branches, each with its own
                // logged error.
                turn.Init("", 0, true, 0, 360, true, null);
                Assert.True(log.Has(LogType.Error, "UIRatationValueDisplay Init error ： elementPath is null"));
                turn.Init("Nope", 0, true, 0, 360, true, null);
                Assert.True(log.Has(LogType.Error, "Error: Object reference"));
                slide.InitSliderValue("", 0, 1, 0, 1, null);
                Assert.True(log.Has(LogType.Error, "UISliderValueDisplay Init error ： elementPath is null"));
                slide.InitSliderValue("Nope", 0, 1, 0, 1, null);
                Assert.True(log.Has(LogType.Error, "UISliderValueDisplay Init error ： ElementTrs is null"));
                // With no element found, setters report failure with false instead of throwing.
                Assert.False(turn.SetDirection(true));
                Assert.True(log.Has(LogType.Error, "Set Error,interactiveObj is null"));
            }
            // Only GameObjScale remains, so none of the failed Init calls added any UI objects
            // under the bench.
            Assert.Equal(1, bench.transform.childCount);
            Assert.False(turn.SetCircleRadius(1));
            Assert.False(turn.SetScrollBarPosition(Vector3.zero));
            Assert.False(slide.SetScrollBarScale(1));
            ChargeJobTests.Remove(bench.transform);
        }

        [Fact]
        public void TheRingClampsItsFractionAndItsGrowingFillTakesOnlyIncrementsFromNoneToAHundred()
        {
            var ring = new GameObject("ring").AddComponent<CircleRotateDisplay>();
            ring.transform.position = new Vector3(904, 0, 0);
            // The ring is built as a child prefab, so fill and text are found under
            // RotationCavas(Clone).
            ring.Init(true, 1, 360, true, true);
            Image fill = ring.transform.Find("RotationCavas(Clone)/RotationUI/fill_slider").GetComponent<Image>();
            Text text = ring.transform.Find("RotationCavas(Clone)/Textbg/angle_value").GetComponent<Text>();
            ring.SetAngle(0.5f);
            // 0.5 shows as 180°, 1.2 clamps to 1 and 360°, and in percent mode -0.3 clamps to 0
            // and shows 0%.
            Assert.Equal((0.5f, "180°"), (fill.fillAmount, text.text));
            ring.SetAngle(1.2f);
            Assert.Equal((1f, "360°"), (fill.fillAmount, text.text));
            ring.IsAngleOrPercent = false;
            ring.SetAngle(-0.3f);
            Assert.Equal((0f, "0%"), (fill.fillAmount, text.text));

            // Through the RotationAngleDisplay view, SetAngle adds to the fill rather than
            // replacing it. From 0, two steps of 30 give 0.3 + 0.3 = 0.6.
            RotationAngleDisplay growing = ring;
            growing.SetAngle(30);
            growing.SetAngle(30);
            Assert.Equal(0.6f, fill.fillAmount, 5);
            growing.SetAngle(150);
            // A further 150 would reach 2.1, past the full ring, so the step is dropped and 0.6
            // stays.
            Assert.Equal(0.6f, fill.fillAmount, 5);
            ring.SetAngle(0.2f);
            growing.SetAngle(-30);
            // From 0.2, a step of -30 would give -0.1, below zero, so it is dropped as well.
            Assert.Equal(0.2f, fill.fillAmount, 5);
            ChargeJobTests.Remove(ring);
        }

        [Fact]
        public void AKnobReadoutStartsAtWholeDegreesWithoutReportingAndBoundsItsTypeAndRange()
        {
            GameObject bench = Bench(906, Vector3.one);
            var turns = new List<float>();
            UIRotationValueDisplay first = KnobReadout(bench, "first", out GameObject knob);
            first.Init("Knob", 5, true, 90.7f, 180, true, (value, type) => turns.Add(value));
            Assert.Equal(RotateType.SelfForward, knob.GetComponent<SRRotatePerformance>().Axis);
            // The start angle 90.7 is cut to whole degrees, 90, before the knob is turned, and 90
            // / 180 puts the slider at 0.5.
            Assert.Equal(90f, knob.transform.localEulerAngles.z, 3);
            Assert.Equal(0.5f, PopUpSlider(bench, "first/UIRotateShowGameObject").value);
            // Setting the start angle does not call the callback.
            Assert.Empty(turns);

            UIRotationValueDisplay wide = KnobReadout(bench, "wide", out _);
            wide.Init("Knob", 1, true, 400, 1000, true, (value, type) => turns.Add(value));
            // A start of 400 leaves the slider at 0.
            Assert.Equal(0f, PopUpSlider(bench, "wide/UIRotateShowGameObject").value);
            wide.SetRotationAngle(360);
            // Reporting 0.5 for 360 degrees means the readout divides by 720 rather than the 1000
            // that was passed in.
            Assert.Equal(0.5f, turns[^1]);

            UIRotationValueDisplay free = KnobReadout(bench, "free", out _);
            free.Init("Knob", 1, false, 90, 45, true, (value, type) => turns.Add(value));
            // With the third argument false, the 45 is not used as the range: 90 / 360 = 0.25.
            Assert.Equal(0.25f, PopUpSlider(bench, "free/UIRotateShowGameObject").value);
            ChargeJobTests.Remove(bench.transform);
        }

        [Fact]
        public void TheRingRadiusAndTheSliderScaleAreCutToTwoDecimalsAndKeptAboveATenth()
        {
            GameObject bench = Bench(908, Vector3.one * 2);
            UIRotationValueDisplay turn = KnobReadout(bench, "knob", out _);
            turn.Init("Knob", 1, true, 0, 360, true, null);
            Transform ring = bench.transform.Find("knob/UIRotateShowGameObject/RotationCavas(Clone)");
            Assert.True(turn.SetCircleRadius(0.567f));
            // The bench scale 2 multiplies the size, and a radius of 0.567 is cut to 0.56, not
            // rounded to 0.57.
            Assert.Equal(2 * 0.0005f * 0.56f * 0.75f, ring.localScale.x, 7);
            turn.SetCircleRadius(0);
            // A radius of 0 is raised to the floor of 0.1.
            Assert.Equal(2 * 0.0005f * 0.1f * 0.75f, ring.localScale.x, 7);

            GameObject part = ChargeJobTests.Child(ChargeJobTests.Child(bench, "rail"), "Part");
            // The slider readout goes on the rail, with its Part child as the element.
            var slide = part.transform.parent.gameObject.AddComponent<UISliderValueDisplay>();
            slide.InitSliderValue("Part", 0, 1, 0, 1, null);
            Assert.True(turn.SetScrollBarScale(0.567f));
            Assert.True(slide.SetScrollBarScale(0.05f));
            // Both scrollbar scales are cut to two decimals: 0.567 gives 0.56, and 0.05 is lifted
            // to 0.1.
            Assert.Equal(0.56f, PopUpSlider(bench, "knob/UIRotateShowGameObject").transform.parent.localScale.x, 5);
            Assert.Equal(0.1f, PopUpSlider(bench, "rail/UISliderShowGameObject").transform.parent.localScale.x, 5);
            ChargeJobTests.Remove(bench.transform);
        }

        [Fact]
        public void TheRingStaysUpWhileTurningAndThePopUpSliderClosesOnAPressOutsideIt()
        {
            GameObject bench = Bench(912, Vector3.one);
            UIRotationValueDisplay turn = KnobReadout(bench, "knob", out GameObject knob);
            turn.Init("Knob", 1, true, 0, 360, true, null);
            GameObject ring = bench.transform.Find("knob/UIRotateShowGameObject/RotationCavas(Clone)").gameObject;
            var user = knob.GetComponent<SRRotatePerformance>();
            user.BeginRotate("mastercontrol0");
            user.Rotate("mastercontrol0", 30);
            turn.SetRotationAngle(45);
            // While the user is turning the knob, a value set from code keeps the ring visible.
            Assert.True(ring.activeSelf);
            user.EndRotate("mastercontrol0");
            // Ending the turn hides the ring.
            Assert.False(ring.activeSelf);

            GameObject bar = PopUpSlider(bench, "knob/UIRotateShowGameObject").transform.parent.gameObject;
            // Clicking the knob opens the pop-up bar.
            knob.GetComponent<SRClickPerformance>().Click("mastercontrol0");
            Input.mousePosition = bar.transform.position + new Vector3(40, 0, 0);
            Input.PressMouseButton(0);
            Lab.Step();
            // A press 40 units from the bar counts as on it, so the bar stays open.
            Assert.True(bar.activeSelf);
            Input.mousePosition = bar.transform.position + new Vector3(60, 0, 0);
            Input.PressMouseButton(1);
            Lab.Step();
            // A press 60 units away counts as outside, and the bar closes.
            Assert.False(bar.activeSelf);

            knob.GetComponent<SRClickPerformance>().Click("mastercontrol0");
            // Once the scrollbar is switched off, later clicks no longer open it.
            turn.SetScrollbarActiveState(false);
            Assert.False(bar.activeSelf);
            knob.GetComponent<SRClickPerformance>().Click("mastercontrol0");
            Assert.False(bar.activeSelf);
            // The mouse is put back so later tests do not start with a moved pointer.
            Input.mousePosition = Vector3.zero;
            ChargeJobTests.Remove(bench.transform);
        }

        [Fact]
        public void ASlidingReadoutFallsBackOnOddTypesAndGivesNoFirstValueOutOfRange()
        {
            var rail = new GameObject("rail");
            rail.transform.position = new Vector3(914, 0, 0);
            GameObject part = ChargeJobTests.Child(rail, "Part");
            part.transform.localPosition = new Vector3(0, 0.5f, 0);
            GameObject far = ChargeJobTests.Child(rail, "Far");
            far.transform.localPosition = new Vector3(3, 0, 0);
            var values = new List<float>();
            var readout = rail.AddComponent<UISliderValueDisplay>();
            readout.InitSliderValue("Part", 0, 1, 1.9f, 2.5f, values.Add);
            Scrollbar slider = PopUpSlider(rail, "UISliderShowGameObject");
            // The part starts at y 0.5 on a 0 to 1 rail, so the first reported value is 0.5, even
            // with the unusual type arguments 1.9 and 2.5.
            Assert.Equal(0.5f, values[^1]);
            Assert.Equal("角度", slider.transform.parent.Find("AngleText").GetComponent<Text>().text);
            // The handle tip text stays empty until the slider changes.
            Assert.Equal("", slider.transform.Find("progressImage/Handle/TextParentObj/angleBg/angle_value").GetComponent<Text>().text);

            readout.SetScrollbarAcitve(false);
            // A click on the part does not bring back a scrollbar that has been switched off.
            part.GetComponent<SRClickPerformance>().Click("mastercontrol0");
            Assert.False(slider.transform.parent.gameObject.activeSelf);

            values.Clear();
            using (var log = new LogCapture())
            {
                // Far lies at x 3, outside the 0 to 1 range, so Init logs an error and reports
                // nothing.
                rail.AddComponent<UISliderValueDisplay>().InitSliderValue("Far", 0, 1, 0, 1, values.Add);
                Assert.True(log.Has(LogType.Error, "起点值、终点值有误"));
            }
            Assert.Empty(values);
            ChargeJobTests.Remove(rail.transform);
        }

        [Fact]
        public void ThePopUpSlidersTipHidesASecondAfterItsLastChange()
        {
            var rail = new GameObject("rail");
            rail.transform.position = new Vector3(916, 0, 0);
            ChargeJobTests.Child(rail, "Part");
            rail.AddComponent<UISliderValueDisplay>().InitSliderValue("Part", 0, 1, 0, 1, null);
            Scrollbar slider = PopUpSlider(rail, "UISliderShowGameObject");
            GameObject tip = slider.transform.Find("progressImage/Handle/TextParentObj/angleBg").gameObject;
            Assert.False(tip.activeSelf);
            slider.value = 0.5f;
            // The tip appears on the first change of the value.
            Assert.True(tip.activeSelf);
            Lab.Step(40);
            slider.value = 0.6f;
            Lab.Step(40);
            // The second change restarts the hide timer, so the tip is still up 80 steps after the
            // first change.
            Assert.True(tip.activeSelf);
            Lab.Step(15);
            // Fifty-five steps after the last change, the tip is hidden.
            Assert.False(tip.activeSelf);
            ChargeJobTests.Remove(rail.transform);
        }
    }
}

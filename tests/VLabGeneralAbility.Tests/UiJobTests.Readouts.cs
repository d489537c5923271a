/*
 * Checks the two value readouts that pair a display with a pop-up slider. The rotation readout
 * reports a knob's turn as a fraction of its range, shows degrees on a ring while the knob turns,
 * and turns the knob when its slider moves. The slider readout shows a part's position as a
 * percentage and moves the part from its slider. A click on the part opens the slider, and setting
 * the slider's value in code raises its change event, so every route ends in the same callback.
 */
using System.Collections.Generic;
using SRInputPerformanceLib;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace VLabGeneralAbility.Tests
{
    public partial class UiJobTests
    {
        /// <summary>A readout's pop-up slider, under the display object at this path of the bench.</summary>
        internal static Scrollbar PopUpSlider(GameObject bench, string display) =>
            bench.transform.Find(display + "/ScrollbarCanvas(Clone)/ScrollbarBg/Scrollbar").GetComponent<Scrollbar>();

        [Fact]
        public void ATurnableKnobShowsItsTurnOnARingAndItsPopUpSliderTurnsIt()
        {
            var bench = new GameObject("bench");
            bench.transform.position = new Vector3(900, 0, 0);
            ChargeJobTests.Child(bench, "GameObjScale");
            GameObject knob = ChargeJobTests.Child(bench, "Knob");
            var turns = new List<(float, string)>();
            var readout = bench.AddComponent<UIRotationValueDisplay>();
            readout.SetRootGameObject(bench);
            // A range of 0 to 360 degrees, so a turn of 90 is reported as 0.25.
            readout.Init("Knob", 1, true, 0, 360, true, (value, type) => turns.Add((value, type)));
            Transform display = bench.transform.Find("UIRotateShowGameObject");
            Text ring = display.Find("RotationCavas(Clone)/Textbg/angle_value").GetComponent<Text>();
            Scrollbar slider = PopUpSlider(bench, "UIRotateShowGameObject");
            Text label = slider.transform.Find("progressImage/Handle/angleBg/angle_value").GetComponent<Text>();

            readout.SetRotationAngle(90);
            // Here, in SetValueAndActive, and from the slider, whose value set in code raises its event.
            Assert.Equal(new[] { (0.25f, ""), (0.25f, ""), (0.25f, "") }, turns);
            Assert.Equal("90°", ring.text);
            Assert.Equal(0.25f, slider.value);
            Assert.Equal("90°", label.text);

            var user = knob.GetComponent<SRRotatePerformance>();
            user.BeginRotate("mastercontrol0");
            // Adding 90 to the 90 set above gives 180, half the range.
            user.Rotate("mastercontrol0", 90);
            // The slider's echo of the new value turns the knob by nothing and clears the event type.
            Assert.Equal((0.5f, ""), turns[^1]);
            Assert.Equal("180°", ring.text);
            Assert.True(display.Find("RotationCavas(Clone)").gameObject.activeSelf);
            user.EndRotate("mastercontrol0");
            // The ring canvas shows only between BeginRotate and EndRotate.
            Assert.False(display.Find("RotationCavas(Clone)").gameObject.activeSelf);

            knob.GetComponent<SRClickPerformance>().Click("mastercontrol0");
            Assert.True(slider.transform.parent.gameObject.activeSelf);
            turns.Clear();
            // 0.75 of 360 is 270, which the label shows; the callback fires once.
            slider.value = 0.75f;
            Assert.Equal(new[] { (0.75f, "") }, turns);
            Assert.Equal(180f, knob.transform.localEulerAngles.y, 3);
            Assert.Equal("270°", label.text);
            ChargeJobTests.Remove(bench.transform);
        }

        [Fact]
        public void ASlidingPartShowsItsPlaceInPercentAndItsPopUpSliderMovesIt()
        {
            var rail = new GameObject("rail");
            rail.transform.position = new Vector3(910, 0, 0);
            GameObject part = ChargeJobTests.Child(rail, "Part");
            // The part starts at x 0.12345, so the first report, made during InitSliderValue, is
            // 0.12345, and the label rounds it to one decimal as 12.3%.
            part.transform.localPosition = new Vector3(0.12345f, 0, 0);
            var values = new List<float>();
            var readout = rail.AddComponent<UISliderValueDisplay>();
            readout.InitSliderValue("Part", 0, 1, 0, 1, values.Add);
            Scrollbar slider = PopUpSlider(rail, "UISliderShowGameObject");
            Text label = slider.transform.Find("progressImage/Handle/TextParentObj/angleBg/angle_value").GetComponent<Text>();
            Assert.Equal("百分比", slider.transform.parent.Find("AngleText").GetComponent<Text>().text);
            Assert.Equal(0.12345f, values[^1], 3);
            Assert.Equal("12.3%", label.text);

            var user = part.GetComponent<SRPartSliderPerformance>();
            // A slide of 0.5 from 0.12345 reaches 0.62345, shown as 62.3%.
            user.Slide("mastercontrol0", 0.5f);
            user.EndSlide("mastercontrol0");
            Assert.Equal(0.62345f, values[^1], 3);
            Assert.Equal("62.3%", label.text);
            Assert.Equal(0.62345f, part.transform.localPosition.x, 3);

            part.GetComponent<SRClickPerformance>().Click("mastercontrol0");
            Assert.True(slider.transform.parent.gameObject.activeSelf);
            // The slider's 0 to 1 value becomes the part's x directly over this 0 to 1 range. A
            // whole percentage shows with no decimal, as 90%.
            slider.value = 0.9f;
            Assert.Equal(0.9f, values[^1], 3);
            Assert.Equal(0.9f, part.transform.localPosition.x, 3);
            Assert.Equal("90%", label.text);
            ChargeJobTests.Remove(rail.transform);
        }
    }
}

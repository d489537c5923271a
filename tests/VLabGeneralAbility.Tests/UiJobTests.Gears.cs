/*
 * Builds labs for the dial and slider gear controls and drives them as a user would. GearPart
 * makes the three places InitPath is given, Gears packs named target vectors into the dictionary
 * it takes, and the lookups find what InitPath instantiates under those places. Picking a gear
 * clicks the part to open the list and then clicks a cell. The tests then turn or slide the part
 * and read the label that names the nearest gear.
 */
using System.Collections.Generic;
using SRInputPerformanceLib;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace VLabGeneralAbility.Tests
{
    public partial class UiJobTests
    {
        /// <summary>A lab part with the places a gear list uses: "UI" for the label, "Scroller" for the list, "Part" for what the user works.</summary>
        internal static GameObject GearPart(string name, float x)
        {
            var lab = new GameObject(name);
            lab.transform.position = new Vector3(x, 0, 0);
            foreach (string place in new[] { "UI", "Scroller", "Part" })
                ChargeJobTests.Child(lab, place);
            return lab;
        }

        internal static Dictionary<string, object> Gears(params (string key, Vector3 value)[] gears)
        {
            var map = new Dictionary<string, object>();
            foreach (var (key, value) in gears)
                map.Add(key, value);
            return map;
        }

        internal static readonly Dictionary<string, object> TwoGears = Gears(("档1", new Vector3(0, 0, 90)), ("档2", Vector3.zero));

        /// <summary>
        /// Unity names an instantiated prefab with a (Clone) suffix; this finds the list the
        /// control built under Scroller.
        /// </summary>
        internal static Transform GearList(GameObject lab) => lab.transform.Find("Scroller/GearSelectItem(Clone)");

        internal static GameObject GearCell(GameObject lab, int cell) => GearList(lab).Find("Canvas/ScrollView/Container/Cell " + cell).gameObject;

        internal static Text GearLabel(GameObject lab) =>
            lab.transform.Find("UI/GearSelectShow(Clone)/GearSelectCanvas/GearSelectIconBg/GearSelectText").GetComponent<Text>();

        /// <summary>The user clicks the part, which opens its list.</summary>
        internal static void OpenGears(GameObject lab) => lab.transform.Find("Part").GetComponent<SRClickPerformance>().Click("mastercontrol0");

        /// <summary>The user opens the list and clicks the cell.</summary>
        internal static void PickGear(GameObject lab, int cell)
        {
            OpenGears(lab);
            // Execute returns true only if the cell had a click handler, so this also checks that
            // the cell exists and took the click.
            Assert.True(ExecuteEvents.Execute(GearCell(lab, cell), new PointerEventData(), ExecuteEvents.pointerClickHandler));
        }

        [Fact]
        public void ChoosingAGearTurnsTheDialAndTurningNearAGearShowsItsName()
        {
            GameObject lab = GearPart("gear-dial", 920);
            var dial = lab.AddComponent<UIGearSelectCtrl>();
            // Axis 0 with a range of -90 to 90; the first gear's target is a z of 90.
            dial.InitPath("UI", "Scroller", "Part", 0, -90, 90, TwoGears);
            var chosen = new List<Vector3>();
            var events = new List<string>();
            dial.SetUIGearSelectCallback(chosen.Add);
            dial.SetEntireRotateCallback((path, type, euler, offset, process, focus) => events.Add(type));
            Assert.False(GearList(lab).gameObject.activeSelf);

            // Cell 0 holds the first gear, so the knob turns to z 90, the callback gets that
            // vector once, and the list closes.
            PickGear(lab, 0);
            Transform knob = lab.transform.Find("Part");
            Assert.Equal(90f, knob.localEulerAngles.z, 3);
            Lab.Near(new Vector3(0, 0, 90), Assert.Single(chosen));
            Assert.False(GearList(lab).gameObject.activeSelf);

            var user = knob.GetComponent<SRRotatePerformance>();
            Text label = GearLabel(lab);
            user.BeginRotate("mastercontrol0");
            Assert.True(label.gameObject.activeInHierarchy);
            // From 90, a turn of -2 leaves the knob at 88, nearest the first gear at 90. A further
            // -85 leaves it at 3, nearest the second gear at 0.
            user.Rotate("mastercontrol0", -2);
            Assert.Equal("档1", label.text);
            user.Rotate("mastercontrol0", -85);
            Assert.Equal("档2", label.text);
            user.EndRotate("mastercontrol0");
            Assert.False(label.gameObject.activeInHierarchy);
            // One entire-rotate event is expected for each user call, named by its kind.
            Assert.Equal(new[] { "BeginRotate", "Rotate", "Rotate", "EndRotate" }, events);
            ChargeJobTests.Remove(dial);
        }

        [Fact]
        public void ChoosingAPresetMovesTheSliderAndSlidingNearAPresetShowsItsName()
        {
            GameObject lab = GearPart("gear-slider", 930);
            var slider = lab.AddComponent<UIGearSliderCtrl>();
            // Slider type 1 over a range of 0 to 0.2, with gears at y 0.1 and 0.2.
            slider.InitPath("UI", "Scroller", "Part", 1, 0, 0.2f, Gears(("1档", new Vector3(0, 0.1f, 0)), ("2档", new Vector3(0, 0.2f, 0))));
            var moved = new List<Vector3>();
            var process = new List<float>();
            slider.SetUIGearSliderCallback(moved.Add);
            slider.SetUIGearSliderProcessCallback(process.Add);

            PickGear(lab, 0);
            Transform part = lab.transform.Find("Part");
            Lab.Near(new Vector3(0, 0.1f, 0), part.localPosition);
            Lab.Near(new Vector3(0, 0.1f, 0), Assert.Single(moved));
            Assert.False(GearList(lab).gameObject.activeSelf);

            var user = part.GetComponent<SRPartSliderPerformance>();
            Text label = GearLabel(lab);
            user.BeginSlide("mastercontrol0");
            Assert.True(label.gameObject.activeInHierarchy);
            // From 0.1, a slide of 0.098 reaches 0.198, nearest the second gear at 0.2.
            user.Slide("mastercontrol0", 0.098f);
            Assert.Equal("2档", label.text);
            user.EndSlide("mastercontrol0");
            Assert.False(label.gameObject.activeInHierarchy);
            // The process callback fires for the pick and for the slide but not for EndSlide. 0.1
            // over the 0.2 range gives 0.5, and 0.198 gives 0.99.
            Assert.Equal(2, process.Count);
            Assert.Equal(0.5f, process[0], 4);
            Assert.Equal(0.99f, process[1], 4);
            ChargeJobTests.Remove(slider);
        }
    }
}

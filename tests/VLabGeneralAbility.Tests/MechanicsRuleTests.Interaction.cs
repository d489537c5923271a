/*
 * Tests the interaction components against the SR input and performance layers: a slider on a
 * rail, a knob following a dragged pointer, table dragging, and knobs turned or clicked. Input is
 * simulated by calling the performance components that init adds, namely Slide, Rotate and Click,
 * or by sending pointer events through MechanicsJobTests.PointerDrag under a camera that looks
 * straight down. Each test checks the callbacks, the resulting transforms, and which performances
 * SRPerformanceFacade still finds on the object.
 */
using System.Collections.Generic;
using SRInputInteractiveLib;
using SRInputPerformanceLib;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static VLabGeneralAbility.Tests.MechanicsJobTests;

namespace VLabGeneralAbility.Tests
{
    public partial class MechanicsRuleTests
    {
        /// <summary>A part at this local x, under a rail at the given place.</summary>
        static GameObject RailPart(Vector3 rail, float x)
        {
            // The part's local x under the holder is the coordinate the slider reads and moves.
            var holder = new GameObject("rail");
            holder.transform.position = rail;
            GameObject part = ChargeJobTests.Child(holder, "part");
            part.transform.localPosition = new Vector3(x, 0, 0);
            return part;
        }

        [Fact]
        public void APartOutsideItsSlideRangeLogsAndTakesNoInput()
        {
            GameObject part = RailPart(new Vector3(721, 0, 0), 3);
            var slider = part.AddComponent<InteractiveSlider>();
            using (var log = new LogCapture())
            {
                // The range runs from 0 to 2 along x but the part sits at 3. Init logs an error,
                // currentAount stays at -1, and no slide or click performance is registered.
                slider.InitInteractiveSlider(part, "k", SliderType.x, 0, 2, null, null);
                Assert.True(log.Has(LogType.Error, "UISliderValueDisplay Init error"));
            }
            Assert.Equal(-1f, slider.currentAount);
            Assert.Null(SRPerformanceFacade.GetPerformance<ISRPartSliderComponent>(part));
            Assert.Null(SRPerformanceFacade.GetPerformance<ISRClickComponent>(part));
            ChargeJobTests.Remove(part.transform.parent);
        }

        [Fact]
        public void AReversedSlideRangeCountsFromItsStartAndTheBarWaitsForTheDragToEnd()
        {
            GameObject part = RailPart(new Vector3(722, 0, 0), 0.5f);
            var drags = new List<float>();
            var slider = part.AddComponent<InteractiveSlider>();
            // The range is reversed, from 2 down to 0, so the part at 0.5 is 1.5 from the start:
            // 1.5 / 2 = 0.75. Sliding by 1 moves it to 1.5, which reports 0.25.
            slider.InitInteractiveSlider(part, "k", SliderType.x, 2, 0, drags.Add, null);
            Assert.Equal(0.75f, slider.currentAount);

            var user = part.GetComponent<SRPartSliderPerformance>();
            user.Slide("k", 1);
            Assert.Equal(new[] { 0.25f }, drags);
            // While the drag is active, SetSlidePosition leaves the part where the slide put it.
            // After EndSlide, the same call moves it to 1.
            slider.SetSlidePosition(0.25f);
            Assert.Equal(1.5f, part.transform.localPosition.x);
            user.EndSlide("k");
            slider.SetSlidePosition(0.25f);
            Assert.Equal(1f, part.transform.localPosition.x);
            ChargeJobTests.Remove(part.transform.parent);
        }

        [Fact]
        public void AFollowingKnobSnapsToItsGearsMiddleAndKeepsItsPoseOutOfRange()
        {
            Camera eye = Lab.MainCamera(new Vector3(723, 10, 0), new Vector3(90, 0, 0));
            var knob = new GameObject("knob").AddComponent<FollowRotate>();
            knob.transform.position = new Vector3(723, 0, 0);
            Vector3 At(float degrees) => knob.transform.position + Quaternion.AngleAxis(degrees, Vector3.up) * Vector3.forward;
            // Dragging to -20 snaps the knob to 345, the middle of the gear that angle falls in. A
            // drag to 80 lies in no gear, so the pose stays where it was.
            PointerDrag(knob.gameObject, At(0), ExecuteEvents.beginDragHandler);

            PointerDrag(knob.gameObject, At(-20), ExecuteEvents.dragHandler);
            Assert.Equal(345f, knob.transform.localEulerAngles.y, 3);
            PointerDrag(knob.gameObject, At(80), ExecuteEvents.dragHandler);
            Assert.Equal(345f, knob.transform.localEulerAngles.y, 3);

            // With the gear list empty, the knob follows the pointer to 20, but the jump to -70 is
            // out of range and the knob stays at 20.
            knob.anglesGears = new float[0];
            PointerDrag(knob.gameObject, At(20), ExecuteEvents.dragHandler);
            Assert.Equal(20f, knob.transform.localEulerAngles.y, 0.05f);
            PointerDrag(knob.gameObject, At(-70), ExecuteEvents.dragHandler);
            Assert.Equal(20f, knob.transform.localEulerAngles.y, 0.05f);
            // The simulated pointer position is shared input state, so it is reset before the test
            // ends.
            Input.mousePosition = Vector3.zero;
            ChargeJobTests.Remove(knob, eye);
        }

        [Fact]
        public void ADraggedObjectStaysWhereNoTableIsUnderThePointer()
        {
            Camera eye = Lab.MainCamera(new Vector3(738, 10, 0), new Vector3(90, 0, 0));
            GameObject floor = ChargeJobTests.Box("Floor", new Vector3(738, -0.5f, 0));
            var cup = new GameObject("cup").AddComponent<LabTableDrag>();
            cup.transform.position = new Vector3(738, 1, 0);
            // Only a Floor box lies below, and it is not a table. Neither drag, one over the floor
            // and one past it, moves the cup.
            PointerDrag(cup.gameObject, new Vector3(738.2f, 0, 0.2f), ExecuteEvents.dragHandler);
            Assert.Equal(new Vector3(738, 1, 0), cup.transform.position);
            PointerDrag(cup.gameObject, new Vector3(738, 0, 4), ExecuteEvents.dragHandler);
            Assert.Equal(new Vector3(738, 1, 0), cup.transform.position);
            Input.mousePosition = Vector3.zero;
            ChargeJobTests.Remove(cup, eye, floor.transform);
        }

        [Fact]
        public void AnUnlimitedKnobReadsItsTurnFromItsReferencePoints()
        {
            var holder = new GameObject("panel");
            holder.transform.position = new Vector3(724, 0, 0);
            GameObject knob = ChargeJobTests.Child(holder, "knob");
            var turns = new List<float>();
            var rotate = knob.AddComponent<InteractiveRotate>();
            // The knob is unlimited, with 360 per turn. The readings match a running total turn
            // that is negated and wrapped into one revolution: +90 reads 0.75, then -180 brings
            // the total to -90, which reads 0.25. After SetDirection(true), the same -90 reads
            // 0.75.
            rotate.InitInteractive(knob, "m", false, RotateType.SelfUp, 360, (p, on) => turns.Add(p), null);
            var user = knob.GetComponent<SRRotatePerformance>();
            user.Rotate("m", 90);
            user.Rotate("m", -180);
            rotate.SetDirection(true);
            user.Rotate("m", 0);
            Assert.Equal(new[] { 0.75f, 0.25f, 0.75f }, turns.ConvertAll(t => (float)System.Math.Round(t, 3)));
            ChargeJobTests.Remove(holder.transform);
        }

        [Fact]
        public void ASwitchedOffKnobTakesNoInputAndRemovingItPutsItBack()
        {
            var holder = new GameObject("panel");
            holder.transform.position = new Vector3(726, 0, 0);
            GameObject knob = ChargeJobTests.Child(holder, "knob");
            GameObject cap = ChargeJobTests.Child(knob, "cap");
            var turns = new List<float>();
            int shown = 0;
            var rotate = knob.AddComponent<InteractiveRotate>();
            rotate.InitInteractive(knob, "m", true, RotateType.SelfUp, 180, (p, on) => turns.Add(p), s => shown++);
            var user = knob.GetComponent<SRRotatePerformance>();
            var click = knob.GetComponent<SRClickPerformance>();
            // A click reported on the child cap does not call the show callback. Once input is
            // disabled, neither rotating nor clicking reaches the callbacks, and after
            // re-enabling, a plain click calls the show callback once.
            click.Click("m", cap);
            Assert.Equal(0, shown);

            rotate.SetInteractiveEnable(false);
            user.Rotate("m", 30);
            click.Click("m");
            Assert.Empty(turns);
            Assert.Equal(0, shown);
            rotate.SetInteractiveEnable(true);
            click.Click("m");
            Assert.Equal(1, shown);

            // Removal completes after a frame. The knob is then under its holder, no "knobClone"
            // remains, both performances are unregistered, and the component is gone.
            rotate.Remove();
            Lab.Step();
            Assert.Equal(holder.transform, knob.transform.parent);
            Assert.Null(holder.transform.Find("knobClone"));
            Assert.Null(SRPerformanceFacade.GetPerformance<ISRRotateComponent>(knob));
            Assert.Null(SRPerformanceFacade.GetPerformance<ISRClickComponent>(knob));
            Assert.False(knob.GetComponent<InteractiveRotate>());
            ChargeJobTests.Remove(holder.transform);
        }

        [Fact]
        public void OnPSVRAKnobTurnsInWorldModeAndTakesHoverInsteadOfClicks()
        {
            var knob = new GameObject("knob");
            knob.transform.position = new Vector3(728, 0, 0);
            // Initialized while the lab is set to PSVR, the knob rotates in World mode, gets a
            // pointer-enter performance with trigger type 2, and has no click performance. OnPsvr
            // sets the lab back to PC afterwards.
            Lab.OnPsvr(() => knob.AddComponent<InteractiveRotate>().InitInteractive(knob, "m", true, RotateType.SelfUp, 180, null, null));
            Assert.Equal(RotateMode.World, knob.GetComponent<SRRotatePerformance>().Mode);
            Assert.Equal(2, knob.GetComponent<SRPointEnterPerformance>().TriggerType);
            Assert.Null(SRPerformanceFacade.GetPerformance<ISRClickComponent>(knob));
            ChargeJobTests.Remove(knob.transform.parent);
        }
    }
}

/*
 * Drives lab interaction components the way a user would and checks what they report: a knob
 * turned through its rotate performance, a part slid along a rail, a dial and gears dragged
 * through pointer events, and a cup dragged across a table. Every object hangs under one stand, so
 * the whole rig is removed together at the end. The mouse position is global input: PointerDrag
 * sets it before each event, and the test sets it back to zero before cleanup. The steps run in
 * order on shared objects, so each check depends on the state the earlier ones leave behind.
 */
using System.Collections.Generic;
using Autofac;
using NDVLab.LabFramework;
using SRInputInteractiveLib;
using SRInputPerformanceLib;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace VLabGeneralAbility.Tests
{
    public partial class MechanicsJobTests
    {
        /// <summary>The user's pointer: the mouse over a world point, then a drag event of the kind to the object.</summary>
        internal static void PointerDrag<T>(GameObject target, Vector3 point, ExecuteEvents.EventFunction<T> kind) where T : IEventSystemHandler
        {
            // Writes the screen point into Input.mousePosition as well as into the event, so a
            // handler that reads the global mouse sees the same point the event carries.
            Vector3 screen = Input.mousePosition = Camera.main.WorldToScreenPoint(point);
            ExecuteEvents.Execute(target, new PointerEventData { position = new Vector2(screen.x, screen.y) }, kind);
        }

        [Fact]
        public void TheUserTurnsSlidesAndDragsLabParts()
        {
            // Every part below is a child of this stand at its own x, so removing the stand in the
            // last step removes all of them.
            var stand = new GameObject("stand");
            stand.transform.position = new Vector3(720, 0, 0);
            GameObject knob = ChargeJobTests.Child(stand, "knob");
            knob.AddComponent<Rigidbody>();
            // Registers the knob under the element name that SetElementObj uses further down.
            DependencyInjection.Container.Resolve<IVLabSceneMgr>().AddObject("knob-a66", knob);
            var ring = ChargeJobTests.Child(stand, "ring").AddComponent<CircleRotateDisplay>();
            ring.Init(true, 1, 180, true, true);
            var turns = new List<(float, bool)>();
            bool shown = false;
            var rotate = knob.AddComponent<InteractiveRotate>();
            // The rotate records each progress report with its on flag, and the other callback
            // records whether the display was shown; both are checked only after the user has
            // acted.
            rotate.InitInteractive(knob, "mastercontrol0", true, RotateType.SelfUp, 180, (p, on) => turns.Add((p, on)), s => shown = s);
            rotate.SetCircle(ring);
            rotate.SetElementObj("knob-a66");
            // InitInteractive is expected to reparent the knob under a new knobClone object, which
            // itself stays a child of the stand.
            Assert.Equal("knobClone", knob.transform.parent.name);
            Assert.Equal(stand.transform, knob.transform.parent.parent);

            var user = knob.GetComponent<SRRotatePerformance>();
            // Beginning a turn makes the rigidbody kinematic, which in Unity stops physics from
            // moving the knob while it is held.
            user.BeginRotate("mastercontrol0");
            Assert.True(knob.GetComponent<Rigidbody>().isKinematic);
            user.Rotate("mastercontrol0", 72);
            Assert.True(rotate.IsRotating());
            user.EndRotate("mastercontrol0");
            Assert.False(rotate.IsRotating());
            // Begin and end each report -1 with the flag off, and the 72° turn reports 0.4, which
            // is 72 of the 180 passed to InitInteractive.
            Assert.Equal(new[] { (-1f, false), (0.4f, true), (-1f, false) }, turns);
            // A click through the same control name fires the show callback.
            knob.GetComponent<SRClickPerformance>().Click("mastercontrol0");
            Assert.True(shown);

            GameObject part = ChargeJobTests.Child(ChargeJobTests.Child(stand, "rail"), "part");
            // The part starts at local x 0.5 on a 0 to 2 range, and the slider is expected to read
            // 0.25 straight after initialisation.
            part.transform.localPosition = new Vector3(0.5f, 0, 0);
            var drags = new List<float>();
            var slider = part.AddComponent<InteractiveSlider>();
            slider.InitInteractiveSlider(part, "k", SliderType.x, 0, 2, drags.Add, null);
            Assert.Equal(0.25f, slider.currentAount);
            // SetSlidePosition moves the part to local x 1, after which currentAount reads 0.5, so
            // the reading follows the new position.
            slider.SetSlidePosition(0.25f);
            Assert.Equal(1f, part.transform.localPosition.x);
            Assert.Equal(0.5f, slider.currentAount);
            // SetSlidePosition added nothing to drags, so only the slide performance's move
            // reaches the drag callback, leaving a single value of about 0.3.
            part.GetComponent<SRPartSliderPerformance>().Slide("k", -0.4f);
            Assert.Equal(0.3f, Assert.Single(drags), 5);

            // The dial drag below is measured against this camera's near plane and distance, as
            // the comment on its assertion works out.
            Camera eye = Lab.MainCamera(new Vector3(730, 0, -10));
            GameObject dial = ChargeJobTests.Child(stand, "dial");
            dial.transform.position = new Vector3(730, 0, 0);
            dial.AddComponent<SlideRotate>();
            ExecuteEvents.Execute(dial, new PointerEventData { position = new Vector2(1060, 540), delta = new Vector2(100, 0) }, ExecuteEvents.dragHandler);
            // Turned by -32.075 = the drag along x on the near plane (0.032) x the eye's distance (-10) x 100.
            Assert.Equal(327.925f, dial.transform.eulerAngles.y, 0.1f);
            // A dial on a tilted panel turns about its own axis.
            dial.transform.eulerAngles = new Vector3(30, 0, 0);
            // The tilted axis is captured before the drag; afterwards it must be unchanged while
            // the angles differ, which shows the turn was about the dial's own up axis.
            Vector3 axis = dial.transform.up;
            ExecuteEvents.Execute(dial, new PointerEventData { position = new Vector2(1060, 540), delta = new Vector2(100, 0) }, ExecuteEvents.dragHandler);
            Lab.Near(axis, dial.transform.up);
            Assert.NotEqual(new Vector3(30, 0, 0), dial.transform.eulerAngles);

            // The camera now looks straight down from ten units above, so pointer points on the y
            // 0 plane around the gear land where they are meant to.
            eye.transform.position = new Vector3(730, 10, 0);
            eye.transform.eulerAngles = new Vector3(90, 0, 0);
            GameObject gear = ChargeJobTests.Child(stand, "gear");
            gear.transform.position = new Vector3(725, 0, 0);
            gear.AddComponent<FollowRotate>();
            // The drag starts one unit in front of the gear and moves to that point turned 20°
            // about world up; the gear is expected to turn 15° about y.
            PointerDrag(gear, gear.transform.position + Vector3.forward, ExecuteEvents.beginDragHandler);
            PointerDrag(gear, gear.transform.position + Quaternion.AngleAxis(20, Vector3.up) * Vector3.forward, ExecuteEvents.dragHandler);
            Assert.Equal(15f, gear.transform.localEulerAngles.y, 3);
            // So does a gear on a tilted panel.
            GameObject tilted = ChargeJobTests.Child(stand, "tilted gear");
            tilted.transform.position = new Vector3(725, 0, 0);
            tilted.transform.eulerAngles = new Vector3(20, 0, 0);
            tilted.AddComponent<FollowRotate>();
            // As with the dial, the up axis must survive the drag while the angles change.
            Vector3 gearAxis = tilted.transform.up;
            PointerDrag(tilted, tilted.transform.position + Vector3.forward, ExecuteEvents.beginDragHandler);
            PointerDrag(tilted, tilted.transform.position + Quaternion.AngleAxis(20, Vector3.up) * Vector3.forward, ExecuteEvents.dragHandler);
            Lab.Near(gearAxis, tilted.transform.up);
            Assert.NotEqual(new Vector3(20, 0, 0), tilted.transform.eulerAngles);

            // The table's collider is 1 high around y -0.5, so its top is at y 0, and it is wide
            // enough to hold every point the cup is dragged to.
            GameObject table = ChargeJobTests.Box("Table", new Vector3(730, -0.5f, 0));
            table.GetComponent<BoxCollider>().size = new Vector3(20, 1, 20);
            GameObject cup = ChargeJobTests.Child(stand, "cup");
            cup.transform.position = new Vector3(730, 1, 0);
            var drag = cup.AddComponent<LabTableDrag>();
            int begun = 0, ended = 0;
            drag.onBeginDragEvent.AddListener(() => begun++);
            drag.onEndDragEvent.AddListener(() => ended++);
            // The drag starts at the cup's own point and ends at the screen point of (732, 0, 3).
            // The cup is expected to land above that point at its starting height of 1, and each
            // listener fires exactly once.
            PointerDrag(cup, cup.transform.position, ExecuteEvents.beginDragHandler);
            PointerDrag(cup, new Vector3(732, 0, 3), ExecuteEvents.dragHandler);
            PointerDrag(cup, new Vector3(732, 0, 3), ExecuteEvents.endDragHandler);
            Assert.True(Vector3.Distance(new Vector3(732, 1, 3), cup.transform.position) < 0.001f);
            Assert.Equal((1, 1), (begun, ended));
            // Restores the global mouse position so later tests do not start from the last drag's
            // point.
            Input.mousePosition = Vector3.zero;
            ChargeJobTests.Remove(stand.transform, eye, table.transform);
        }
    }
}

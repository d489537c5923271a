/*
 * Scope and Overlay build the hierarchies that the oscilloscope and knob controllers look up by
 * path, then attach those controllers. The scope test registers sample arrays with
 * CircuitManager.singleton under a component id, switches the scope on with a link status and a
 * range, and counts the line segments left in GL.lines. The knob test turns the overlay by an
 * angle and checks the ring fill, the guide lines' end points and the blink that runs by Invoke.
 */
using Nd.Lab.CircuitSDK;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace VLabGeneralAbility.Tests
{
    /// <summary>One test a job of electricity (A5), through the player loop, the maker's SDK stand-ins and the lab's files.</summary>
    public partial class ElectricityJobTests
    {
        /// <summary>A scope with its screen and focus spot, set up as the host does, reading the circuit scope with this id.</summary>
        internal static ShiBoQiCtrl Scope(string compId, Vector3 position)
        {
            var scope = new GameObject("scope");
            scope.transform.position = position;
            GameObject screen = ChargeJobTests.Child(scope, "Screen");
            ChargeJobTests.Child(screen, "Focus").AddComponent<SpriteRenderer>();
            var ctrl = scope.AddComponent<ShiBoQiCtrl>();
            // Both paths are relative to the scope's root and must match the children created
            // above.
            ctrl.InitPath("Screen", "Screen/Focus");
            ctrl.OscilloscopeCompId = compId;
            return ctrl;
        }

        /// <summary>A knob holding the overlay's UIPoint: the fill ring, the two guide lines and their four end markers.</summary>
        internal static SimpleEleUICtrl Overlay(Vector3 position)
        {
            var knob = new GameObject("knob");
            knob.transform.position = position;
            GameObject point = ChargeJobTests.Child(ChargeJobTests.Child(knob, "Knob"), "UIPoint");
            ChargeJobTests.Child(point, "Canvas").AddComponent<Image>();
            ChargeJobTests.Child(point, "LineX").AddComponent<LineRenderer>();
            ChargeJobTests.Child(point, "LineY").AddComponent<LineRenderer>();
            GameObject markers = ChargeJobTests.Child(point, "Point");
            foreach (string name in new[] { "X_Left", "X_Right", "Y_Up", "Y_Down" }) ChargeJobTests.Child(markers, name);
            return knob.AddComponent<SimpleEleUICtrl>();
        }

        [Fact]
        public void AScopeDrawsTheCircuitsVoltagesAsATrace()
        {
            // Eleven samples in a straight line give ten line segments.
            double[] time = { -50, -40, -30, -20, -10, 0, 10, 20, 30, 40, 50 };
            double[] volts = { -10, -8, -6, -4, -2, 0, 2, 4, 6, 8, 10 };
            // The data is registered under the same id the scope is given, and it is removed at
            // the end so later tests do not see it.
            CircuitManager.singleton.SetOscilloscope("scope-a57", time, volts);
            ShiBoQiCtrl scope = Scope("scope-a57", new Vector3(600, 0, 0));
            Transform focus = scope.transform.Find("Screen/Focus");
            Assert.False(focus.gameObject.activeSelf);
            // Before it is switched on, the focus spot is hidden and drawn at half alpha.
            Assert.Equal(0.5f, focus.GetComponent<SpriteRenderer>().color.a, 4);

            scope.SetSaoMiaoFanWeiRotate(0);
            scope.SetLinkStatus(2, false, true, true);
            scope.PowerClickSwitch(true);
            Lab.Step(7);

            Assert.Equal(10, GL.lines.Count);
            (Vector3 from, Vector3 to, Color color) first = GL.lines[0];
            // The scope stands at x = 600 and both axes scale by 0.0005. Time -50 maps to x =
            // 599.975 and -10 volts to y = -0.005, and the next sample (-40, -8) maps to (599.98,
            // -0.004).
            Assert.Equal(599.975f, first.from.x, 3);
            Assert.Equal(-0.005f, first.from.y, 5);
            Assert.Equal(599.98f, first.to.x, 3);
            Assert.Equal(-0.004f, first.to.y, 5);
            Assert.Equal(new Color(0, 1, 0, 0.5f), first.color);
            Assert.False(focus.gameObject.activeSelf);

            scope.PowerClickSwitch(false);
            Lab.Step();
            Assert.Empty(GL.lines);
            // Switching off clears the trace and cancels the repeating "RepeatGetOsiData" invoke.
            Assert.False(scope.IsInvoking("RepeatGetOsiData"));

            // The supply on both ports with an outer X range draws the one voltage against the other.
            scope.SetSaoMiaoFanWeiRotate(3);
            scope.SetLinkStatus(2, true, true, true);
            scope.PowerClickSwitch(true);
            Lab.Step(7);
            Assert.NotEmpty(GL.lines);
            Assert.False(focus.gameObject.activeSelf);
            CircuitManager.singleton.RemoveOscilloscope("scope-a57");
            ChargeJobTests.Remove(scope);
        }

        [Fact]
        public void TurningAKnobFillsTheRingAndBlinksTheGuideLine()
        {
            SimpleEleUICtrl overlay = Overlay(new Vector3(620, 0, 0));
            // InitPath hides the UIPoint until SetUIActive shows it.
            overlay.InitPath("Knob/");
            Transform point = overlay.transform.Find("Knob/UIPoint");
            Assert.False(point.gameObject.activeSelf);
            // The markers are placed one unit right and one unit up from the point, and the guide
            // lines run from these markers.
            point.Find("Point/X_Right").localPosition = Vector3.right;
            point.Find("Point/Y_Up").localPosition = Vector3.up;

            overlay.SetUIActive(true);
            overlay.SetChange(90, true);
            Image ring = point.Find("Canvas").GetComponent<Image>();
            // The ring fills by the turned angle over a full turn: 90 / 360 = 0.25.
            Assert.Equal(0.25f, ring.fillAmount);
            Assert.True(ring.fillClockwise);
            // Only the X guide line blinks for this change; the Y line is left alone.
            Assert.True(overlay.IsInvoking("BlinkLineX"));
            Assert.False(overlay.IsInvoking("BlinkLineY"));

            Lab.Step();
            GameObject lineX = point.Find("LineX").gameObject;
            // After one step the blinking X line has turned off.
            Assert.False(lineX.activeSelf);
            LineRenderer lineY = point.Find("LineY").GetComponent<LineRenderer>();
            // LineY runs from the Y_Up marker at world (620, 1, 0) down to the knob at (620, 0,
            // 0).
            Lab.Near(new Vector3(620, 1, 0), lineY.GetPosition(0));
            Lab.Near(new Vector3(620, 0, 0), lineY.GetPosition(1));

            Lab.Step(130);
            // After 130 more steps the blink has finished, with the X line left on and its invoke
            // no longer pending.
            Assert.True(lineX.activeSelf);
            Assert.False(overlay.IsInvoking("BlinkLineX"));
            ChargeJobTests.Remove(overlay);
        }
    }
}

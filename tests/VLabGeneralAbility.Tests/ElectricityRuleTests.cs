/*
 * Checks the oscilloscope's knob ranges and converter, when its focus spot shows, what happens
 * with an unknown or microphone-fed scope, how the GL trace drawer scales and clips circuit data,
 * and how the knob overlay guards its input. Scope data is registered under an id with
 * CircuitManager.singleton.SetOscilloscope before the scope is built and removed at the end. Drawn
 * traces are read back from GL.lines.
 */
using System.Linq;
using Nd.Lab.CircuitSDK;
using UnityEngine;
using UnityEngine.UI;
using VLabGeneralAbility.GL_Line;
using Xunit;

namespace VLabGeneralAbility.Tests
{
    /// <summary>The rules, branches and error paths that the electricity jobs (A5) rest on.</summary>
    public partial class ElectricityRuleTests
    {
        /// <summary>
        /// Out-of-range knob values either log an error or return -1, and they leave the focus
        /// scale at 0.04. In-range values return mapped numbers, for example
        /// SetSaoMiaoFanWeiRotate(1) returns 100 and SetSaoMiaoWeiTiaoRotate(150) returns 550.
        /// </summary>
        [Fact]
        public void ScopeKnobsOutOfTheirRangeAreRefusedAndTheConverterMapsAngles()
        {
            ShiBoQiCtrl scope = ElectricityJobTests.Scope("scope-knobs", new Vector3(640, 0, 0));
            Transform focus = scope.transform.Find("Screen/Focus");
            Assert.Equal(0.04f, focus.localScale.x, 5);
            using (var log = new LogCapture())
            {
                scope.SetFocus(400);
                Assert.True(log.Has(LogType.Error, "SetFocus ERROR : 聚焦参数范围错误。正确范围[0,300]"));
                Assert.Equal(-1, scope.SetSaoMiaoWeiTiaoRotate(400));
            }
            // The refused SetFocus(400), outside [0, 300], left the focus scale unchanged.
            Assert.Equal(0.04f, focus.localScale.x, 5);
            Assert.Equal(-1, scope.SetSaoMiaoFanWeiRotate(5));
            Assert.Equal(100, scope.SetSaoMiaoFanWeiRotate(1));
            Assert.Equal(550, scope.SetSaoMiaoWeiTiaoRotate(150));

            Assert.Equal(0.035f, ShiBoQiConverter.ToFocus(300, 0), 5);
            // An x-shift of 150 maps to 0, the screen centre.
            Assert.Equal(0f, ShiBoQiConverter.ToXShift(150));
            Assert.Equal(10, ShiBoQiConverter.GetScanFreq(7, 0));
            Assert.Equal(100, ShiBoQiConverter.ToReduction(2));
            Assert.Equal(1, ShiBoQiConverter.ToReduction(4));
            // A large input of 1000 is clamped to MAX_Y.
            Assert.Equal(ShiBoQiConverter.MAX_Y, ShiBoQiConverter.ConverterY(1000, 1, 0, 1));
            ChargeJobTests.Remove(scope);
        }

        /// <summary>
        /// With power on and no trace drawn, the focus spot shows only while the x-shift keeps it
        /// near the centre. An x-shift of 0 pushes it to MAX_XSHIFT and hides it, and 150 shows it
        /// again.
        /// </summary>
        [Fact]
        public void AScopeWithoutASignalShowsTheFocusSpotOnlyNearTheCentre()
        {
            CircuitManager.singleton.SetOscilloscope("scope-spot", new double[] { 0, 1 }, new double[] { 0, 1 });
            ShiBoQiCtrl scope = ElectricityJobTests.Scope("scope-spot", new Vector3(650, 0, 0));
            Transform focus = scope.transform.Find("Screen/Focus");
            scope.PowerClickSwitch(true);
            Lab.Step(7);
            Assert.True(scope.FocusSwitch);
            Assert.True(focus.gameObject.activeSelf);
            Assert.Empty(GL.lines);

            scope.SetXShift(0);
            Assert.False(focus.gameObject.activeSelf);
            Assert.Equal(ShiBoQiCtrl.MAX_XSHIFT, focus.localPosition.x);
            scope.SetXShift(150);
            Assert.True(focus.gameObject.activeSelf);
            CircuitManager.singleton.RemoveOscilloscope("scope-spot");
            ChargeJobTests.Remove(scope);
        }

        /// <summary>
        /// An id with no registered data logs an error, and RepeatGetOsiData is never scheduled.
        /// </summary>
        [Fact]
        public void AScopeWithAnUnknownIdLogsAndDoesNotPoll()
        {
            ShiBoQiCtrl scope = ElectricityJobTests.Scope("scope-none", new Vector3(660, 0, 0));
            using (var log = new LogCapture())
            {
                scope.PowerClickSwitch(true);
                Assert.True(log.Has(LogType.Error, "Cant GetOscilloscopeData from CircuitEngine, OscId=scope-none"));
            }
            Assert.False(scope.IsInvoking("RepeatGetOsiData"));
            ChargeJobTests.Remove(scope);
        }

        /// <summary>
        /// Three circuit x values give two segments, and their heights come from the microphone
        /// samples scaled by 0.001 at gain 300. For example, sample 5 gives 0.005 and sample 20
        /// gives 0.02. Switching the link status off stops the audio component's invokes.
        /// </summary>
        [Fact]
        public void AScopeOnTheMicrophoneDrawsWhatItHears()
        {
            CircuitManager.singleton.SetOscilloscope("scope-mic", new double[] { -10, 0, 10 }, new double[] { 0, 0, 0 });
            Microphone.Connect("scope-mic", true);
            ShiBoQiCtrl scope = ElectricityJobTests.Scope("scope-mic", new Vector3(670, 0, 0));
            scope.SetToYGain(300);
            scope.SetSaoMiaoFanWeiRotate(0);
            scope.SetLinkStatus(1, false, true, true);
            scope.PowerClickSwitch(true);
            var sound = new float[1024];
            sound[0] = 5;
            sound[1] = 10;
            sound[2] = 20;
            Microphone.Hear("scope-mic", sound);
            Lab.Step(7);

            // The circuit's x array is the time base; the heights are the microphone's, not the circuit's zeros.
            Assert.Equal(2, GL.lines.Count);
            Assert.Equal(0.005f, GL.lines[0].from.y, 5);
            Assert.Equal(0.02f, GL.lines[1].to.y, 5);
            scope.SetLinkStatus(0, false, false, true);
            Assert.False(scope.GetComponent<Nd.Vlab.AudioSdk.AudioComponent>().IsInvoking());
            Microphone.Connect("scope-mic", false);
            CircuitManager.singleton.RemoveOscilloscope("scope-mic");
            ChargeJobTests.Remove(scope);
        }

        /// <summary>
        /// A brightness of 2 is clamped to 1, and a ScreenParam with a zero component becomes (1,
        /// 1). A value of 0.2 lands at 0.2 × 4 × 0.5 = 0.4 from the drawer at x 680, while the
        /// value 5 lies far outside the ±1 border. DebugBorder adds four red lines.
        /// </summary>
        [Fact]
        public void ATraceDrawerScalesTheCircuitsVoltagesAndSkipsPointsOffItsBorder()
        {
            CircuitManager.singleton.SetOscilloscope("gline", new double[] { 0, 0.1, 0.2, 5 }, new double[] { 0, 0.1, 0.2, 0.3 });
            var drawer = new GameObject("gline").AddComponent<GLine>();
            drawer.transform.position = new Vector3(680, 0, 0);
            drawer.OscilloscopeCompId = "gline";
            drawer.Enhance = new Vector3(4, 4, 1);
            drawer.X_Border = drawer.Y_Border = drawer.Z_Border = new Vector2(-1, 1);
            drawer.ScreenParam = new Vector2(0.5f, 0.5f);
            drawer.Brightness = 2;
            drawer.On_Off = true;
            Lab.Step();

            Assert.Equal(1f, drawer.Brightness);
            Assert.Equal(3, GL.lines.Count);
            Assert.Equal(680.4f, GL.lines[2].to.x, 3);
            Assert.Equal(0.4f, GL.lines[2].to.y, 5);

            drawer.ScreenParam = new Vector2(0, 0.5f);
            Assert.Equal(Vector2.one, drawer.ScreenParam);
            drawer.DebugBorder = true;
            Lab.Step();
            Assert.Equal(4, GL.lines.Count(l => l.color == Color.red));
            CircuitManager.singleton.RemoveOscilloscope("gline");
            ChargeJobTests.Remove(drawer);
        }

        /// <summary>
        /// An empty path logs an error. SetChange before SetUIActive leaves the fill at 0, and an
        /// angle outside [0, 360] logs and is ignored. An angle of 180 fills 180 / 360 = 0.5 of the
        /// ring, with the direction set by the second argument, and the BlinkLineY invoke is
        /// started.
        /// </summary>
        [Fact]
        public void TheKnobOverlayRefusesAnEmptyPathAndAnglesOutOfRange()
        {
            SimpleEleUICtrl overlay = ElectricityJobTests.Overlay(new Vector3(690, 0, 0));
            Image ring = overlay.transform.Find("Knob/UIPoint/Canvas").GetComponent<Image>();
            using (var log = new LogCapture())
            {
                overlay.InitPath("");
                Assert.True(log.Has(LogType.Error, "InitPath ERROR : UIPoint挂载路径设置为空"));
                overlay.InitPath("Knob/");
                overlay.SetChange(90, true);
                Assert.Equal(0f, ring.fillAmount);
                overlay.SetUIActive(true);
                overlay.SetChange(400, false);
                Assert.True(log.Has(LogType.Error, "SetChange ERROR : 旋转角度请设置为[0,360]"));
            }
            Assert.Equal(0f, ring.fillAmount);
            overlay.SetChange(180, false);
            Assert.Equal(0.5f, ring.fillAmount);
            Assert.False(ring.fillClockwise);
            Assert.True(overlay.IsInvoking("BlinkLineY"));
            ChargeJobTests.Remove(overlay);
        }
    }
}

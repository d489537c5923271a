/*
 * Checks how field lines, hair sheets, wire line layouts, wire currents, needles and energy meters
 * respond to lab settings, simulated time and bad input. Each test builds its own scene at its own
 * x coordinate (570 to 590, 524, 534 to 536, 544) so objects from different tests stay apart.
 * Tests that change a lab setting read the old value first and put it back in a finally block,
 * which also removes any charge or magnet the test added. Time moves only through Lab.Step, so
 * every assertion compares state after a fixed number of steps. Scene objects are removed last
 * with ChargeJobTests.Remove.
 */
using System.Collections.Generic;
using System.Linq;
using Nd.Vlab.ElectrofieldEngine;
using UnityEngine;
using VLMagneticEngine;
using Xunit;
using static VLabGeneralAbility.Tests.ElectricityJobTests;

namespace VLabGeneralAbility.Tests
{
    public partial class ElectricityRuleTests
    {
        /// <summary>
        /// Two start points are drawn: the first sits exactly on the charge and the second 0.1
        /// above it. The test expects the first line to stay hidden and the second to carry 20
        /// positions with five arrows spaced 0.33 apart, as set by SetDistance.
        /// </summary>
        [Fact]
        public void AFieldLineWithoutADirectionIsSkippedAndArrowsAreSpacedAlongTheOthers()
        {
            // The setting is saved before being forced on so the finally block can restore it.
            object shown = Lab.Settings.GetValue("XianShiDianChangXian");
            Lab.Settings.SetValue("XianShiDianChangXian", true);
            int charge = ElectricfieldEngine.Instance.AddCharge(new Vector3(570, 0, 0), 1e-9f);
            ElectricLineCtrl plate = FieldLines("arrow plate", new Vector3(570, 0, 0));
            try
            {
                plate.SetDistance(0.33f);
                plate.DrawElectrofield(new List<Vector3> { new Vector3(570, 0, 0), new Vector3(570, 0.1f, 0) }, 20, 0.1f);
                Transform lines = plate.transform.Find("Lines");
                Assert.False(lines.Find("line0").gameObject.activeSelf);
                LineRenderer drawn = lines.Find("line1").GetComponent<LineRenderer>();
                Assert.True(drawn.gameObject.activeSelf);
                Assert.Equal(20, drawn.positionCount);
                // GetComponentsInChildren also returns the line's own LineRenderer, so it is
                // filtered out to leave only the arrow children.
                Transform[] arrows = drawn.GetComponentsInChildren<LineRenderer>().Where(a => a != drawn).Select(a => a.transform).ToArray();
                Assert.Equal(5, arrows.Length);
                // Spacing trace: the line starts at y 0.1, so the first arrow sits at 0.1 + 0.33 =
                // 0.43 and the fifth at 0.43 + 4 × 0.33 = 1.75.
                Lab.Near(new Vector3(570, 0.43f, 0), arrows[0].position);
                Lab.Near(new Vector3(570, 1.75f, 0), arrows[4].position);
            }
            finally
            {
                Lab.Settings.SetValue("XianShiDianChangXian", shown);
                ElectricfieldEngine.Instance.RemoveCharge(charge);
            }
            ChargeJobTests.Remove(plate);
        }

        /// <summary>
        /// Electric lines use Hide/Show index 0 and magnetic lines index 1. A local hide survives
        /// the setting being toggled, Show cannot override a setting that is off, and lines drawn
        /// while their setting is off appear only once it turns on.
        /// </summary>
        [Fact]
        public void FieldLinesKeepALocalHideAndWaitForTheirSettingToDraw()
        {
            object electric = Lab.Settings.GetValue("XianShiDianChangXian"), magnetic = Lab.Settings.GetValue("XianShiCiGanXian");
            Lab.Settings.SetValue("XianShiDianChangXian", true);
            Lab.Settings.SetValue("XianShiCiGanXian", false);
            int charge = ElectricfieldEngine.Instance.AddCharge(new Vector3(575, 0, 0), 1e-9f);
            // The magnet's poles sit 0.05 above and below the bar's position at x 578, with the
            // electric charge 3 units away at 575.
            int magnet = MagneticEngine.Instance.AddMagnet(new Vector3(578, 0.05f, 0), new Vector3(578, -0.05f, 0), 1f);
            ElectricLineCtrl plate = FieldLines("hide plate", new Vector3(575, 0, 0));
            ElectricLineCtrl bar = FieldLines("hide bar", new Vector3(578, 0, 0));
            try
            {
                plate.DrawElectrofield(new List<Vector3> { new Vector3(575, 0.1f, 0) }, 20, 0.1f);
                LineRenderer line = plate.transform.Find("Lines/line0").GetComponent<LineRenderer>();
                // Hiding and then toggling the setting off and on again must leave the line
                // hidden, because the hide is held locally.
                plate.Hide(0);
                Lab.Settings.SetValue("XianShiDianChangXian", false);
                Lab.Settings.SetValue("XianShiDianChangXian", true);
                Assert.False(line.gameObject.activeSelf);
                plate.Show(0);
                Assert.True(line.gameObject.activeSelf);

                // With the setting off, Show alone is not enough to make the line visible.
                Lab.Settings.SetValue("XianShiDianChangXian", false);
                plate.Show(0);
                Assert.False(line.gameObject.activeSelf);
                // A redraw made while the setting is off is kept hidden until the setting turns
                // on.
                plate.DrawElectrofield(new List<Vector3> { new Vector3(575, 0, 0.1f) }, 20, 0.1f);
                Assert.False(line.gameObject.activeSelf);
                Lab.Settings.SetValue("XianShiDianChangXian", true);
                Assert.True(line.gameObject.activeSelf);
                // The start (575, 0, 0.1) reads back as (0, 0, 0.1), so line positions are stored
                // relative to the plate at (575, 0, 0).
                Lab.Near(new Vector3(0, 0, 0.1f), line.GetPosition(0));

                // While the magnetic setting is off, no line child is created at all; line0
                // appears only after the setting is switched on.
                bar.DrawMagneticfield(new List<Vector3> { new Vector3(578.1f, 0, 0) }, 100, 0.01f);
                Transform poles = bar.transform.Find("Lines");
                Assert.Equal(0, poles.childCount);
                Lab.Settings.SetValue("XianShiCiGanXian", true);
                Assert.True(poles.Find("line0").gameObject.activeSelf);
                bar.Hide(1);
                Assert.False(poles.Find("line0").gameObject.activeSelf);
            }
            finally
            {
                Lab.Settings.SetValue("XianShiDianChangXian", electric);
                Lab.Settings.SetValue("XianShiCiGanXian", magnetic);
                ElectricfieldEngine.Instance.RemoveCharge(charge);
                MagneticEngine.Instance.RemoveMagnet(magnet);
            }
            ChargeJobTests.Remove(plate, bar);
        }

        /// <summary>
        /// The hair sheets keep turning for some time after the charge is gone. Only Stop freezes
        /// the rotation arrays, and after that further steps leave them unchanged.
        /// </summary>
        [Fact]
        public void StoppedHairsHoldTheirTurnOnceTheFieldIsGone()
        {
            int charge = ElectricfieldEngine.Instance.AddCharge(new Vector3(585, 0, 0), 1e-9f);
            ElectricLineCtrl plate = FieldLines("hair plate", new Vector3(585, 0, 0));
            MeshRenderer first = Sheet(plate.gameObject, "Hairs1", new Vector3(0.5f, 0, 0.5f), 0.1f);
            MeshRenderer second = Sheet(plate.gameObject, "Hairs2", new Vector3(-0.5f, 0, 0.5f), 0.1f);
            plate.InitTouPiXie("Hairs1", "Hairs2");
            // Gathers both rotation arrays of both sheets, in a fixed order, so two snapshots can
            // be compared element by element.
            Vector4[] Turns() => new[] { first, second }.SelectMany(r => r.material.GetVectorArray("_PointsRota").Concat(r.material.GetVectorArray("_PointsRota02"))).ToArray();
            try
            {
                Lab.Step(100);
            }
            finally
            {
                // The charge is removed straight after the first 100 steps, so every later step
                // runs with no field present.
                ElectricfieldEngine.Instance.RemoveCharge(charge);
            }
            Vector4[] turning = Turns();
            Assert.Equal(4000, turning.Length);
            Lab.Step(20);
            // Twenty more steps with no field must still change the turns.
            Assert.NotEqual(turning, Turns());

            // After Stop, a snapshot taken now must match one taken 20 steps later.
            plate.Stop();
            Vector4[] held = Turns();
            Lab.Step(20);
            Assert.Equal(held, Turns());
            ChargeJobTests.Remove(plate);
        }

        /// <summary>
        /// After Init(0.01, 0.03), the first layout creates nine skinned line renderers. A wider
        /// spacing of 0.015 deactivates four of them instead of making new ones. Line orientation
        /// and blend weight are read from the renderers found at exact local positions.
        /// </summary>
        [Fact]
        public void WireFieldLinesAreLaidOutAgainOnlyWhenTheSpacingChanges()
        {
            var coil = new GameObject("coil");
            coil.transform.position = new Vector3(590, 0, 0);
            var layout = coil.AddComponent<LorentzForce>();
            layout.Init(0.01f, 0.03f);
            // Single throws if no active renderer, or more than one, sits at exactly that local
            // position, so a wrong layout fails the test here.
            SkinnedMeshRenderer At(Vector3 p) => coil.GetComponentsInChildren<SkinnedMeshRenderer>().Single(s => s.transform.localPosition == p);

            layout.UpdateLineLayout(0);
            Assert.Equal(9, coil.GetComponentsInChildren<SkinnedMeshRenderer>().Length);
            layout.SetLineOutWard(false);
            layout.UpdateLineLayout(0.01f);
            // After SetLineOutWard(false), the line at local (0.01, 0, 0) must point along +x.
            Lab.Near(Vector3.right, At(new Vector3(0.01f, 0, 0)).transform.right);

            layout.UpdateLineLayout(0.015f);
            // Without the true argument, GetComponentsInChildren counts only active renderers: 5
            // active out of 9 in total.
            Assert.Equal(5, coil.GetComponentsInChildren<SkinnedMeshRenderer>().Length);
            Assert.Equal(9, coil.GetComponentsInChildren<SkinnedMeshRenderer>(true).Length);
            SkinnedMeshRenderer bent = At(new Vector3(0, 0.015f, 0));
            Lab.Near(Vector3.down, bent.transform.right);
            // The line above the centre at spacing 0.015 points down and carries a blend shape
            // weight of 25.
            Assert.Equal(25f, bent.GetBlendShapeWeight(0), 4);
            ChargeJobTests.Remove(coil.transform);
        }

        /// <summary>
        /// A bad path only logs an error. With a tiling of 2, the core's texture scale is expected
        /// to be (6, 1). The current's _Switch and the moving offset both need a non-zero direction
        /// and the XianShiDaoXianDianLiu setting on.
        /// </summary>
        [Fact]
        public void AWireCurrentNeedsItsPathAFlowAndItsSetting()
        {
            object shown = Lab.Settings.GetValue("XianShiDaoXianDianLiu");
            Lab.Settings.SetValue("XianShiDaoXianDianLiu", false);
            var wire = new GameObject("current wire 2");
            wire.transform.position = new Vector3(524, 0, 0);
            MeshRenderer core = ChargeJobTests.Child(wire, "Core").AddComponent<MeshRenderer>();
            var current = wire.AddComponent<ELineCurrentCtrl>();
            try
            {
                using (var log = new LogCapture())
                {
                    current.InitPath("Nope");
                    Assert.True(log.Has(LogType.Error, "InitPath ERROR : 找不到目标路径"));
                }
                current.SetMatTilling(2);
                current.InitPath("Core");
                current.SetCurrentDir(1);
                Material mat = core.material;
                // The direction is already set, but _Switch stays 0 and the offset stays zero
                // because the setting is off.
                Assert.Equal(0f, mat.GetFloat("_Switch"));
                Assert.Equal(new Vector2(6, 1), mat.mainTextureScale);
                Lab.Step(10);
                Assert.Equal(Vector2.zero, mat.mainTextureOffset);

                Lab.Settings.SetValue("XianShiDaoXianDianLiu", true);
                Assert.Equal(1f, mat.GetFloat("_Switch"));
                Lab.Step(10);
                // Ten steps with the setting on move the offset to 0.2 in x, which is 0.02 per
                // step.
                Assert.Equal(0.2f, mat.mainTextureOffset.x, 4);
                current.SetCurrentDir(0);
                Assert.Equal(0f, mat.GetFloat("_Switch"));
            }
            finally
            {
                Lab.Settings.SetValue("XianShiDaoXianDianLiu", shown);
            }
            ChargeJobTests.Remove(wire.transform);
        }

        /// <summary>
        /// PointerRotation with limits -60 and 60 swings 3 degrees past its target in the direction
        /// of travel and then settles. A reading beyond the scale settles at the limit, and
        /// repeating the current reading does not move the needle.
        /// </summary>
        [Fact]
        public void ANeedleOvershootsTheWayItMovesAndSettlesWithinItsScale()
        {
            var meter = new GameObject("needle meter 2");
            meter.transform.position = new Vector3(534, 0, 0);
            Transform needle = ChargeJobTests.Child(meter, "needle").transform;
            var pointer = meter.AddComponent<PointerRotation>();
            pointer.Init(meter, "needle", -60, 60, 2, 0.5f);
            List<float> Swing(float reading)
            {
                pointer.PointerRotate(reading);
                var angles = new List<float>();
                for (int i = 0; i < 75; i++)
                {
                    Lab.Step();
                    // DeltaAngle turns the 0 to 360 Euler z into a signed angle, so -20 reads as
                    // -20 rather than 340.
                    angles.Add(Mathf.DeltaAngle(0, needle.localEulerAngles.z));
                }
                return angles;
            }

            // The reading 100 lies beyond the 60 limit, so the needle peaks at 63 and ends at 60.
            List<float> over = Swing(100);
            Assert.Equal(63f, over.Max(), 3);
            Assert.Equal(60f, over.Last(), 3);
            // Moving down to -20, the needle dips to -23 and ends at -20.
            List<float> back = Swing(-20);
            Assert.Equal(-23f, back.Min(), 3);
            Assert.Equal(-20f, back.Last(), 3);
            List<float> same = Swing(-20);
            Assert.All(same, a => Assert.Equal(-20f, a, 3));

            var compass = new GameObject("tilted compass");
            compass.transform.position = new Vector3(536, 0, 0);
            compass.transform.rotation = Quaternion.Euler(20, 0, 10);
            var swing = compass.AddComponent<XiaoCiZhenPointerRotation>();
            swing.Init(compass);
            swing.SetRotateAngle(30);
            Lab.Step(25);
            // On the compass tilted by (20, 0, 10), the x tilt is replaced while the z tilt of 10
            // is kept, giving exactly Euler(0, 0, 10) × Euler(90, 0, 30).
            Assert.Equal(0f, Quaternion.Angle(Quaternion.Euler(0, 0, 10) * Quaternion.Euler(90, 0, 30), compass.transform.rotation));
            ChargeJobTests.Remove(meter.transform, compass.transform);
        }

        /// <summary>
        /// The disc ignores its power while IsPowerOn is false. The digit wheel turns -0.036
        /// degrees for a step at power 3.6e6, does not turn back for negative power, and stops once
        /// switched off.
        /// </summary>
        [Fact]
        public void EnergyMetersStandStillWithoutPowerOrWhenSwitchedOff()
        {
            var meter = new GameObject("energy meter 2");
            meter.transform.position = new Vector3(544, 0, 0);
            Transform disc = ChargeJobTests.Child(meter, "disc").transform, wheel = ChargeJobTests.Child(meter, "wheel").transform;
            var turning = meter.AddComponent<DianDuBiaoZhuanPanCtrl>();
            turning.Init(disc);
            turning.Power = 1000;
            turning.IsPowerOn = false;
            var reading = meter.AddComponent<ShuZiHuanCtrl>();
            reading.Init(wheel);
            reading.Power = 3.6e6f;
            Lab.Step(1, 1f);
            // Quaternion == compares within Unity's tolerance, so any real turn of the disc fails
            // this check.
            Assert.True(Quaternion.identity == disc.localRotation);
            Assert.Equal(-0.036f, Mathf.DeltaAngle(0, wheel.localEulerAngles.y), 4);

            // Negative power leaves the wheel at -0.036 instead of turning it back.
            reading.Power = -3.6e6f;
            Lab.Step(1, 1f);
            Assert.Equal(-0.036f, Mathf.DeltaAngle(0, wheel.localEulerAngles.y), 4);
            reading.Power = 3.6e6f;
            // With the power still positive but switched off, the wheel does not advance.
            reading.IsPowerOn = false;
            Lab.Step(1, 1f);
            Assert.Equal(-0.036f, Mathf.DeltaAngle(0, wheel.localEulerAngles.y), 4);
            ChargeJobTests.Remove(meter.transform);
        }
    }
}

/*
 * Checks the electric and magnetic displays: lines drawn through the electric and magnetic
 * engines' fields, hairs turned along a charge's field, the field-line layout around a wire, a
 * scrolling current texture, swinging meter needles, and an energy meter's disc, number wheel and
 * lamp. Each check places its objects at its own x and reads the results back from LineRenderers,
 * materials and transforms. It compares them with numbers worked out from its inputs. Display
 * settings in Lab.Settings, and the charge and magnet added to the engine singletons, are restored
 * or removed in finally blocks.
 */
using System.Collections.Generic;
using System.Linq;
using Autofac;
using Nd.Vlab.ElectrofieldEngine;
using RalvoRo.LabFramework;
using UnityEngine;
using VLMagneticEngine;
using Xunit;

namespace VLabGeneralAbility.Tests
{
    public partial class ElectricityJobTests
    {
        /// <summary>A field-line drawer at the position, initialised as a lab scene does.</summary>
        internal static ElectricLineCtrl FieldLines(string name, Vector3 position)
        {
            var go = new GameObject(name);
            go.transform.position = position;
            var lines = go.AddComponent<ElectricLineCtrl>();
            lines.Init(0.002f, 0.01f);
            return lines;
        }

        /// <summary>A drawn child mesh (the 1x1x1 box) at the local position and scale.</summary>
        internal static MeshRenderer Sheet(GameObject parent, string name, Vector3 localPosition, float scale)
        {
            GameObject sheet = ChargeJobTests.Child(parent, name);
            sheet.transform.localPosition = localPosition;
            sheet.transform.localScale = Vector3.one * scale;
            sheet.AddComponent<MeshFilter>().sharedMesh = ChemistryJobTests.Box();
            return sheet.AddComponent<MeshRenderer>();
        }

        [Fact]
        public void FieldLinesHairsAndWireFieldLinesFollowTheirFields()
        {
            // The setting's value is kept so the finally block can put it back.
            object shown = Lab.Settings.GetValue("XianShiDianChangXian");
            Lab.Settings.SetValue("XianShiDianChangXian", true);
            // The ids the engines return are kept so the charge and magnet can be removed in
            // finally.
            int charge = ElectricfieldEngine.Instance.AddCharge(new Vector3(550, 0, 0), 1e-9f);
            int magnet = MagneticEngine.Instance.AddMagnet(new Vector3(560, 0.05f, 0), new Vector3(560, -0.05f, 0), 1f);
            ElectricLineCtrl plate = FieldLines("plate", new Vector3(550, 0, 0));
            ElectricLineCtrl bar = FieldLines("bar", new Vector3(560, 0, 0));
            var told = new List<object>();
            plate.SetOnXSDCXChange(told.Add);
            try
            {
                // The line starts 0.1 above the charge and takes 20 points 0.1 apart, straight up
                // and away from the positive charge. So it ends at 0.1 + 19 × 0.1 = 2 in the
                // drawer's local space, as the drawer sits on the charge.
                plate.DrawElectrofield(new List<Vector3> { new Vector3(550, 0.1f, 0) }, 20, 0.1f);
                LineRenderer line = plate.transform.Find("Lines/line0").GetComponent<LineRenderer>();
                Assert.True(line.gameObject.activeSelf);
                Assert.Equal(20, line.positionCount);
                Lab.Near(new Vector3(0, 0.1f, 0), line.GetPosition(0));
                Lab.Near(new Vector3(0, 2f, 0), line.GetPosition(19));
                // Every other LineRenderer under the line is an arrow, and each must point up
                // along the field.
                LineRenderer[] arrows = line.GetComponentsInChildren<LineRenderer>().Where(a => a != line).ToArray();
                Assert.NotEmpty(arrows);
                Assert.All(arrows, a => Lab.Near(Vector3.up, a.transform.forward));

                // Turning the setting off and on hides and shows the line. The handler given to
                // SetOnXSDCXChange receives each new value: false, then true.
                Lab.Settings.SetValue("XianShiDianChangXian", false);
                Assert.False(line.gameObject.activeSelf);
                Lab.Settings.SetValue("XianShiDianChangXian", true);
                Assert.True(line.gameObject.activeSelf);
                Assert.Equal(new object[] { false, true }, told);

                // The line starts 0.1 beside the magnet with up to 100 steps of 0.01. It is
                // expected to stop early, after 10 to 99 points, within one step of the lower pole
                // at local (0, -0.05, 0).
                bar.DrawMagneticfield(new List<Vector3> { new Vector3(560.1f, 0, 0) }, 100, 0.01f);
                LineRenderer loop = bar.transform.Find("Lines/line0").GetComponent<LineRenderer>();
                Assert.InRange(loop.positionCount, 10, 99);
                Assert.True(Vector3.Distance(new Vector3(0, -0.05f, 0), loop.GetPosition(loop.positionCount - 1)) <= 0.01f);

                // A sheet 0.1 across, centred 0.5 along x and z from the charge and level with it,
                // so its spots have no y offset.
                MeshRenderer hairs = Sheet(plate.gameObject, "Hairs", new Vector3(0.5f, 0, 0.5f), 0.1f);
                plate.InitTouPiXie(new List<string> { "Hairs" });
                Lab.Step(600);
                // The shader arrays hold one spot and one turn per hair, 1000 in all.
                Vector4[] spots = hairs.material.GetVectorArray("_Points"), turns = hairs.material.GetVectorArray("_PointsRota");
                Assert.Equal(1000, turns.Length);
                for (int i = 0; i < turns.Length; i++)
                {
                    // The field of the charge at the hair's spot, as dz / dx.
                    float along = (0.45f + 0.1f * spots[i].z) / (0.45f + 0.1f * spots[i].x);
                    Assert.InRange(turns[i].x, along - 0.01f, along + 0.01f);
                }
            }
            finally
            {
                // Runs even if an assertion failed, so the setting and both engines are left as
                // found.
                Lab.Settings.SetValue("XianShiDianChangXian", shown);
                ElectricfieldEngine.Instance.RemoveCharge(charge);
                MagneticEngine.Instance.RemoveMagnet(magnet);
            }

            var wire = new GameObject("wire");
            wire.transform.position = new Vector3(580, 0, 0);
            var layout = wire.AddComponent<LorentzForce>();
            layout.Init(0.1f, 0.3f);
            layout.UpdateLineLayout(0.1f);
            SkinnedMeshRenderer[] fieldLines = wire.GetComponentsInChildren<SkinnedMeshRenderer>();
            // The layout is expected to make 21 field-line renderers under the wire.
            Assert.Equal(21, fieldLines.Length);
            // Finds a line by its exact local position; Single throws if none or more than one
            // sits there.
            SkinnedMeshRenderer At(Vector3 p) => fieldLines.Single(s => s.transform.localPosition == p);
            // The lines at the centre and at (0.1, 0, 0) keep blend shape weight 0. The one 0.2
            // below takes 50, with its right axis turned to point down.
            Assert.Equal(0f, At(Vector3.zero).GetBlendShapeWeight(0));
            Assert.Equal(0f, At(new Vector3(0.1f, 0, 0)).GetBlendShapeWeight(0));
            Assert.Equal(50f, At(new Vector3(0, -0.2f, 0)).GetBlendShapeWeight(0), 4);
            Lab.Near(Vector3.down, At(new Vector3(0, -0.2f, 0)).transform.right);
            ChargeJobTests.Remove(plate, bar, wire.transform);
        }

        [Fact]
        public void CurrentScrollsAlongAWireWhileItsSettingIsOn()
        {
            object shown = Lab.Settings.GetValue("XianShiDaoXianDianLiu");
            Lab.Settings.SetValue("XianShiDaoXianDianLiu", true);
            var wire = new GameObject("current wire");
            wire.transform.position = new Vector3(520, 0, 0);
            MeshRenderer renderer = wire.AddComponent<MeshRenderer>();
            var current = wire.AddComponent<ELineCurrentCtrl>();
            try
            {
                current.InitPath(null);
                current.SetCurrentDir(2);
                Material mat = renderer.material;
                // With the setting on and a direction set, _Switch reads 1 and the texture repeats
                // 3 times along x.
                Assert.Equal(1f, mat.GetFloat("_Switch"));
                Assert.Equal(new Vector2(3, 1), mat.mainTextureScale);
                Lab.Step(25);
                // After 25 steps the x offset has reached 1 to four places, while y holds at 0.6.
                Assert.Equal(1f, mat.mainTextureOffset.x, 4);
                Assert.Equal(0.6f, mat.mainTextureOffset.y);
                // SetMatTilling(2) doubles the repeat along x, from 3 to 6.
                current.SetMatTilling(2);
                Assert.Equal(new Vector2(6, 1), mat.mainTextureScale);

                // Switching the setting off sets _Switch to 0 and stops the scroll: ten more steps
                // leave the offset at 1.
                Lab.Settings.SetValue("XianShiDaoXianDianLiu", false);
                Assert.Equal(0f, mat.GetFloat("_Switch"));
                Lab.Step(10);
                Assert.Equal(1f, mat.mainTextureOffset.x, 4);
            }
            finally
            {
                Lab.Settings.SetValue("XianShiDaoXianDianLiu", shown);
            }
            ChargeJobTests.Remove(wire.transform);
        }

        [Fact]
        public void MeterNeedlesSwingToTheirReading()
        {
            var meter = new GameObject("needle meter");
            meter.transform.position = new Vector3(530, 0, 0);
            GameObject needle = ChargeJobTests.Child(meter, "needle");
            var pointer = meter.AddComponent<PointerRotation>();
            pointer.Init(meter, "needle", -60, 60, 1, 0.5f);
            // Swinging to 30, the needle's local y is expected to overshoot to 33, a tenth past
            // the target, and settle on 30 within 75 frames.
            pointer.PointerRotate(30);
            var angles = new List<float>();
            for (int i = 0; i < 75; i++)
            {
                Lab.Step();
                angles.Add(needle.transform.localEulerAngles.y);
            }
            Assert.Equal(33f, angles.Max(), 3);
            Assert.Equal(30f, angles.Last(), 3);

            var compass = new GameObject("compass needle");
            compass.transform.position = new Vector3(532, 0, 0);
            var swing = compass.AddComponent<XiaoCiZhenPointerRotation>();
            swing.Init(compass);
            swing.SetRotateAngle(30);
            Lab.Step(25);
            // After 25 steps the compass must be at Euler(90, 0, 30): the set angle appears as a
            // turn about z on a 90° tilt about x.
            Assert.Equal(0f, Quaternion.Angle(Quaternion.Euler(90, 0, 30), compass.transform.rotation));
            ChargeJobTests.Remove(meter.transform, compass.transform);
        }

        [Fact]
        public void TheEnergyMeterTurnsWithPowerAndItsLampTakesItsColour()
        {
            var meter = new GameObject("energy meter");
            meter.transform.position = new Vector3(540, 0, 0);
            GameObject disc = ChargeJobTests.Child(meter, "disc"), wheel = ChargeJobTests.Child(meter, "wheel");
            GameObject lamp = ChargeJobTests.Child(meter, "lamp");
            lamp.AddComponent<MeshRenderer>();
            var turning = meter.AddComponent<DianDuBiaoZhuanPanCtrl>();
            turning.Init(disc.transform);
            turning.Power = 1000;
            var reading = meter.AddComponent<ShuZiHuanCtrl>();
            reading.Init(wheel.transform);
            reading.Power = 3.6e6f;
            var light = meter.AddComponent<ZhiShiDengDisplay>();
            light.Init(lamp.transform);
            light.SetColor(Color.red);

            // One step of 1 s at 1000 W is 1000 J. A disc turn of -72° is 72° per kJ: 5 kJ a turn,
            // or 720 turns per kWh.
            Lab.Step(1, 1f);
            Assert.True(Quaternion.Euler(0, -72, 0) == disc.transform.localRotation, disc.transform.localEulerAngles.ToString());
            // 3.6e6 W for 1 s is 3.6 MJ, one kWh, and should turn the wheel by -0.036°. DeltaAngle
            // reads the 359.964 from localEulerAngles as -0.036.
            Assert.Equal(-0.036f, Mathf.DeltaAngle(0, wheel.transform.localEulerAngles.y), 4);
            // SetColor is expected to drive the lamp material's emission colour.
            Assert.Equal(Color.red, lamp.GetComponent<MeshRenderer>().material.GetColor("_EmissionColor"));
            ChargeJobTests.Remove(meter.transform);
        }
    }
}

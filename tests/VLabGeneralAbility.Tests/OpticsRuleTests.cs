/*
 * Unit checks for the optics code: reflection and refraction maths, the refractive index table, a
 * white and a yellow beam crossing tilted glass to a screen, range limits on body and beam
 * settings, a blocking collider, line and label clean-up, polarizer dimming and projector spot
 * bounds. Most tests build bodies and beams with the Body and Beam helpers imported from
 * OpticsJobTests, run one frame with Lab.Step, and read the LineRenderer children the beams
 * create. They then pass the objects they made to ChargeJobTests.Remove so later tests do not meet
 * them.
 */
using System.Linq;
using RalvoRo.LabEvent;
using TMPro;
using UnityEngine;
using VLabGeneralAbility.LitComp;
using Xunit;
using static VLabGeneralAbility.Tests.OpticsJobTests;

namespace VLabGeneralAbility.Tests
{
    /// <summary>The rules, branches and error paths that the optics jobs rest on.</summary>
    public partial class OpticsRuleTests
    {
        [Fact]
        public void RaysReflectAndRefractByTheIndicesOfTheirMedium()
        {
            // Mirror formula d − 2(d·n)n: (1,−1,0) − 2·(−1)·(0,1,0) gives (1,1,0).
            Lab.Near(new Vector3(1, 1, 0), LitUtils.CalculateReflect(new Vector3(1, -1, 0), Vector3.up));
            Vector3 direction = Vector3.zero;
            float angle = 0;
            // A ray straight along the normal passes through at ratio 0.667 with a refraction
            // angle of 0, since sin 0 stays 0 whatever the ratio.
            Assert.True(LitUtils.Refract(Vector3.down, Vector3.up, 0.667f, ref direction, ref angle));
            Assert.Equal(0f, angle);
            Vector3 slant = new Vector3(Mathf.Sin(60 * Mathf.Deg2Rad), -Mathf.Cos(60 * Mathf.Deg2Rad), 0);
            // At 60° from the normal with ratio 1.5, Snell's law would need sin = 0.866 × 1.5 ≈
            // 1.30, which is above 1, so Refract returns false and writes −1 into the angle.
            Assert.False(LitUtils.Refract(slant, Vector3.up, 1.5f, ref direction, ref angle));
            Assert.Equal(-1f, angle);

            // Indices are looked up by medium and colour; the cast value 99 gives −1 instead of an
            // index or an exception.
            var indices = LitEngineManager.Instance;
            Assert.Equal(1.625f, indices.GetRefraction(LitUtils.MediumType.Glass, LitUtils.LitColorType.RED));
            Assert.Equal(2.109f, indices.GetRefraction(LitUtils.MediumType.SanLingJing, LitUtils.LitColorType.PURPLE));
            Assert.Equal(1.333f, indices.GetRefraction(LitUtils.MediumType.Water, LitUtils.LitColorType.YELLOW));
            Assert.Equal(-1f, indices.GetRefraction((LitUtils.MediumType)99, LitUtils.LitColorType.RED));
        }

        [Fact]
        public void WhiteLightTakesTheYellowPathThroughGlassToTheScreen()
        {
            var glass = Body<ReLitObj>("glass", new Vector3(330, 0, 0));
            glass.transform.rotation = Quaternion.Euler(0, 20, 0);
            var screen = Body<ReLitObj>("screen", new Vector3(330, 0, 3), 0f, 0f);
            screen.gameObject.layer = LayerMask.NameToLayer("Screen");
            // Both beams start at the same point and are aimed the same way, so any difference in
            // their paths could only come from their colour type.
            var white = Beam<SingleColorLit>("white", new Vector3(330, 0, -2));
            white.Init(Color.white, LitUtils.LitColorType.WHITE);
            var yellow = Beam<SingleColorLit>("yellow", new Vector3(330, 0, -2));
            yellow.Init(Color.yellow, LitUtils.LitColorType.YELLOW);
            foreach (SingleColorLit lamp in new[] { white, yellow })
            {
                lamp.SetLitRay(Vector3.zero, Vector3.forward);
                lamp.SetOnOff(true);
            }
            Lab.Step();

            Vector3[][] paths = yellow.GetComponentsInChildren<LineRenderer>().Select(l => Points(l.transform)).ToArray();
            // The yellow beam yields six segments, and white must yield the very same point lists,
            // so white light follows the yellow path.
            Assert.Equal(6, paths.Length);
            Assert.Equal(paths, white.GetComponentsInChildren<LineRenderer>().Select(l => Points(l.transform)));
            Projector spot = GameObject.Find("whiteSpots").GetComponentsInChildren<Projector>()[5];
            Assert.True(spot.gameObject.activeSelf);
            Assert.Equal(2.5f, spot.transform.position.z, 3);
            // Spots sit under holders named after each beam plus "Spots", so both holders are
            // removed along with the bodies and beams.
            ChargeJobTests.Remove(glass, screen, white, yellow, spot.transform.parent, GameObject.Find("yellowSpots").transform);
        }

        [Fact]
        public void BodiesAndBeamSettingsAreKeptInTheirRanges()
        {
            var glass = new GameObject("glass").AddComponent<ReLitObj>();
            // Init refuses a body with no MeshFilter; given one, it succeeds and ReflectPercent
            // reads 0.99 afterwards.
            Assert.False(glass.Init(0.5f, 0.5f, null));
            Assert.True(glass.Init(2f, 0.5f, glass.gameObject.AddComponent<MeshFilter>()));
            Assert.Equal(0.99f, glass.ReflectPercent);

            var laser = Beam<LaserLit>("laser", new Vector3(340, 0, 0));
            // The assert expects the values 50 and 0 passed here to come back as 10 and 0.001.
            laser.Init(Color.red, Color.white, Color.white, 50f, 0f);
            Assert.Equal((10f, 0.001f), (laser.Max_IncidentR, laser.Max_ReflectR));
            ChargeJobTests.Remove(glass, laser);
        }

        [Fact]
        public void AMechanicColliderStopsTheBeam()
        {
            var wall = ChargeJobTests.Box("MechanicCollider", new Vector3(342, 0, 1));
            var laser = Beam<LaserLit>("laser", new Vector3(342, 0, -2));
            laser.Init(Color.red);
            laser.SetLitRay(Vector3.zero, Vector3.forward);
            laser.SetOnOff(true);
            Lab.Step();
            // The first segment ends at z = 0.5, short of the box centre at z = 1, instead of
            // running on past it.
            Lab.Near(new Vector3(342, 0, 0.5f), Points(laser.transform.Find("LaserLitLine_0")).Last());
            ChargeJobTests.Remove(wall.transform, laser);
        }

        [Fact]
        public void SwitchingOffClearsTheLinesAndTheAngleSettingHidesLabels()
        {
            var eye = Lab.MainCamera();
            var glass = Body<ReLitObj>("glass", new Vector3(344, 0, 0));
            glass.transform.rotation = Quaternion.Euler(0, 30, 0);
            var laser = Beam<LaserLit>("laser", new Vector3(344, 0, -2));
            laser.Init(Color.red);
            laser.SetLitRay(Vector3.zero, Vector3.forward);
            laser.SetOnOff(true);
            try
            {
                // With angle display off, the line still draws but no TextMeshProUGUI label is
                // made.
                LabMsg.Send("DisplayAngle", false);
                Lab.Step();
                Assert.True(laser.transform.Find("LaserLitLine_0").gameObject.activeSelf);
                Assert.Empty(laser.GetComponentsInChildren<TextMeshProUGUI>());
            }
            finally
            {
                // Restored in finally so a failed assert cannot leave labels off for later tests.
                LabMsg.Send("DisplayAngle", true);
            }
            Lab.Step();
            Assert.NotEmpty(laser.GetComponentsInChildren<TextMeshProUGUI>());
            // Switching off removes the line renderers at once, with no frame step in between.
            laser.SetOnOff(false);
            Assert.Empty(laser.GetComponentsInChildren<LineRenderer>());
            ChargeJobTests.Remove(eye, glass, laser);
        }

        [Fact]
        public void PolarizersDimTheLightByTheAngleBetweenThem()
        {
            var first = Body<PolarizerObj>("first", new Vector3(346, 0, 0));
            var second = Body<PolarizerObj>("second", new Vector3(346, 0, 2));
            second.SetAngle(60);
            var lamp = Beam<SingleColorLit>("lamp", new Vector3(346, 0, -2));
            lamp.Init(Color.white);
            lamp.SetLitRay(Vector3.zero, Vector3.forward);
            lamp.SetOnOff(true);
            Lab.Step();

            float Alpha(int line) => lamp.transform.Find("SingleLitLine_" + line).GetComponent<LineRenderer>().material.color.a;
            // Segment 1, after the first polarizer, has alpha 0.22; segment 2, after the second
            // one at 60°, is scaled by 30/90, so 0.22 × 30 / 90 ≈ 0.0733.
            Assert.Equal(0.22f, Alpha(1), 4);
            Assert.Equal(0.22f * 30 / 90, Alpha(2), 4);
            ChargeJobTests.Remove(first, second, lamp, GameObject.Find("lampSpots").transform);
        }

        [Fact]
        public void ASpotPastTheEndOfTheListIsIgnored()
        {
            var stand = new GameObject("stand");
            var spots = new ProjectorManager();
            // The first projector gets index 0, so index 1 lies past the end of the list.
            Assert.Equal(0, spots.CreateProjector(stand.transform, Color.red));
            // Both calls with index 1 must return without throwing and without touching the
            // existing spot, which stays inactive.
            spots.SetProjectorState(1, true);
            spots.SetProjectorPosition(1, null);
            Projector spot = stand.GetComponentInChildren<Projector>(true);
            Assert.False(spot.gameObject.activeSelf);
            // ignoreLayers covers every layer except Screen, so spots land only on Screen objects;
            // the far clip plane of 0.01 keeps the projection very short.
            Assert.Equal((true, 0.01f, ~(1 << LayerMask.NameToLayer("Screen"))), (spot.orthographic, spot.farClipPlane, spot.ignoreLayers));
            ChargeJobTests.Remove(stand.transform);
        }
    }
}

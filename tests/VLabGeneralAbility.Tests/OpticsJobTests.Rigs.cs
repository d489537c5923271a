/*
 * Builds scenes for optical devices in the lab and steps them with Lab.Step: a convex lens with a
 * candle and a screen, two plane mirrors, a projector, a hologram, an interference lamp, a wave
 * shader and a ripple tank. LensRig and RippleTank create every child under the exact names that
 * the components' Init calls then receive, so the names created here and the names passed to Init
 * must stay in step. Each test places its objects at its own x, from 150 to 180, and hands
 * everything it made to ChargeJobTests.Remove at the end.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace VLabGeneralAbility.Tests
{
    public partial class OpticsJobTests
    {
        /// <summary>
        /// A convex lens at x, looking along +z from its node "LensNode", with its glasses, a candle
        /// (a drawn box with the flame's particle path under it) and a screen, and the lab camera
        /// "LabObjectCamera" a metre in front of it.
        /// </summary>
        internal static ConvexLens LensRig(float x, out GameObject candle, out GameObject screen, out Camera eye)
        {
            // The camera is named LabObjectCamera and sits one metre along −z from the lens, on
            // the side away from the candle that the test later places at +0.3.
            eye = new GameObject("LabObjectCamera", typeof(Camera)).GetComponent<Camera>();
            eye.transform.position = new Vector3(x, 0, -1);
            var root = new GameObject("lens");
            root.transform.position = new Vector3(x, 0, 0);
            // LensNode, front and back are the names Init receives below; front and back get
            // renderers, LensNode gets none.
            ChargeJobTests.Child(root, "LensNode");
            ChargeJobTests.Child(root, "front").AddComponent<MeshRenderer>();
            ChargeJobTests.Child(root, "back").AddComponent<MeshRenderer>();
            candle = new GameObject("RigCandle");
            // The candle is a box scaled to 0.02 a side, so it has a mesh and a renderer.
            candle.AddComponent<MeshFilter>().sharedMesh = ChemistryJobTests.Box();
            candle.AddComponent<MeshRenderer>();
            candle.transform.localScale = Vector3.one * 0.02f;
            // Walks down from the candle and creates each named level in turn, so flame ends as
            // the deepest child, f1, which gets the ParticleSystem.
            GameObject flame = candle;
            foreach (string part in "GameObjScale/LaZhu/FirePosition/effect_fire_jiujingdeng/f1".Split('/'))
                flame = ChargeJobTests.Child(flame, part);
            flame.AddComponent<ParticleSystem>();
            screen = new GameObject("RigScreen");
            var lens = root.AddComponent<ConvexLens>();
            // The candle and the screen are passed only by the names RigCandle and RigScreen given
            // above, so those names must match.
            lens.Init(0, "LensNode", "front", "back", "RigCandle", "RigScreen");
            return lens;
        }

        /// <summary>
        /// Reads the radius of the CameraFilterPack_Blur_Movie on the Front Camera child under
        /// LensNode; the tests use this radius to measure how far the screen is out of focus.
        /// </summary>
        internal static float LensBlur(ConvexLens lens) =>
            lens.transform.Find("LensNode/Front Camera").GetComponent<CameraFilterPack_Blur_Movie>().Radius;

        [Fact]
        public void AConvexLensBlursTheScreenByItsDistanceFromTheImage()
        {
            ConvexLens lens = LensRig(150, out GameObject candle, out GameObject screen, out Camera eye);
            lens.OnFocusLengthChanged(0.1f);
            // With focal length f = 0.1 and the candle at u = 0.3, 1/u + 1/v = 1/f gives v = 0.3 ×
            // 0.1 / (0.3 − 0.1) = 0.15, so the screen at −0.15 sits on the image and the blur is
            // expected to be 0.
            candle.transform.position = new Vector3(150, 0, 0.3f);
            screen.transform.position = new Vector3(150, 0, -0.15f);
            // OnPositionChanged is called after every move so that the lens works from the new
            // positions.
            lens.OnPositionChanged();
            Lab.Step();
            Assert.Equal(0f, LensBlur(lens), 3);

            // Moving the screen 1 cm past the image raises the blur to 10, read straight after
            // OnPositionChanged without another step.
            screen.transform.position = new Vector3(150, 0, -0.16f);
            lens.OnPositionChanged();
            Assert.Equal(10f, LensBlur(lens), 3);
            // A negative m11 in the MagnigyCam projection flips that camera's picture upside down,
            // as a real image through a convex lens is.
            Assert.True(lens.transform.Find("LensNode/MagnigyCam").GetComponent<Camera>().projectionMatrix.m11 < 0);
            ChargeJobTests.Remove(lens, candle.transform, screen.transform, eye);
        }

        [Fact]
        public void APlaneMirrorDrawsInHeightOrderAndReflectsThroughItsCamera()
        {
            // The eye stands on −z, five metres in front of the mirrors at z = 2.
            var eye = Lab.MainCamera(new Vector3(150, 0, -3));
            var high = new GameObject("mirrorHigh", typeof(MeshRenderer));
            high.transform.position = new Vector3(150, 1, 2);
            var upper = high.AddComponent<PingMianJingAbility>();
            var low = new GameObject("mirrorLow", typeof(MeshRenderer));
            low.transform.position = new Vector3(150, 0, 2);
            var lower = low.AddComponent<PingMianJingAbility>();
            // The queue follows height: the higher mirror gets 2002 and the lower one 2001, and
            // once the lower mirror is inactive the upper one drops to 2001.
            Assert.Equal(2002, upper.mat.renderQueue);
            Assert.Equal(2001, lower.mat.renderQueue);
            low.SetActive(false);
            Assert.Equal(2001, upper.mat.renderQueue);

            // The asserted _AlphaScale, _ReflectScale and _Color are the values that Init followed
            // by a coefficient of 0.4 leave on the material.
            upper.Init();
            upper.SetReflectionCoefficient(0.4f);
            Assert.Equal(0.861f, upper.mat.GetFloat("_AlphaScale"));
            Assert.Equal(0.4f, upper.mat.GetFloat("_ReflectScale"));
            Assert.True(new Color(0.3f, 0.3f, 0.3f, 0f) == upper.mat.GetColor("_Color"));
            Lab.Step();
            // Switching the VirtualImageComponent after one step turns on the VirtualCamera child,
            // which then renders only the LabObject layer.
            upper.GetComponent<VirtualImageComponent>().Switch();
            Lab.Step(2);
            Camera virtualCam = high.transform.Find("VirtualCamera").GetComponent<Camera>();
            Assert.True(virtualCam.gameObject.activeSelf);
            Assert.Equal(1 << LayerMask.NameToLayer("LabObject"), virtualCam.cullingMask);
            // The mirror plane is z = 2, so z = −1 lies 3 in front of it and its reflection lies 3
            // behind it at z = 5; the virtual camera must see z = 5 just where the eye sees z =
            // −1.
            Lab.Near(eye.worldToCameraMatrix.MultiplyPoint(new Vector3(150, 1, -1)),
                virtualCam.worldToCameraMatrix.MultiplyPoint(new Vector3(150, 1, 5)));
            ChargeJobTests.Remove(upper, lower, eye);
        }

        [Fact]
        public void AProjectorScreenAndAHologramShowWhatTheirCamerasSee()
        {
            var projectorBox = new GameObject("projectorBox");
            projectorBox.transform.position = new Vector3(160, 0, 0);
            var rig = projectorBox.AddComponent<ProjectorComp.ProjectorComp>();
            // The projector's input camera is found as the camera rendering into the
            // ProjectorMat's main texture.
            Camera inputCam = Object.FindObjectsOfType<Camera>().First(c => c.targetTexture == rig.ProjectorMat.mainTexture);
            rig.OnOff = true;
            // The arguments are near 0.01, far 1 and field of view 40; far and field of view are
            // checked on the Projector below.
            rig.SetClipPlane(0.01f, 1f, 40f);
            // RotChange(10) turns the screen plane to 100° about z and the input camera the other
            // way, to 350°, which is −10°.
            rig.RotChange(10);
            Projector projector = projectorBox.GetComponentInChildren<Projector>();
            Transform screenPlane = projector.transform.Find("ScreenPlane");
            Assert.True(projector.enabled && screenPlane.gameObject.activeSelf);
            Assert.Equal(1f, projector.farClipPlane);
            Assert.Equal(40f, projector.fieldOfView);
            Assert.Equal(0.995f, screenPlane.localPosition.z, 4);
            Assert.Equal(100f, screenPlane.localEulerAngles.z, 3);
            Assert.Equal(350f, inputCam.transform.localEulerAngles.z, 3);

            // The eye at z = 3 faces −z toward the hologram at z = 2, which shows full alpha;
            // after a further 20° turn the alpha is 0.
            var eye = Lab.MainCamera(new Vector3(160, 0, 3), new Vector3(0, 180, 0));
            var display = new GameObject("hologram");
            display.transform.position = new Vector3(160, 0, 2);
            display.AddComponent<MeshFilter>().sharedMesh = ChemistryJobTests.Box();
            var hologram = display.AddComponent<Hologram.Hologram>();
            Lab.Step();
            Assert.Equal(1f, hologram.ProjectorMat.color.a, 4);
            eye.transform.rotation = Quaternion.Euler(0, 200, 0);
            Lab.Step();
            Assert.Equal(0f, hologram.ProjectorMat.color.a, 4);
            ChargeJobTests.Remove(rig, inputCam, hologram, eye);
        }

        /// <summary>
        /// A ripple tank at x: water planes "GS" and "YS", balls "Ball_L", "Ball_R", "Ball_M" and the
        /// node "material" carrying the six water materials, and a camera named "rippleEye".
        /// </summary>
        internal static WaterInterfereCtrl RippleTank(float x, out Camera eye)
        {
            // The camera is named rippleEye because InitWater later receives that name.
            eye = new GameObject("rippleEye", typeof(Camera)).GetComponent<Camera>();
            eye.transform.position = new Vector3(x, 1, -1);
            var tank = new GameObject("tank");
            tank.transform.position = new Vector3(x, 0, 0);
            foreach (string part in new[] { "GS", "YS", "Ball_L", "Ball_R", "Ball_M" })
                ChargeJobTests.Child(tank, part);
            Shader shader = Shader.Find("Unlit/TransparentColor");
            // The material child holds six new Unlit/TransparentColor materials, which are the
            // water materials of the summary.
            ChargeJobTests.Child(tank, "material").AddComponent<MeshRenderer>().sharedMaterials =
                Enumerable.Range(0, 6).Select(i => new Material(shader)).ToArray();
            return tank.AddComponent<WaterInterfereCtrl>();
        }

        [Fact]
        public void InterferenceLightTheWaveShaderAndTheRippleTankFollowTheirSettings()
        {
            var lamp = new GameObject("lamp", typeof(Projector));
            lamp.transform.position = new Vector3(170, 0, 0);
            var wall = ChargeJobTests.Box("wall", new Vector3(170, 0, 2.5f));
            var light = lamp.AddComponent<InterferenceCtrl>();
            // The lamp's Projector faces a wall 2.5 m away, and after six steps its far clip plane
            // reads 2.008.
            light.InitInterference(1, 5f, true);
            light.SetInterferenceColor(Color.red);
            Lab.Step(6);
            Projector projector = lamp.GetComponent<Projector>();
            Assert.Equal(2.008f, projector.farClipPlane, 4);
            Assert.True(Color.red == projector.material.GetColor("_Color"));

            var glass = new GameObject("waveGlass", typeof(MeshRenderer));
            glass.transform.position = new Vector3(175, 0, 0);
            var wave = glass.AddComponent<InterferenceData>();
            wave.Init(glass.transform);
            // Two sources with a wall of width 1; source 1 then moves to (0.3, 0.5), and those
            // coordinates appear in waveSource.
            wave.SetSourceCount(2, true, 1f);
            wave.SetSourcePosition(1, 0.3f, 0.5f);
            Material waveMat = glass.GetComponent<MeshRenderer>().sharedMaterial;
            // The expected values line up with the shader floats in the order isSingle, isWall,
            // Crevice_width, wallPos_X.
            Assert.Equal(new[] { 1f, 1f, 1f, 0.7f }, new[] { "isSingle", "isWall", "Crevice_width", "wallPos_X" }.Select(waveMat.GetFloat));
            Assert.True(new Vector4(0.3f, 0.5f, 0, 0) == waveMat.GetVector("waveSource"));

            WaterInterfereCtrl tank = RippleTank(180, out Camera eye);
            tank.InitWater("GS", "Ball_L", "Ball_R", "YS", "Ball_M", "rippleEye", "Water", "LabObject");
            // This status shows Ball_L and hides Ball_R and Ball_M, yet SetHzValue(2) still gives
            // both side balls a vertical speed of 2.
            tank.SetStatus(true, true, false, false);
            tank.SetHzValue(2);
            Lab.Step();
            Transform balls = tank.transform;
            Assert.True(balls.Find("Ball_L").gameObject.activeSelf);
            Assert.False(balls.Find("Ball_R").gameObject.activeSelf || balls.Find("Ball_M").gameObject.activeSelf);
            Assert.Equal(2f, balls.Find("Ball_L").GetComponent<BallAutoMove>().M_VelocityY);
            Assert.Equal(2f, balls.Find("Ball_R").GetComponent<BallAutoMove>().M_VelocityY);
            // SuoFangBiLi is a shared setting, so the old value is saved here and restored in
            // finally whatever the asserts do.
            object scale = Lab.Settings.GetValue("SuoFangBiLi");
            Lab.Settings.SetValue("SuoFangBiLi", 2f);
            try
            {
                // With SuoFangBiLi at 2, both orthographic cameras under the tank report a size of
                // 0.34.
                Camera[] pushCams = tank.GetComponentsInChildren<Camera>().Where(c => c.orthographic).ToArray();
                Assert.Equal(2, pushCams.Length);
                Assert.All(pushCams, c => Assert.Equal(0.34f, c.orthographicSize, 4));
            }
            finally
            {
                Lab.Settings.SetValue("SuoFangBiLi", scale);
            }
            ChargeJobTests.Remove(light, wall.transform, wave, tank, eye);
        }
    }
}

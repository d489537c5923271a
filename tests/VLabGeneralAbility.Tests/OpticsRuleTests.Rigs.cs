/*
 * Checks optical rigs built from lab components: a convex lens and its cameras, virtual images of
 * a candle, a camera flip, stacked mirrors, mirror cameras, a projector, a hologram, interference
 * lights and shaders, and a ripple tank. Lens and ripple-tank rigs come from helpers shared with
 * the optics job tests, and each test places its rig at its own x so that rigs do not meet.
 * Several tests capture the log to check warnings and errors. Some build a component under an
 * empty build to see how it behaves when its shaders are missing. Every test removes what it made
 * at the end.
 */
using System;
using System.Linq;
using Autofac;
using RalvoRo.LabFramework;
using UnityEngine;
using UnityEngine.Rendering;
using Xunit;
using static VLabGeneralAbility.Tests.OpticsJobTests;
using Object = UnityEngine.Object;

namespace VLabGeneralAbility.Tests
{
    public partial class OpticsRuleTests
    {
        [Fact]
        public void TheLensFocalLengthSetsTheClipPlanesAndAMissingScreenKeepsTheBlur()
        {
            // LensRig returns the lens together with its candle, screen and eye, and the lens's
            // cameras sit under its LensNode child.
            ConvexLens lens = LensRig(120, out GameObject candle, out GameObject screen, out Camera eye);
            Transform node = lens.transform.Find("LensNode");
            Camera front = node.Find("Front Camera").GetComponent<Camera>();
            Camera back = node.Find("Back Camera").GetComponent<Camera>();
            // A change of focal length updates the clip planes at once, with no frame stepped, on
            // the front, back and MagnigyCam cameras.
            lens.OnFocusLengthChanged(0.2f);
            Assert.Equal((0.2f, 1.2f), (front.nearClipPlane, front.farClipPlane));
            Assert.Equal((0.2f, 1.2f), (back.nearClipPlane, back.farClipPlane));
            Assert.Equal(0.18f, node.Find("MagnigyCam").GetComponent<Camera>().nearClipPlane, 4);
            // A negative m11 in Unity's projection matrix flips the image vertically.
            Assert.True(front.projectionMatrix.m11 < 0);
            lens.OnFocusLengthChanged(1f);
            Assert.Equal((0.5f, 1.5f), (back.nearClipPlane, back.farClipPlane));

            // The blur is checked with the screen away from the candle's image; the lens reports
            // 1000 there, and still 1000 after the screen is gone and the candle moves.
            lens.OnFocusLengthChanged(0.1f);
            candle.transform.position = new Vector3(120, 0, 0.3f);
            screen.transform.position = new Vector3(120, 0, -0.25f);
            lens.OnPositionChanged();
            Assert.Equal(1000f, LensBlur(lens), 2);
            Object.Destroy(screen);
            // Object.Destroy takes effect at the end of the frame, so one step is needed before
            // the lens sees that the screen is gone.
            Lab.Step();
            candle.transform.position = new Vector3(120, 0, 0.2f);
            lens.OnPositionChanged();
            Assert.Equal(1000f, LensBlur(lens), 2);
            ChargeJobTests.Remove(lens, candle.transform, eye);
        }

        [Fact]
        public void ACandleInsideTheFocalLengthShowsAnEnlargedVirtualImageWhileSeen()
        {
            ConvexLens lens = LensRig(125, out GameObject candle, out GameObject screen, out Camera eye);
            GameObject nearCam = lens.transform.Find("LensNode/MagnigyCamNear").gameObject;
            // At 0.05 the candle is inside the focal length, so a clone named RigCandle(Clone)
            // appears on the VirtualImage layer. It is scaled to 0.04 and placed at 0.1, further
            // from the lens than the candle, on the same side.
            candle.transform.position = new Vector3(125, 0, 0.05f);
            lens.OnPositionChanged();
            GameObject copy = GameObject.Find("RigCandle(Clone)");
            Assert.True(nearCam.activeSelf);
            Assert.All(copy.GetComponentsInChildren<Transform>(), t => Assert.Equal(LayerMask.NameToLayer("VirtualImage"), t.gameObject.layer));
            Lab.Near(Vector3.one * 0.04f, copy.transform.localScale);
            Lab.Near(new Vector3(125, 0, 0.1f), copy.transform.position);
            // The clone's particles use Hierarchy scaling, which in Unity makes them follow the
            // clone's scale.
            Assert.Equal(ParticleSystemScalingMode.Hierarchy, copy.GetComponentInChildren<ParticleSystem>().scalingMode);

            // Moving the candle closer to the focal length enlarges the image, from 0.04 at 0.05
            // to 0.2 at 0.095.
            candle.transform.position = new Vector3(125, 0, 0.095f);
            lens.OnPositionChanged();
            Lab.Near(Vector3.one * 0.2f, copy.transform.localScale);
            // Beyond the focal length, and on the far side of the lens, both the clone and the
            // near camera are turned off. Coming back inside shows the same clone object again.
            candle.transform.position = new Vector3(125, 0, 0.2f);
            lens.OnPositionChanged();
            Assert.False(copy.activeSelf || nearCam.activeSelf);
            candle.transform.position = new Vector3(125, 0, 0.05f);
            lens.OnPositionChanged();
            Assert.True(copy.activeSelf);
            candle.transform.position = new Vector3(125, 0, -0.05f);
            lens.OnPositionChanged();
            Assert.False(copy.activeSelf || nearCam.activeSelf);
            ChargeJobTests.Remove(lens, candle.transform, copy.transform, screen.transform, eye);
        }

        [Fact]
        public void ACameraFlipTurnsTheProjectionItIsToldAndNeedsACameraOnlyToStart()
        {
            var go = new GameObject("flipped", typeof(Camera));
            Camera camera = go.GetComponent<Camera>();
            Matrix4x4 plain = camera.projectionMatrix;
            var flip = go.AddComponent<CameraFlip>();
            flip.upDownFlip = true;
            flip.leftRightFlip = false;
            // Counts the exceptions logged during one stepped frame, so that frames with and
            // without the camera-less flip can be compared.
            int ExceptionsInAFrame()
            {
                using (var log = new LogCapture())
                {
                    Lab.Step();
                    return log.Entries.Count(e => e.type == LogType.Exception);
                }
            }
            int quiet = ExceptionsInAFrame();
            // A CameraFlip on an object with no Camera must not add any exception to the frame.
            var bare = new GameObject("bare").AddComponent<CameraFlip>();
            Assert.Equal(quiet, ExceptionsInAFrame());
            // With only upDownFlip on, the projection is the plain one scaled by -1 in y, and
            // disabling the flip restores the plain matrix exactly.
            Assert.Equal(plain * Matrix4x4.Scale(new Vector3(1, -1, 1)), camera.projectionMatrix);
            flip.enabled = false;
            Assert.Equal(plain, camera.projectionMatrix);
            // OnDisable, which destroying runs, resets the camera it expects to find.
            bare.gameObject.AddComponent<Camera>();
            ChargeJobTests.Remove(camera, bare);
        }

        [Fact]
        public void MirrorsKeepTheirHeightOrderWhenAddedBetweenTakenOutOrMoved()
        {
            // The helper gives each mirror a MeshRenderer before adding the ability and places it
            // at the given height.
            PingMianJingAbility Mirror(float y)
            {
                var go = new GameObject("mirror", typeof(MeshRenderer));
                go.transform.position = new Vector3(130, y, 0);
                return go.AddComponent<PingMianJingAbility>();
            }
            // Queues reads each mirror's mat render queue, in the order given.
            int[] Queues(params PingMianJingAbility[] mirrors) => mirrors.Select(m => m.mat.renderQueue).ToArray();

            PingMianJingAbility a = Mirror(0), b = Mirror(2), c = Mirror(1);
            // Active mirrors are numbered upward from 2001 by height. With a at 0, c at 1 and b at
            // 2, listing them as a, b, c gives 2001, 2003, 2002.
            Assert.Equal(new[] { 2001, 2003, 2002 }, Queues(a, b, c));
            // Deactivating a mirror takes it out of the order and closes the gap, so b drops to
            // 2002.
            c.gameObject.SetActive(false);
            Assert.Equal(new[] { 2001, 2002 }, Queues(a, b));
            // Moving a does not renumber by itself; Refresh then places a, now at height 3, above
            // b.
            a.transform.position = new Vector3(130, 3, 0);
            a.Refresh();
            Assert.Equal(new[] { 2002, 2001 }, Queues(a, b));
            // With b taken out, a is alone and gets 2001.
            b.gameObject.SetActive(false);
            Assert.Equal(2001, a.mat.renderQueue);
            // Bringing c back at height 1 puts it below a, which is at 3.
            c.gameObject.SetActive(true);
            Assert.Equal(new[] { 2002, 2001 }, Queues(a, c));
            ChargeJobTests.Remove(a, b, c);
        }

        [Fact]
        public void AMirrorCameraRedrawsLabObjectsAndWithoutItsShadersWarnsAndStillReflects()
        {
            var eye = Lab.MainCamera(new Vector3(135, 0, -3));
            var plane = new GameObject("mirrorPlane");
            plane.transform.position = new Vector3(135, 0, 2);
            // Only onTable is on the LabObject layer, and elsewhere keeps the default layer, so
            // only onTable should be redrawn.
            var onTable = new GameObject("onTable", typeof(MeshRenderer)) { layer = LayerMask.NameToLayer("LabObject") };
            var elsewhere = new GameObject("elsewhere", typeof(MeshRenderer));

            // Each reflector is parented under the plane and given it. One frame is then stepped
            // so the reflector sets up its camera.
            VirtualImageCamera Reflector(string name)
            {
                var go = new GameObject(name);
                go.transform.SetParent(plane.transform, false);
                var reflector = go.AddComponent<VirtualImageCamera>();
                reflector.plane = plane.transform;
                Lab.Step();
                return reflector;
            }

            Camera drawn = Reflector("drawn").GetComponent<Camera>();
            // The reflector draws at depth 100, after the main camera, and clears depth only,
            // keeping the colour already rendered.
            Assert.Equal((100f, CameraClearFlags.Depth), (drawn.depth, drawn.clearFlags));
            // Opaque lab objects are redrawn through one command buffer at AfterForwardAlpha,
            // using the Mirror/OpaqueRender shader.
            var opaque = drawn.GetCommandBuffers(CameraEvent.AfterForwardAlpha).Single().draws;
            Assert.DoesNotContain(opaque, d => d.renderer == elsewhere.GetComponent<MeshRenderer>());
            Assert.Equal("Mirror/OpaqueRender", opaque.Single(d => d.renderer == onTable.GetComponent<MeshRenderer>()).material.shader.name);

            VirtualImageCamera bare = null;
            using (var log = new LogCapture())
            {
                // The local loader reads its path table once, from the lab's own Assets folder.
                Assert.NotNull(ResourceHelper.LoadShader("Interference/Red"));
                // Built under an empty build, the reflector finds neither its opaque material nor
                // its particle shader and warns once for each.
                Lab.InAnEmptyBuild(() => bare = Reflector("bare"));
                Assert.True(log.Has(LogType.Warning, "VirtualImageCamera, no found the opaqueMaterial"));
                Assert.True(log.Has(LogType.Warning, "VirtualImageCamera, no found the paticleShader"));
            }
            Camera reflecting = bare.GetComponent<Camera>();
            // Without them its buffer has no draws, but its view still mirrors the eye across the
            // plane at z 2. (135, 0, -1) lies three units in front of the plane and (135, 0, 5)
            // three units behind it, and the two land on the same camera-space point.
            Assert.Empty(reflecting.GetCommandBuffers(CameraEvent.AfterForwardAlpha).Single().draws);
            Lab.Near(eye.worldToCameraMatrix.MultiplyPoint(new Vector3(135, 0, -1)),
                reflecting.worldToCameraMatrix.MultiplyPoint(new Vector3(135, 0, 5)));
            ChargeJobTests.Remove(eye, plane.transform, onTable.transform, elsewhere.transform);
        }

        [Fact]
        public void AProjectorRigIgnoresCallsBeforeItWakesAndSwitchesOffWithItsScreen()
        {
            var box = new GameObject("projectorBox");
            // The box stays inactive while it is configured, so these calls reach the rig before
            // it wakes; they are expected to be ignored without throwing.
            box.SetActive(false);
            box.transform.position = new Vector3(140, 0, 0);
            var rig = box.AddComponent<ProjectorComp.ProjectorComp>();
            rig.SetClipPlane(0.01f, 1f, 40f);
            rig.RotChange(10);
            rig.SetProjectorRotation(new Vector3(0, 45, 0));
            // Activating the box wakes the rig, which has a Projector child with a ScreenPlane
            // under it, half a unit out and turned 90° about z.
            box.SetActive(true);
            Projector projector = box.GetComponentInChildren<Projector>();
            Transform screenPlane = projector.transform.Find("ScreenPlane");
            Assert.Equal((0.505f, 40f), (projector.farClipPlane, projector.fieldOfView));
            Assert.Equal(0.5f, screenPlane.localPosition.z, 4);
            Assert.Equal(90f, screenPlane.localEulerAngles.z, 3);

            // Switching off disables the projector and hides the screen plane. SetProjectorSource
            // then returns false, even with a tagged, rendered slide under the box.
            rig.OnOff = false;
            Assert.False(projector.enabled || screenPlane.gameObject.activeSelf);
            var slide = ChargeJobTests.Child(box, "slide");
            slide.tag = "ProjectorTag";
            slide.AddComponent<MeshRenderer>();
            Assert.False(rig.SetProjectorSource(box.transform));

            var lens = ChargeJobTests.Child(box, "lens").transform;
            // Assigning TouJing puts an input camera under it. That camera renders into the
            // projector material's main texture, turned 90° about x at a small fixed offset.
            rig.TouJing = lens;
            Camera inputCam = lens.GetComponentInChildren<Camera>();
            Assert.Same(rig.ProjectorMat.mainTexture, inputCam.targetTexture);
            Assert.True(Quaternion.Euler(90, 0, 0) == inputCam.transform.localRotation);
            Lab.Near(new Vector3(0, -0.0031f, 0.0163f), inputCam.transform.localPosition);
            ChargeJobTests.Remove(rig);
        }

        [Fact]
        public void AHologramFadesBetweenItsAngleLimitsAndTakesFieldsOfViewFrom1To180()
        {
            var eye = Lab.MainCamera(new Vector3(145, 0, 3), new Vector3(0, 188, 12));
            var display = new GameObject("hologram");
            display.transform.position = new Vector3(145, 0, 2);
            display.AddComponent<MeshFilter>().sharedMesh = ChemistryJobTests.Box();
            var hologram = display.AddComponent<Hologram.Hologram>();
            Lab.Step();
            // After one frame, the projector material's alpha is expected to be 0.56, the product
            // of 0.7 and 0.8.
            Assert.Equal(0.7f * 0.8f, hologram.ProjectorMat.color.a, 3);

            Camera inputCam = display.GetComponentsInChildren<Camera>().Single();
            // Both 500 and 0 leave a field of view of 1, while 180 and 30 are taken as given;
            // SetCamFieldOfView returns true every time.
            foreach (var (asked, got) in new[] { (500, 1f), (0, 1f), (180, 180f), (30, 30f) })
            {
                Assert.True(hologram.SetCamFieldOfView(asked));
                Assert.Equal(got, inputCam.fieldOfView);
            }
            ChargeJobTests.Remove(hologram, eye);
        }

        [Fact]
        public void TheInterferenceLightRefreshesItsReachEverySixthFrameUpToItsMaximum()
        {
            var lamp = new GameObject("lamp", typeof(Projector));
            lamp.transform.position = new Vector3(150, 5, 0);
            var wall = ChargeJobTests.Box("wall", new Vector3(150, 5, 2.5f));
            var light = lamp.AddComponent<InterferenceCtrl>();
            Projector projector = lamp.GetComponent<Projector>();
            // The checks fall six steps apart, on the 7th, 13th and 19th step after the light is
            // added. Five steps after the wall moves, the reach is still unchanged.
            Lab.Step(6);
            light.InitInterference(2, 5f, true);
            Lab.Step();
            Assert.Equal(2.008f, projector.farClipPlane, 4);
            // With the lamp unrotated, the _ProjectorDir the shader receives reads (0, 0, -1, 0).
            Assert.True(new Vector4(0, 0, -1, 0) == projector.material.GetVector("_ProjectorDir"));

            wall.transform.position = new Vector3(150, 5, 3.5f);
            Lab.Step(5);
            Assert.Equal(2.008f, projector.farClipPlane, 4);
            // With an offset of 0.1, the reach becomes 3.1 once the wall is at 3.5. With the wall
            // at 7.5, the reach stops at the maximum of 5 given to InitInterference.
            light.SetFarOffect(0.1f);
            Lab.Step();
            Assert.Equal(3.1f, projector.farClipPlane, 4);
            wall.transform.position = new Vector3(150, 5, 7.5f);
            Lab.Step(6);
            Assert.Equal(5f, projector.farClipPlane);
            ChargeJobTests.Remove(light, wall.transform);
        }

        [Fact]
        public void TheInterferenceLightKeepsItsColourInWhiteModeAndItsMaterialForAnUnknownMode()
        {
            var lamp = new GameObject("lamp", typeof(Projector));
            lamp.transform.position = new Vector3(155, 5, 0);
            var light = lamp.AddComponent<InterferenceCtrl>();
            Projector projector = lamp.GetComponent<Projector>();
            // Mode 0 initialises the white material, which is kept here so it can be compared
            // afterwards.
            light.InitInterference(0, 5f, false);
            Material white = projector.material;
            using (var log = new LogCapture())
            {
                // In white mode, SetInterferenceColor is refused with an error, and the unknown
                // mode 7 is refused too. The material stays the same Interference/White one, and
                // its _Color keeps the default.
                light.SetInterferenceColor(Color.red);
                light.SetInterferenceMode(7);
                Assert.True(log.Has(LogType.Error, "InterferenceCtrl error ： SetInterferenceColor error"));
                Assert.True(log.Has(LogType.Error, "InterferenceCtrl error ： SetInterferenceMode error"));
            }
            Assert.Same(white, projector.material);
            Assert.Equal("Interference/White", white.shader.name);
            Assert.True(default(Color) == white.GetColor("_Color"));
            ChargeJobTests.Remove(light);
        }

        [Fact]
        public void AnInterferenceLightWithoutItsShadersSaysSoAndThenDoesNothing()
        {
            var lamp = new GameObject("lamp", typeof(Projector));
            lamp.transform.position = new Vector3(160, 5, 0);
            var wall = ChargeJobTests.Box("wall", new Vector3(160, 5, 2.5f));
            var light = lamp.AddComponent<InterferenceCtrl>();
            Projector projector = lamp.GetComponent<Projector>();
            using (var log = new LogCapture())
            {
                // The local loader reads its path table once, from the lab's own Assets folder.
                Assert.NotNull(ResourceHelper.LoadShader("Interference/Red"));
                // Initialising under an empty build finds no shader and logs one error. After
                // that, switching off, changing mode and six steps leave the projector enabled,
                // with no material and a far clip of 100.
                Lab.InAnEmptyBuild(() => light.InitInterference(1, 5f, true));
                Assert.True(log.Has(LogType.Error, "InterferenceCtrl error ： Shader is null"));
            }
            light.SetProjectorSwitch(false);
            light.SetInterferenceMode(1);
            Lab.Step(6);
            Assert.True(projector.enabled);
            Assert.Null(projector.material);
            Assert.Equal(100f, projector.farClipPlane);
            ChargeJobTests.Remove(light, wall.transform);
        }

        [Fact]
        public void TheWaveShaderTakesSourcesOnItsLeftHalfAndAWallOnlyWithSources()
        {
            var glass = new GameObject("waveGlass", typeof(MeshRenderer));
            glass.transform.position = new Vector3(165, 5, 0);
            var wave = glass.AddComponent<InterferenceData>();
            // A fresh wave material starts with isWall 1 and with no crevice width or wall
            // position; a wall setting given with zero sources is not applied.
            wave.Init(glass.transform);
            Material mat = glass.GetComponent<MeshRenderer>().sharedMaterial;
            float[] Floats(params string[] names) => names.Select(mat.GetFloat).ToArray();
            Assert.Equal(new[] { 1f, 0f, 0f }, Floats("isWall", "Crevice_width", "wallPos_X"));
            wave.SetSourceCount(0, true, 1f);
            Assert.Equal(new[] { 0f, 0f }, Floats("Crevice_width", "wallPos_X"));

            // Once there are sources, isWall follows the flag, and isSingle reads 0 with one
            // source and 1 with two.
            wave.SetSourceCount(1, false, 0f);
            Assert.Equal(new[] { 0f, 0f }, Floats("isSingle", "isWall"));
            wave.SetSourceCount(2, true, 3f);
            Assert.Equal(new[] { 1f, 0f }, Floats("isSingle", "isWall"));

            // Only the first position is accepted. (0.6, 0.5) lies on the right half, and the
            // calls for source 1 and source 3 are refused too, so waveSource2 keeps (0.1, 0.2) and
            // waveSource stays at its default.
            wave.SetSourcePosition(2, 0.1f, 0.2f);
            wave.SetSourcePosition(2, 0.6f, 0.5f);
            wave.SetSourcePosition(1, 0.3f, 1.5f);
            wave.SetSourcePosition(3, 0.3f, 0.5f);
            Assert.True(new Vector4(0.1f, 0.2f, 0, 0) == mat.GetVector("waveSource2"));
            Assert.True(default(Vector4) == mat.GetVector("waveSource"));

            // A glass with no MeshRenderer goes through the same calls and must not throw.
            var bare = new GameObject("bareGlass").AddComponent<InterferenceData>();
            bare.Init(bare.transform);
            bare.SetSourceCount(2, true, 1f);
            bare.SetSourcePosition(1, 0.3f, 0.5f);
            ChargeJobTests.Remove(wave, bare);
        }

        [Fact]
        public void TheRippleTankReportsAWaterPathItCannotUseAndItsPowerSwitchesTheBalls()
        {
            // RippleTank returns the tank together with its own eye camera.
            WaterInterfereCtrl tank = RippleTank(170, out Camera eye);
            using (var log = new LogCapture())
            {
                // An empty water path logs an error, and the tank's mesh is left 0.285 wide.
                tank.InitWater("", "Ball_L", "Ball_R", "YS", "Ball_M", "rippleEye", "Water", "LabObject");
                Assert.True(log.Has(LogType.Error, "InitWater ERROR : 未设置水体路径"));
            }
            Assert.Equal(0.285f, tank.GetComponent<MeshFilter>().sharedMesh.bounds.size.x, 4);

            // Power on, with the right and middle balls on, narrows the mesh to 0.19. After one
            // frame the shading material samples the second YS heightmap.
            tank.SetStatus(true, false, true, true);
            Transform balls = tank.transform;
            Assert.True(balls.Find("Ball_R").gameObject.activeSelf && balls.Find("Ball_M").gameObject.activeSelf);
            Assert.Equal(0.19f, tank.GetComponent<MeshFilter>().sharedMesh.bounds.size.x, 4);
            Lab.Step();
            Assert.Same(tank.m_RTHeightmapsYS[1], tank.m_MatShadingYS.GetTexture("_HeightMap"));
            // Power off turns all three balls off, whatever the other flags say.
            tank.SetStatus(false, true, true, true);
            Assert.DoesNotContain(new[] { "Ball_L", "Ball_R", "Ball_M" }, name => balls.Find(name).gameObject.activeSelf);

            // A second tank, given a path that does not exist, logs an error naming that path.
            WaterInterfereCtrl lost = RippleTank(175, out Camera otherEye);
            using (var log = new LogCapture())
            {
                // It then stops where it needs the plane.
                Record.Exception(() => lost.InitWater("Nope", "Ball_L", "Ball_R", "YS", "Ball_M", null, "Water", "LabObject"));
                Assert.True(log.Has(LogType.Error, "InitWater ERROR : 找不到目标路径 = Nope"));
            }
            ChargeJobTests.Remove(tank, eye, lost, otherEye);
        }
    }
}

/*
 * Checks device components against the rules they keep: the lux meter and lamp types, light
 * settings and particles, microscope effects and Brownian trails, the camera lookup, highlighting
 * on and off Windows, ghosts, material changes and a digit display made of textures. Tests use
 * LuxLamp and DrawnPart from OpticsJobTests through using static and ChargeJobTests for boxes and
 * cleanup, capture error logs with LogCapture, and pass everything they built to
 * ChargeJobTests.Remove. Tests that change Application.platform or a lab setting restore it in
 * finally, so the next test starts from the same state.
 */
using HighlightingSystem;
using UnityEngine;
using Xunit;
using static VLabGeneralAbility.Tests.OpticsJobTests;

namespace VLabGeneralAbility.Tests
{
    public partial class OpticsRuleTests
    {
        [Fact]
        public void TheMeterReadsZeroWhenBlockedSwitchedOffOutOfRangeOrNamedOtherwise()
        {
            // A point lamp 2 m in front of the meter reads 50 once nothing stands between them.
            var lamp = LuxLamp("desk lamp", new Vector3(202, 0, 2), LightSourceType.PointLight, 4, 100);
            var meter = ChargeJobTests.Box("meter", new Vector3(202, 0, 0)).AddComponent<LightPowerCtrl>();
            meter.Init();
            // The wall sits at z = 1.2, between the meter and the lamp, and its collider is
            // thinned to 0.1 along z.
            GameObject wall = ChargeJobTests.Box("wall", new Vector3(202, 0, 1.2f));
            wall.GetComponent<BoxCollider>().size = new Vector3(1, 1, 0.1f);
            Assert.Equal(0f, meter.GetLightsLux(Vector3.forward));
            wall.SetActive(false);
            Assert.Equal(50f, meter.GetLightsLux(Vector3.forward), 3);
            // Read by name, the meter gives the same value for the lamp's own name and 0 for any
            // other name.
            Assert.Equal(50f, meter.GetLightsLuxByName(Vector3.forward, "desk lamp"), 3);
            Assert.Equal(0f, meter.GetLightsLuxByName(Vector3.forward, "Other"));
            // A normal facing away from the lamp, along −z, reads 0.
            Assert.Equal(0f, meter.GetLightsLux(Vector3.back));

            lamp.SetLightOn(false);
            Assert.Equal(0f, meter.GetLightsLux(Vector3.forward));
            lamp.SetLightOn(true);
            // Moved six metres away, the lamp is out of reach and reads 0.
            lamp.transform.position = new Vector3(202, 0, 6);
            Assert.Equal(0f, meter.GetLightsLux(Vector3.forward));
            ChargeJobTests.Remove(lamp, meter, wall.transform);
        }

        [Fact]
        public void EachLampTypeHasItsOwnReachAndTheBestSamplePointCounts()
        {
            var meter = ChargeJobTests.Box("meter", new Vector3(205, 0, 0)).AddComponent<LightPowerCtrl>();
            meter.Init();
            var sun = LuxLamp("sun", new Vector3(205, 10, 10), LightSourceType.DirectionLight, 4, 90);
            // A directional lamp ignores its range: 45 degrees off the normal gives half its intensity.
            Assert.Equal(45f, meter.GetLightsLux(Vector3.forward), 3);
            // Type 7 lies outside the lamp types, and the meter then reads 0 for this lamp.
            sun.SetLightType(7);
            Assert.Equal(0f, meter.GetLightsLux(Vector3.forward));
            ChargeJobTests.Remove(sun);

            var spot = LuxLamp("spot", new Vector3(205, 0, 2), LightSourceType.SpotLight, 4, 100);
            spot.SetSpotAngle(30);
            // Turned 180°, the spot faces straight back at the meter and gives 50; turned to 160°,
            // 20° off with a 30° spot angle, it gives 0.
            spot.transform.rotation = Quaternion.Euler(0, 180, 0);
            Assert.Equal(50f, meter.GetLightsLux(Vector3.forward), 3);
            spot.transform.rotation = Quaternion.Euler(0, 160, 0);
            Assert.Equal(0f, meter.GetLightsLux(Vector3.forward));
            // Switched to a point lamp, the spot stays in the scene and adds to the sum below
            // along with the bulb.
            spot.SetLightType((int)LightSourceType.PointLight);
            var bulb = LuxLamp("bulb", new Vector3(205, 0, 3), LightSourceType.PointLight, 4, 100);
            // Sample points at z 0 and 0.4: each lamp gives its brightest pairing, and the lamps add.
            meter.SetMuitPointsCheck(new[] { new Vector3(0, 0, 0.4f) });
            Assert.Equal(60f + 35f, meter.GetLightsLux(Vector3.forward), 3);
            ChargeJobTests.Remove(meter, spot, bulb);
        }

        [Fact]
        public void BadLightSettingsAreLoggedAndATypeOutsideTheListIsRefused()
        {
            var fitting = new GameObject("fitting");
            fitting.transform.position = new Vector3(208, 0, 0);
            Light light = ChargeJobTests.Child(fitting, "Bulb").AddComponent<Light>();
            var ctrl = fitting.AddComponent<LightCtrl>();
            // Type 0 is Spot, as the error text below lists, and the light starts switched off
            // with a 45° cone.
            ctrl.Init("Bulb", 0, Color.blue, false, 2, 45, 3);
            Assert.Equal((LightType.Spot, false, 45f), (light.type, light.enabled, light.spotAngle));
            using (var log = new LogCapture())
            {
                // Type 7 is refused and the light stays Spot; the bad intensity, angle and range
                // are logged yet still applied, as the tuple after the block shows.
                ctrl.SetLightType(7);
                Assert.True(log.Has(LogType.Error, "Invalid value:0:Spot 1:Directional 2:Point 3:Area"));
                ctrl.SetLightPower(9);
                Assert.True(log.Has(LogType.Error, "Invalid intensity value"));
                ctrl.SetLightAngle(0.5f);
                Assert.True(log.Has(LogType.Error, "Invalid spotAngle value"));
                ctrl.SetLightRange(-1);
                Assert.True(log.Has(LogType.Error, "Invalid Range value"));
            }
            Assert.Equal((LightType.Spot, 9f, 0.5f, -1f), (light.type, light.intensity, light.spotAngle, light.range));

            // Particles set up on an object without a ParticleSystem: the later calls do nothing.
            var sparks = fitting.AddComponent<LightParticleController>();
            sparks.Init(fitting);
            sparks.ChangeParticleSize(2);
            sparks.ChangeParticleColor(Color.red);
            sparks.SetParticleActive(false);
            // SetParticleActive(false) leaves the fitting object itself active.
            Assert.True(fitting.activeSelf);
            ChargeJobTests.Remove(fitting.transform);
        }

        [Fact]
        public void MicroscopeSettingsAreClampedOrRefusedAndGoOnlyToTheChosenEffect()
        {
            var microscope = new GameObject("microscope");
            var brownian = ChargeJobTests.Child(microscope, "Fx").AddComponent<BrownianMotion>();
            ChargeJobTests.Child(microscope, "Empty");
            GameObject cells = DrawnPart("cells", new Vector3(212, 0, 0));
            GameObject trails = DrawnPart("trails", new Vector3(212, 0, 0));
            // cells and trails are drawn parts at the same spot; after InitBrownianMotion, cells
            // carries the view material read below.
            brownian.InitBrownianMotion(cells, trails);
            Material view = cells.GetComponent<MeshRenderer>().sharedMaterial;
            var ctrl = microscope.AddComponent<MicroscopeCtrl>();
            // Fx carries the BrownianMotion and Empty carries nothing; Empty is asked for second.
            ctrl.SetMicroscopeEffect("Fx");
            ctrl.SetMicroscopeEffect("Empty");
            ctrl.AdjustBlurSize(-3);
            ctrl.AdjustMicroscopeMultiple(1.5f);
            // After a blur of −3 and a zoom of 1.5 are requested, the view still holds _BlurSize 0
            // and _Zoom 1.
            Assert.Equal(0, view.GetInt("_BlurSize"));
            Assert.Equal(1f, view.GetFloat("_Zoom"));
            using (var log = new LogCapture())
            {
                // Mode 2 and time 0 are each refused with an error, and Mode stays 0.
                ctrl.AdjustLocusMode(2);
                Assert.True(log.Has(LogType.Error, "BrownianMotion Mode is error"));
                ctrl.AdjustLocusTime(0);
                Assert.True(log.Has(LogType.Error, "time is error"));
            }
            Assert.Equal(0, brownian.Mode);

            // After the effect is removed, a blur change no longer reaches the view.
            ctrl.RemoveMicroscopeEffect();
            ctrl.AdjustBlurSize(3);
            Assert.Equal(0, view.GetInt("_BlurSize"));
            ChargeJobTests.Remove(microscope.transform, cells.transform, trails.transform);
        }

        [Fact]
        public void BrownianTrailsAreSampledOrFollowedAndCanBeHidden()
        {
            var holder = new GameObject("slide");
            GameObject cells = DrawnPart("cells", new Vector3(215, 0, 0));
            GameObject trails = DrawnPart("trails", new Vector3(215, 0, 0));
            Material own = trails.GetComponent<MeshRenderer>().material;
            var brownian = holder.AddComponent<BrownianMotion>();
            brownian.InitBrownianMotion(cells, trails);
            Material view = cells.GetComponent<MeshRenderer>().sharedMaterial;
            Material line = trails.GetComponent<MeshRenderer>().sharedMaterial;
            // (−1, −1, 0, 0) marks an empty slot in the _Points arrays.
            var empty = new Vector4(-1, -1, 0, 0);
            // In mode 1 with time 0.05, two steps leave trail slot 1 empty, and after the third
            // step it holds the view's current point.
            brownian.AdjustLocusMode(1);
            brownian.AdjustLocusTime(0.05f);
            Lab.Step(2);
            Assert.True(empty == line.GetVectorArray("_Points")[1]);
            Lab.Step();
            Vector4 sample = view.GetVectorArray("_Points")[0];
            Assert.True(sample == line.GetVectorArray("_Points")[1]);

            // Switching the trail off empties _Points2 at once and _Points within three steps.
            brownian.AdjustLocusSwitch(false);
            Assert.All(line.GetVectorArray("_Points2"), p => Assert.True(empty == p));
            Lab.Step(3);
            Assert.All(line.GetVectorArray("_Points"), p => Assert.True(empty == p));
            brownian.AdjustLocusMode(0);
            // Back in mode 0, one step brings the earlier sample into slot 1 and the view's
            // current point into slot 3.
            brownian.AdjustLocusSwitch(true);
            Lab.Step();
            Vector4[] trail = line.GetVectorArray("_Points");
            Assert.True(sample == trail[1]);
            Assert.True(view.GetVectorArray("_Points")[0] == trail[3]);

            // Removal puts back the trails' own material instance taken before Init and deletes
            // the component.
            brownian.RemoveBrownMotion();
            Assert.Same(own, trails.GetComponent<MeshRenderer>().sharedMaterial);
            Assert.Null(holder.GetComponent<BrownianMotion>());
            ChargeJobTests.Remove(holder.transform, cells.transform, trails.transform);
        }

        [Fact]
        public void ThePlainMicroscopeViewOnlyTakesItsBackgroundAndCanBeRemoved()
        {
            var microscope = new GameObject("microscope");
            var plain = ChargeJobTests.Child(microscope, "Fx").AddComponent<MicroscopeDefautMotion>();
            GameObject cells = DrawnPart("cells", new Vector3(218, 0, 0));
            GameObject lines = DrawnPart("lines", new Vector3(218, 0, 0));
            Material own = cells.GetComponent<MeshRenderer>().material;
            plain.InitMicroscopeDefautMotion(cells, lines);
            var ctrl = microscope.AddComponent<MicroscopeCtrl>();
            ctrl.SetMicroscopeEffect("Fx");
            // Only the first colour reaches the view: _Color turns red while _CellColor stays
            // unset.
            ctrl.AdjustBrightness(Color.red, Color.blue);
            Material view = cells.GetComponent<MeshRenderer>().sharedMaterial;
            Assert.Equal("Defaut/Motion", view.shader.name);
            Assert.True(Color.red == view.GetColor("_Color"));
            Assert.True(default(Color) == view.GetColor("_CellColor"));
            Assert.Equal("Defaut/Line", lines.GetComponent<MeshRenderer>().sharedMaterial.shader.name);

            // Removal puts back the cells' original material instance and deletes the component.
            plain.RemoveDefautMotion();
            Assert.Same(own, cells.GetComponent<MeshRenderer>().sharedMaterial);
            Assert.Null(microscope.GetComponentInChildren<MicroscopeDefautMotion>());
            ChargeJobTests.Remove(microscope.transform, cells.transform, lines.transform);
        }

        [Fact]
        public void CameraInfoNeedsAnEnabledCameraOnTheLabObjectLayerOrTheMainOneOnPsvr()
        {
            var info = new GameObject("info").AddComponent<CameraInfoCtrl>();
            // Before Init there is no camera: position zero, field of view −1 and identity
            // rotation.
            Assert.Equal((Vector3.zero, -1f), (info.GetCameraPosition(), info.GetCameraFieldOfView()));
            Assert.True(Quaternion.identity == info.GetCameraRotation());
            var ui = new GameObject("ui", typeof(Camera)) { tag = "MainCamera" };
            // The main camera sees only the Screen layer and the other camera is disabled, so Init
            // finds no camera and logs an error.
            ui.GetComponent<Camera>().cullingMask = 1 << LayerMask.NameToLayer("Screen");
            var off = new GameObject("off", typeof(Camera));
            off.GetComponent<Camera>().enabled = false;
            using (var log = new LogCapture())
            {
                info.Init();
                Assert.True(log.Has(LogType.Error, "Camera is null"));
            }
            Assert.Equal(-1f, info.GetCameraFieldOfView());

            // The lab camera keeps the default culling mask, which includes LabObject, so the next
            // Init takes it.
            var lab = new GameObject("lab", typeof(Camera));
            lab.transform.position = new Vector3(222, 1, 0);
            lab.transform.rotation = Quaternion.Euler(0, 90, 0);
            lab.GetComponent<Camera>().fieldOfView = 40;
            info.Init();
            Assert.Equal(40f, info.GetCameraFieldOfView());
            Lab.Near(new Vector3(0, 90, 0), info.GetCameraEulerAngles());

            // On Psvr, Init takes the main camera instead; its field of view was never set, so it
            // is Unity's default of 60.
            Lab.OnPsvr(() =>
            {
                info.Init();
                Assert.Equal(60f, info.GetCameraFieldOfView());
            });
            ChargeJobTests.Remove(info, ui.transform, off.transform, lab.transform);
        }

        [Fact]
        public void OffWindowsAPartIsOutlinedByACopyAndFlashingOnlyLogs()
        {
            RuntimePlatform platform = Application.platform;
            var part = new GameObject("part");
            part.transform.position = new Vector3(230, 0, 0);
            DrawnPart("a", new Vector3(-1, 0, 0), part);
            DrawnPart("b", new Vector3(1, 0, 0), part);
            var highlighter = part.AddComponent<Highlighter>();
            try
            {
                // Off Windows, Highlight adds a VRTK_OutlineObjectCopyHighlighter whose copy mesh
                // joins both parts, 8 vertices each, giving 16.
                Application.platform = RuntimePlatform.LinuxPlayer;
                highlighter.Highlight(true, Color.red);
                var outline = part.GetComponent<VRTK_OutlineObjectCopyHighlighter>();
                Assert.True(outline.IsHighlighted);
                GameObject copy = outline.highlightModels[0];
                Assert.Equal(16, copy.GetComponent<MeshFilter>().sharedMesh.vertexCount);
                Assert.Equal(3002, copy.GetComponent<MeshRenderer>().sharedMaterials[1].renderQueue);
                // A second Highlight reuses the one outline component and only changes its colour.
                highlighter.Highlight(true, Color.blue);
                Assert.Single(part.GetComponents<VRTK_OutlineObjectCopyHighlighter>());
                Assert.True(Color.blue == outline.HighlightColor);

                highlighter.Highlight(false, Color.blue);
                Assert.False(outline.IsHighlighted);
                // After b is excluded and the mesh is rebuilt, the copy holds only a's 8 vertices.
                highlighter.SetNonHighlighter("b");
                highlighter.UpdateVRTK_Mesh();
                Assert.Equal(8, copy.GetComponent<MeshFilter>().sharedMesh.vertexCount);
                using (var log = new LogCapture())
                {
                    // Both flash calls log the same error, and neither adds a
                    // HighlightingSystem.Highlighter.
                    highlighter.Flash(true, Color.red, Color.blue);
                    highlighter.FlashTime(Color.red, Color.blue, 1, 1);
                    Assert.Equal(2, log.Entries.FindAll(e => e.type == LogType.Error && e.text == "PS4 highlighter is no suppert").Count);
                }
                Assert.Null(part.GetComponent<HighlightingSystem.Highlighter>());
            }
            finally
            {
                Application.platform = platform;
            }
            ChargeJobTests.Remove(part.transform);
        }

        [Fact]
        public void OnWindowsAPartFlashesForAWhileAndItsNonHighlightedChildrenStayOut()
        {
            RuntimePlatform platform = Application.platform;
            var part = new GameObject("part");
            part.transform.position = new Vector3(235, 0, 0);
            DrawnPart("a", new Vector3(-1, 0, 0), part);
            GameObject b = DrawnPart("b", new Vector3(1, 0, 0), part);
            var highlighter = part.AddComponent<Highlighter>();
            try
            {
                Application.platform = RuntimePlatform.WindowsEditor;
                // b is excluded before the first highlight; c, added after it, is picked up by the
                // second highlight, which reuses the same HighlightingSystem component.
                highlighter.SetNonHighlighter("b");
                highlighter.Highlight(true, Color.red);
                var glow = part.GetComponent<HighlightingSystem.Highlighter>();
                GameObject c = DrawnPart("c", new Vector3(0, 1, 0), part);
                highlighter.Highlight(true, Color.green);
                Assert.Same(glow, part.GetComponent<HighlightingSystem.Highlighter>());
                Assert.True(Color.green == glow.ConstantColor);
                Assert.Contains(c.GetComponent<MeshRenderer>(), glow.Renderers);
                Assert.DoesNotContain(b.GetComponent<MeshRenderer>(), glow.Renderers);

                // The flash runs red and blue at frequency 2; three steps later the part is still
                // highlighted, and after five more steps the component is gone.
                highlighter.FlashTime(Color.red, Color.blue, 2, 0.1f);
                Assert.True(glow.IsFlashing);
                Assert.Equal((Color.red, Color.blue, 2f), (glow.FlashingColor1, glow.FlashingColor2, glow.FlashingFrequency));
                Lab.Step(3);
                Assert.True(highlighter.Highlighted);
                Lab.Step(5);
                Assert.Null(part.GetComponent<HighlightingSystem.Highlighter>());
                Assert.False(highlighter.Highlighted);
            }
            finally
            {
                Application.platform = platform;
            }
            ChargeJobTests.Remove(part.transform);
        }

        [Fact]
        public void AGhostLiesOverItsTurnedSourceWhereverItIsAttached()
        {
            var stand = new GameObject("stand");
            stand.transform.position = new Vector3(240, 1, 0);
            var source = ChargeJobTests.Child(stand, "source");
            source.transform.localPosition = new Vector3(0, 0, 2);
            // Under the stand, the source is offset, turned 90° and stretched 2× along x; the tray
            // has its own place and a −45° turn.
            source.transform.localRotation = Quaternion.Euler(0, 90, 0);
            source.transform.localScale = new Vector3(2, 1, 1);
            GameObject a = DrawnPart("a", new Vector3(1, 0, 0), source);
            GameObject b = DrawnPart("b", new Vector3(-1, 0, 0), source);
            var tray = new GameObject("tray");
            tray.transform.position = new Vector3(245, 0, 0);
            tray.transform.rotation = Quaternion.Euler(0, -45, 0);

            // Whatever the tray's pose, the ghost's bounds must match the combined renderer bounds
            // of a and b.
            GhostComponent ghost = GhostComponent.Create(source.transform, tray.transform);
            Bounds expected = a.GetComponent<MeshRenderer>().bounds;
            expected.Encapsulate(b.GetComponent<MeshRenderer>().bounds);
            Bounds actual = ghost.GetComponent<MeshRenderer>().bounds;
            Lab.Near(expected.center, actual.center);
            Lab.Near(expected.size, actual.size);
            ChargeJobTests.Remove(stand.transform, tray.transform);
        }

        [Fact]
        public void MaterialChangesNeedARendererAndAnIndexInRange()
        {
            GameObject part = DrawnPart("part", new Vector3(250, 0, 0));
            MeshRenderer r = part.GetComponent<MeshRenderer>();
            // Two materials with no shader give slots 0 and 1 for the index checks.
            r.sharedMaterials = new[] { new Material((Shader)null), new Material((Shader)null) };
            var materials = new MaterialController.MaterialController("GenernalResource");
            using (var log = new LogCapture())
            {
                // Before SetRender, every call logs the missing renderer; SetRender(null) logs it
                // once more and returns false.
                materials.ChangeMat("Material/Hologram");
                Assert.True(log.Has(LogType.Error, "the Render component is null"));
                Assert.False(materials.SetRender(null));
                Assert.Equal(2, log.Entries.FindAll(e => e.text.StartsWith("the Render component is null")).Count);
            }
            materials.SetRender(r);
            using (var log = new LogCapture())
            {
                // Index 5 is past the two materials, so the call is logged.
                materials.SetColor(5, "_Color", Color.red);
                Assert.True(log.Has(LogType.Error, "the index is out of range the length of materials"));
            }
            materials.SetFloat(1, "_Glow", -1);
            Assert.Equal(0f, r.sharedMaterials[1].GetFloat("_Glow"));
            // Slot 1's colour goes onto the shared material, while slot 0's red goes only into the
            // renderer's property block and leaves material 0 unchanged.
            materials.SetMainColor(1, Color.green);
            materials.SetMainColor(0, Color.red);
            var block = new MaterialPropertyBlock();
            r.GetPropertyBlock(block);
            Assert.True(Color.red == block.GetColor("_Color"));
            Assert.True(Color.green == r.sharedMaterials[1].color);
            Assert.False(Color.red == r.sharedMaterials[0].color);

            // The overload with an index sets _TintColor on that material; the overload without
            // one sets _Color on material 0.
            ChangeMateria.ChangeColor(part, 1, Color.yellow, 4);
            ChangeMateria.ChangeColor(part, Color.blue, 9);
            Assert.True(Color.yellow == r.sharedMaterials[1].GetColor("_TintColor"));
            Assert.True(default(Color) == r.sharedMaterials[0].GetColor("_TintColor"));
            Assert.True(Color.blue == r.sharedMaterials[0].GetColor("_Color"));

            // Index 2 and a path that loads nothing leave the materials as they were; the Hologram
            // path then replaces slot 0.
            materials.ChangeMat(2, "Material/Hologram");
            materials.ChangeMat("Material/Nothing");
            Assert.DoesNotContain(r.sharedMaterials, m => m.name == "Hologram");
            materials.ChangeMat("Material/Hologram");
            Assert.Equal("Hologram", r.sharedMaterials[0].name);

            ChargeJobTests.Remove(r);
        }

        [Fact]
        public void TheTextureDisplayRefusesRepeatsMissingTexturesAndBadPositions()
        {
            var clock = new GameObject("clock");
            clock.transform.position = new Vector3(285, 0, 0);
            GameObject first = DrawnPart("A", Vector3.zero, clock);
            GameObject twin = DrawnPart("A2", Vector3.up, clock);
            GameObject second = DrawnPart("B", Vector3.right, clock);
            var display = clock.AddComponent<TextureDisplay>();
            // The digit textures are loaded here so they can be compared by reference with what
            // the display applies.
            Texture one = Resources.Load<Texture>("Textures/ShuZi/1");
            Texture two = Resources.Load<Texture>("Textures/ShuZi/2");
            using (var log = new LogCapture())
            {
                // Each key binds once per group; a repeated key and a path with no texture are
                // both refused and logged.
                Assert.True(display.BindTexture('1', "Textures/ShuZi/1"));
                Assert.False(display.BindTexture('1', "Textures/ShuZi/2"));
                Assert.True(log.Has(LogType.Error, "TextureDisplay::BindTexture, key repeat, key = 1"));
                Assert.False(display.BindTexture('3', "Textures/ShuZi/none"));
                Assert.True(log.Has(LogType.Error, "no found texture, path = Textures/ShuZi/none"));
                // A display name can be created only once, and the length must be above 0.
                Assert.True(display.CreateDisplay("time", 2));
                Assert.False(display.CreateDisplay("time", 3));
                Assert.False(display.CreateDisplay("none", 0));
                // Binding needs a known display, a child with that name and a slot counted from 1:
                // slot 0 is logged as indexId −1, and slot 3 is past the length of 2.
                Assert.False(display.BindDisplay("date", 1, "A"));
                Assert.False(display.BindDisplay("time", 1, "C"));
                Assert.False(display.BindDisplay("time", 0, "A"));
                Assert.True(log.Has(LogType.Error, "indexId error, indexId = -1"));
            }
            Assert.False(display.BindDisplay("time", 3, "A"));
            // A child binds to a slot only once, but a slot can take several children, so A and A2
            // both take slot 1.
            Assert.True(display.BindDisplay("time", 1, "A"));
            Assert.False(display.BindDisplay("time", 1, "A"));
            Assert.True(display.BindDisplay("time", 1, "A2"));
            Assert.True(display.BindDisplay("time", 2, "B"));

            using (var log = new LogCapture())
            {
                // The text must be exactly as long as the display; 111 is refused and nothing is
                // drawn.
                display.ShowDisplay("time", "111");
                Assert.True(log.Has(LogType.Error, "need string length = 2"));
                Assert.Null(first.GetComponent<MeshRenderer>().sharedMaterial.GetTexture("_MainTex"));
                // In 17, the 7 has no texture and is logged, yet the 1 still reaches A and A2.
                display.ShowDisplay("time", "17");
                Assert.True(log.Has(LogType.Error, "key 7 no found"));
            }
            Assert.Same(one, first.GetComponent<MeshRenderer>().sharedMaterial.GetTexture("_MainTex"));
            Assert.Same(one, twin.GetComponent<MeshRenderer>().sharedMaterial.GetTexture("_MainTex"));

            // A new group lets key 1 bind again, now to texture 2; a space in the text hides the
            // children in its slot.
            display.TextureGroup = "reversed";
            Assert.True(display.BindTexture('1', "Textures/ShuZi/2"));
            display.ShowDisplay("time", " 1");
            Assert.False(first.activeSelf);
            Assert.Same(two, second.GetComponent<MeshRenderer>().sharedMaterial.GetTexture("_MainTex"));
            ChargeJobTests.Remove(clock.transform);
        }
    }
}

/*
 * Builds small scenes for the optics and display helpers and checks their effect on Unity
 * components: lamp light on a meter, light and particle settings, the microscope's Brownian
 * shader, camera placement at a best viewing angle, highlighting, ghost copies, recolouring,
 * material swaps and texture-based digit displays. LuxLamp and DrawnPart are shared builders that
 * the tests call to set up lamps and drawn parts. Each test removes what it created through
 * ChargeJobTests.Remove.
 */
using HighlightingSystem;
using UnityEngine;
using Xunit;

namespace VLabGeneralAbility.Tests
{
    public partial class OpticsJobTests
    {
        /// <summary>A lamp for the light meter, switched on, at the given place.</summary>
        internal static LightSourceCtrl LuxLamp(string name, Vector3 position, LightSourceType type, float range, float intensity)
        {
            var lamp = new GameObject(name).AddComponent<LightSourceCtrl>();
            lamp.transform.position = position;
            lamp.Init();
            lamp.SetLightOn(true);
            // SetLightType takes an int, so the enum is cast.
            lamp.SetLightType((int)type);
            lamp.SetRange(range);
            lamp.SetLightIntensity(intensity);
            return lamp;
        }

        /// <summary>A drawn part: a box mesh with one blank material, under the parent if one is given.</summary>
        internal static GameObject DrawnPart(string name, Vector3 localPosition, GameObject parent = null)
        {
            // With a parent the part is made as its child, so localPosition is relative to the
            // parent; otherwise it is a root object and localPosition is its world position.
            var go = parent != null ? ChargeJobTests.Child(parent, name) : new GameObject(name);
            go.transform.localPosition = localPosition;
            go.AddComponent<MeshFilter>().sharedMesh = ChemistryJobTests.Box();
            go.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
            return go;
        }

        [Fact]
        public void ALampLightsTheMeterAndSetsTheUnityLightAndItsParticles()
        {
            var lamp = LuxLamp("lamp", new Vector3(200, 0, 2), LightSourceType.PointLight, 4, 100);
            var meter = ChargeJobTests.Box("meter", new Vector3(200, 0, 0)).AddComponent<LightPowerCtrl>();
            meter.Init();
            // (range 4 - distance 2) / 4 * intensity 100 * (90 - 45 degrees off the meter's normal) / 90
            Assert.Equal(25f, meter.GetLightsLux(new Vector3(0, 1, 1)), 3);

            var bulb = new GameObject("bulb", typeof(Light)).AddComponent<LightCtrl>();
            // Per the asserts, intensity 1, spot angle 30 and range 5 reach the Light, and its
            // type is Point.
            bulb.Init("", 2, Color.red, true, 1, 30, 5);
            Light light = bulb.GetComponent<Light>();
            Assert.Equal((LightType.Point, 5f, 1f, 30f), (light.type, light.range, light.intensity, light.spotAngle));
            Assert.True(Color.red == light.color);

            var glow = new GameObject("glow", typeof(ParticleSystem));
            var sparks = glow.AddComponent<LightParticleController>();
            // After Init the particle system plays, and the size and colour land in its start size
            // and start colour.
            sparks.Init(glow);
            sparks.ChangeParticleSize(2);
            sparks.ChangeParticleColor(Color.yellow);
            ParticleSystem particles = glow.GetComponent<ParticleSystem>();
            Assert.Equal(2f, particles.startSize);
            Assert.True(particles.isPlaying);
            Assert.True(Color.yellow == particles.startColor);
            ChargeJobTests.Remove(lamp, meter, bulb, sparks);
        }

        [Fact]
        public void BrownianParticlesWanderEachFrameUnderTheMicroscope()
        {
            var microscope = new GameObject("microscope");
            var brownian = ChargeJobTests.Child(microscope, "Fx").AddComponent<BrownianMotion>();
            GameObject cells = DrawnPart("cells", new Vector3(210, 0, 0));
            GameObject trails = DrawnPart("trails", new Vector3(210, 0, 0));
            // The cells and trails parts go to the Brownian effect on the child named Fx, the same
            // name SetMicroscopeEffect is given below.
            brownian.InitBrownianMotion(cells, trails);
            var ctrl = microscope.AddComponent<MicroscopeCtrl>();
            ctrl.SetMicroscopeEffect("Fx");

            // The effect puts the Brownian/Motion shader on the cells material, with 100 points in
            // _Points and render queue 3001.
            Material view = cells.GetComponent<MeshRenderer>().sharedMaterial;
            Assert.Equal("Brownian/Motion", view.shader.name);
            Assert.Equal(100, view.GetInt("_Points_Num"));
            Assert.Equal(3001, view.renderQueue);
            Vector4[] before = view.GetVectorArray("_Points");
            Lab.Step();
            Vector4[] after = view.GetVectorArray("_Points");
            // Untrailed particles step 0.001 towards a new random target every frame.
            for (int i = 3; i < 100; i++) Assert.Equal(0.001f, Vector4.Distance(before[i], after[i]), 5);

            // A blur request of 9 is read back as 5, and the second colour passed to
            // AdjustBrightness becomes _CellColor.
            ctrl.AdjustBlurSize(9);
            ctrl.AdjustBrightness(Color.black, Color.green);
            Assert.Equal(5, view.GetInt("_BlurSize"));
            Assert.True(Color.green == view.GetColor("_CellColor"));
            ChargeJobTests.Remove(microscope.transform, cells.transform, trails.transform);
        }

        [Fact]
        public void TheCameraIsReportedAndTakenToTheBestViewingAngleAndBack()
        {
            // Lab.MainCamera places a camera at (250,1,0); CameraInfoCtrl reports its position and
            // a field of view of 60.
            var eye = Lab.MainCamera(new Vector3(250, 1, 0));
            var info = new GameObject("info").AddComponent<CameraInfoCtrl>();
            info.Init();
            Lab.Near(new Vector3(250, 1, 0), info.GetCameraPosition());
            Assert.Equal(60f, info.GetCameraFieldOfView());

            var element = new GameObject("element");
            element.transform.position = new Vector3(250, 0, 3);
            element.transform.rotation = Quaternion.Euler(0, 180, 0);
            GameObject lens = ChargeJobTests.Child(element, "lens");
            lens.transform.localPosition = new Vector3(0, 0.2f, 0);
            // The lens sits at (250,0.2,3) and the element's 180 degree turn makes its forward -z,
            // so the asserted spot 0.5 from the lens is (250,0.2,2.5), with the camera looking +z
            // at the lens.
            BestCameraAngle.Instance.EnterBestAngle(lens.transform, element.transform, 0.5f);
            Lab.Near(new Vector3(250, 0.2f, 2.5f), info.GetCameraPosition());
            Lab.Near(Vector3.forward, eye.transform.forward);

            // Exit returns the camera to where it stood before entering, with the same facing.
            BestCameraAngle.Instance.ExitBestAngle();
            Lab.Near(new Vector3(250, 1, 0), info.GetCameraPosition());
            Lab.Near(Vector3.forward, eye.transform.forward);
            ChargeJobTests.Remove(eye, info, element.transform);
        }

        [Fact]
        public void APartIsHighlightedGhostedAndRecoloured()
        {
            RuntimePlatform platform = Application.platform;
            var eye = new GameObject("eye", typeof(Camera));
            var part = new GameObject("part");
            part.transform.position = new Vector3(260, 0, 0);
            DrawnPart("a", new Vector3(-1, 0, 0), part);
            DrawnPart("b", new Vector3(1, 0, 0), part);
            var highlighter = part.AddComponent<Highlighter>();
            try
            {
                // The platform is switched to WindowsPlayer only around the highlight calls and
                // put back in finally.
                Application.platform = RuntimePlatform.WindowsPlayer;
                // Turning the highlight on adds a constant red HighlightingSystem highlighter to
                // the part and a HighlightingRenderer to the camera; turning it off removes the
                // highlighter.
                highlighter.Highlight(true, Color.red);
                var glow = part.GetComponent<HighlightingSystem.Highlighter>();
                Assert.True(glow.IsConstant && Color.red == glow.ConstantColor);
                Assert.True(highlighter.Highlighted);
                Assert.NotNull(eye.GetComponent<HighlightingRenderer>());
                highlighter.Highlight(false, Color.red);
                Assert.Null(part.GetComponent<HighlightingSystem.Highlighter>());
            }
            finally
            {
                Application.platform = platform;
            }

            var tray = new GameObject("tray");
            // The ghost is named after the part with -Ghost, parented to the tray, has one mesh of
            // 16 vertices, the Effect/Xray material, the LabObject layer and a NonHighlighter.
            GhostComponent ghost = GhostComponent.Create(part.transform, tray.transform);
            Assert.Equal("part-Ghost", ghost.name);
            Assert.Same(tray.transform, ghost.transform.parent);
            Assert.Equal(16, ghost.GetComponent<MeshFilter>().sharedMesh.vertexCount);
            Material xray = ghost.GetComponent<MeshRenderer>().sharedMaterial;
            Assert.Equal("Effect/Xray", xray.shader.name);
            Assert.True(new Color(0.0901f, 0.0862f, 0.0862f, 1) == xray.GetColor("_RimColor"));
            Assert.Equal(LayerMask.NameToLayer("LabObject"), ghost.gameObject.layer);
            Assert.NotNull(ghost.GetComponent<NonHighlighter>());
            // Recycle destroys the ghost, so Unity's object truth test reports it as false.
            GhostComponent.Recycle(ghost);
            Assert.False(ghost);

            // ChangeColor writes the colour into _EmissionColor of every renderer under the part.
            ChangeMateria.ChangeColor(part, Color.red, 2);
            foreach (MeshRenderer r in part.GetComponentsInChildren<MeshRenderer>())
                Assert.True(Color.red == r.sharedMaterial.GetColor("_EmissionColor"));

            MeshRenderer a = part.transform.Find("a").GetComponent<MeshRenderer>();
            // Two materials give the controller a slot 1 to address.
            a.sharedMaterials = new[] { new Material((Shader)null), new Material((Shader)null) };
            var materials = new MaterialController.MaterialController("GenernalResource");
            Assert.True(materials.SetRender(a));
            materials.SetFloat(1, "_Glow", 2);
            Assert.Equal(1f, a.sharedMaterials[1].GetFloat("_Glow"));
            // ChangeMat loads Material/Hologram from the GenernalResource package into slot 1.
            materials.ChangeMat(1, "Material/Hologram");
            Assert.Equal("Hologram", a.sharedMaterials[1].name);
            ChargeJobTests.Remove(eye.transform, part.transform, tray.transform);
        }

        [Fact]
        public void AStringIsShownAsTexturesOnARowOfObjects()
        {
            var clock = new GameObject("clock");
            clock.transform.position = new Vector3(280, 0, 0);
            GameObject first = DrawnPart("A", Vector3.zero, clock);
            GameObject second = DrawnPart("B", Vector3.right, clock);
            var display = clock.AddComponent<TextureDisplay>();
            // Each BindTexture ties one character to a texture path; CreateDisplay then makes a
            // two-place display named time whose places 1 and 2 bind to children A and B.
            Assert.True(display.BindTexture('1', "Textures/ShuZi/1"));
            Assert.True(display.BindTexture('0', "Textures/ShuZi/0"));
            Assert.True(display.BindTexture('9', "Textures/ShuZi/9"));
            Assert.True(display.CreateDisplay("time", 2));
            Assert.True(display.BindDisplay("time", 1, "A"));
            Assert.True(display.BindDisplay("time", 2, "B"));
            // In "1 " the 1 puts its texture on A, and the space, which has no bound texture,
            // hides B.
            display.ShowDisplay("time", "1 ");

            Assert.Same(Resources.Load<Texture>("Textures/ShuZi/1"), first.GetComponent<MeshRenderer>().sharedMaterial.GetTexture("_MainTex"));
            Assert.True(first.activeSelf);
            Assert.False(second.activeSelf);
            // Showing 09 swaps A to the 0 texture and shows B again with the 9.
            display.ShowDisplay("time", "09");
            Assert.Same(Resources.Load<Texture>("Textures/ShuZi/0"), first.GetComponent<MeshRenderer>().sharedMaterial.GetTexture("_MainTex"));
            Assert.Same(Resources.Load<Texture>("Textures/ShuZi/9"), second.GetComponent<MeshRenderer>().sharedMaterial.GetTexture("_MainTex"));
            Assert.True(second.activeSelf);
            ChargeJobTests.Remove(clock.transform);
        }
    }
}

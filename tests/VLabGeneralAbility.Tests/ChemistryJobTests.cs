/*
 * Each test builds a small object tree by hand and attaches one chemistry component, either
 * directly or through the phenomenon manager's CreateComponent by type id. It then drives the
 * component through EmitEvent, UpdateParams or its own setters, advances frames with Lab.Step and
 * asserts on what Unity now holds: audio sources, particle systems, materials, transforms and
 * JSON. Box, Vessel, Values, LabelTree and Blow are the shared builders, and ElectricityJobTests
 * reuses Box. Every test ends by handing its roots to ChargeJobTests.Remove.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LiquidVolumeFX;
using LitJson;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace VLabGeneralAbility.Tests
{
    /// <summary>One test a job of chemistry (A3), through the phenomenon manager, the repo's files and the player loop.</summary>
    public class ChemistryJobTests
    {
        /// <summary>
        /// Every test that creates phenomena by type id goes through this one shared singleton
        /// instance.
        /// </summary>
        internal static ChemicalPhenomenonManager Manager => Singleton<ChemicalPhenomenonManager>.Instance;

        /// <summary>A box 1 wide and deep and 1 high, standing on its origin.</summary>
        internal static Mesh Box()
        {
            var mesh = new Mesh();
            // Bits 0, 1 and 2 of i choose x, y and z, so the eight corners span x and z from -0.5
            // to 0.5 and y from 0 to 1. For example, i = 5 (binary 101) gives (0.5, 0, 0.5).
            mesh.vertices = Enumerable.Range(0, 8).Select(i => new Vector3((i & 1) - 0.5f, (i >> 1) & 1, ((i >> 2) & 1) - 0.5f)).ToArray();
            // Only vertices are set, so the mesh carries corners and bounds but no faces.
            mesh.RecalculateBounds();
            return mesh;
        }

        /// <summary>A vessel: a box mesh that is drawn, with a LiquidVolume at the given level.</summary>
        internal static LiquidVolume Vessel(string name, Vector3 position, float level = 0.5f)
        {
            var go = new GameObject(name);
            go.transform.position = position;
            go.AddComponent<MeshFilter>().sharedMesh = Box();
            go.AddComponent<MeshRenderer>();
            var liquid = go.AddComponent<LiquidVolume>();
            liquid.level = level;
            return liquid;
        }

        /// <summary>
        /// Reads its arguments as alternating key and value. Values("a", "1", "b", "2") gives {a:
        /// 1, b: 2}, a repeated key keeps its last value, and an odd count throws when pairs[i + 1]
        /// runs past the end.
        /// </summary>
        internal static Dictionary<string, string> Values(params string[] pairs)
        {
            var values = new Dictionary<string, string>();
            for (int i = 0; i < pairs.Length; i += 2) values[pairs[i]] = pairs[i + 1];
            return values;
        }

        [Fact]
        public void PhenomenaAreMadeByTypeIdAndTakeTheirParameters()
        {
            // Id 11 is unsupported, so CreateComponent returns null rather than throwing.
            Assert.False(Manager.IsSupportType(11));
            Assert.Null(Manager.CreateComponent(new GameObject("nothing"), 11));
            var go = new GameObject("speaker");
            // Creating type 98 also adds a looping AudioSource to the same GameObject, which the
            // next lines read back.
            ChemicalPhenomenon cp = Manager.CreateComponent(go, 98);
            AudioSource audio = go.GetComponent<AudioSource>();
            Assert.True(audio.loop);
            Assert.True(cp.IsSupportParams("SoundVolumeParams"));
            Assert.Equal(98, cp.GetPhenomenonType());

            // The unknown "Other" key sits between the two known keys and does not stop either of
            // them from applying.
            cp.UpdateParams(Values("SoundVolumeParams", "0.5", "Other", "x", "CustomSoundResouceParams", "QiPao"));
            Assert.Equal(0.5f, audio.volume);
            Assert.Equal("QiPao", audio.clip.name);
            Assert.True(audio.isPlaying);
            ChargeJobTests.Remove(go.transform);
        }

        [Fact]
        public void SmokeIsSwappedByNameAndFollowsItsAmountAndColour()
        {
            // The layer is set before the component is created so the test can check that the
            // spawned child copies it.
            var go = new GameObject("chimney") { layer = LayerMask.NameToLayer("LabObject") };
            ChemicalPhenomenon smoke = Manager.CreateComponent(go, ChemicalPhenomenonType.YanWu);
            // The "ChangePhenomenon" event instantiates a prefab as a child named with Unity's
            // "(Clone)" suffix, and the child starts playing straight away.
            smoke.EmitEvent("ChangePhenomenon", "YanWu");
            ParticleSystem puff = go.transform.Find("YanWu(Clone)").GetComponent<ParticleSystem>();
            Assert.True(puff.isPlaying);
            Assert.Equal(go.layer, puff.gameObject.layer);

            // The words "big" and "deep" map to a rate of 40 per second and a black start colour.
            smoke.UpdateParams(Values("SmokeAmountParams", "big", "ParticleColorParams", "deep"));
            Assert.Equal(40f, puff.emission.rateOverTime.constant);
            Assert.True(new Color(0, 0, 0) == puff.main.startColor.colorMax);

            Object.Destroy(smoke);
            // Unity runs Destroy at the end of the frame, so a step is needed before the spawned
            // clone is gone as well.
            Lab.Step();
            Assert.Null(go.transform.Find("YanWu(Clone)"));
            ChargeJobTests.Remove(go.transform);
        }

        [Fact]
        public void APhenomenonSoundComesFromTheSoundDatabase()
        {
            // This is a plain object, not a component, so it is created with new.
            var sounds = new ChemicalPhenomenon_SoundManager();
            Assert.Equal("QiPao", sounds.GetChemicalType(ChemicalPhenomenonType.QiPao));
            var go = new GameObject("kettle");
            // InitPlaySounds only loads and names the clip, and PlaySound is what starts it.
            sounds.InitPlaySounds(go, "QiPao");
            AudioSource audio = go.GetComponent<AudioSource>();
            Assert.Equal("QiPao", audio.clip.name);
            Assert.False(audio.isPlaying);
            sounds.PlaySound();
            Assert.True(audio.isPlaying);

            // The write goes to a random copy in the temp folder, so the shipped sounds.db under
            // StreamingAssets is never changed.
            string copy = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            File.Copy(Path.Combine(Application.streamingAssetsPath, "DataBase/sounds.db"), copy);
            try
            {
                // The row is written under the name "Bubbling" and the category
                // "ChemicalPhenomenon", the same pair the read below uses.
                new ChemicalPhenomenonSoundData(copy).WriteChemicalSoundData(
                    new ChemicalSoundData("Bubbling", "ChemicalPhenomenon", "Assets/Resources/Sfx/bubbling.wav", JsonMapper.ToObject("{\"volume\":2}")),
                    "Bubbling", "ChemicalPhenomenon");
                // A second instance reads the row back from the file, and Assert.Single also fails
                // if the write left more than one row for that name and category.
                ChemicalSoundData row = Assert.Single(new ChemicalPhenomenonSoundData(copy).GetSoundData("Bubbling", "ChemicalPhenomenon"));
                Assert.Equal("Assets/Resources/Sfx/bubbling.wav", row.Path);
                Assert.Equal(2, (int)row.Data["volume"]);
            }
            finally
            {
                // The copy is deleted in finally, so a failing assert still removes it.
                File.Delete(copy);
            }
            ChargeJobTests.Remove(go.transform);
        }

        [Fact]
        public void BubblesRiseInTheLiquidAndAreRecycledAtItsSurface()
        {
            // The vessel stands at x = 30, apart from the other tests' vessels at 32 and 34.
            LiquidVolume liquid = Vessel("beaker", new Vector3(30, 0, 0));
            var cp = (ChemicalPhenomenon_QiPao3D)Manager.CreateComponent(liquid.gameObject, ChemicalPhenomenonType.QiPao3D);
            // The liquid has to be handed over through this event before the pool of
            // QiPaoParticleSystem exists on the vessel.
            cp.EmitEvent("LiquidVolume", liquid);
            var system = liquid.GetComponent<QiPaoParticleSystem>();
            Assert.Equal(10, system.qipaoCounts);

            // The bubble starts 0.1 above the vessel's base.
            cp.Emit(new Vector3(0, 0.1f, 0));
            QiPaoParticle bubble = liquid.GetComponentInChildren<QiPaoParticle>();
            // After 100 steps the bubble has risen past 0.15, so it has moved up from its start at
            // 0.1.
            Lab.Step(100);
            Assert.True(bubble.transform.position.y > 0.15f);
            // After 150 more steps it has reached the surface and is deactivated, not destroyed,
            // so it stays in the pool.
            Lab.Step(150);
            Assert.False(bubble.gameObject.activeSelf);
            // The surface height is the level times the box height: 0.5 × 1 = 0.5.
            Assert.Equal(0.5f, system.maxHeight, 4);
            ChargeJobTests.Remove(liquid);
        }

        [Fact]
        public void LiquidLevelAndLookAreSetAndSavedAsJson()
        {
            var go = new GameObject("flask");
            var adaptation = go.AddComponent<LiquidDataAdaptation>();
            // Init adds the LiquidVolume itself, and it comes with a cylinder topology and render
            // queue 2999.
            adaptation.Init(1);
            var liquid = go.GetComponent<LiquidVolume>();
            Assert.Equal(TOPOLOGY.Cylinder, liquid.topology);
            Assert.Equal(2999, liquid.renderQueue);
            // The maximum is set first, so the later SetLiquidLevel(0.8) is capped to 0.5.
            adaptation.SetLiquidMaxLevel(0.5f);
            adaptation.SetLiquidLevel(0.8f);
            Assert.Equal(0.5f, liquid.level);
            // A ripple strength of 2 comes out as a turbulence of 1.
            adaptation.SetLiquidRippleStrength(2f);
            Assert.Equal(1f, liquid.turbulence1);
            // At a level of 0.001 the whole object is deactivated, but the level is still stored,
            // and the JSON copy below reads it back as 0.001.
            adaptation.SetLiquidLevel(0.001f);
            Assert.False(go.activeSelf);

            liquid.liquidColor1 = new Color(1, 0, 0, 1);
            // The JSON is serialised to a string and parsed again, so the copy depends only on
            // what survives the text round trip.
            string json = LiquidVolumeHelper.GetLiquidInfoToJson(liquid).ToJson();
            var copy = new GameObject("copy").AddComponent<LiquidVolume>();
            LiquidVolumeHelper.SetLiquidInfofromJson(copy, JsonMapper.ToObject(json));
            Assert.Equal(0.001f, copy.level);
            Assert.Equal(TOPOLOGY.Cylinder, copy.topology);
            Assert.True(new Color(1, 0, 0, 1) == copy.liquidColor1);
            ChargeJobTests.Remove(go.transform, copy);
        }

        [Fact]
        public void AnObjectRidesInTheLiquidAndFollowsTheVessel()
        {
            // The level defaults to 0.5, so the surface lies at y = 0.5 and the box's walls sit
            // 0.5 from its axis.
            LiquidVolume liquid = Vessel("tank", new Vector3(32, 0, 0));
            var duck = new GameObject("duck");
            duck.transform.position = new Vector3(32, 0.3f, 0);
            ChemicalPhenomenon ride = Manager.CreateComponent(duck, ChemicalPhenomenonType.Movement);
            ride.EmitEvent("LiquidVolume", liquid);
            Lab.Step(5);
            Vector3 at = duck.transform.position;
            // After 5 steps the object lies between the base and the surface, with 0.0001 of slack
            // above 0.5.
            Assert.InRange(at.y, 0f, 0.5001f);
            // Its horizontal distance from the vessel's axis at x = 32 stays under 0.49, just
            // inside the 0.5 half-width.
            Assert.True(new Vector2(at.x - 32, at.z).sqrMagnitude < 0.49f * 0.49f, at.ToString());

            // The vessel moves by (1, 0, 0) and the object is expected to move by the same offset
            // within one step.
            liquid.transform.position = new Vector3(33, 0, 0);
            Lab.Step();
            Assert.True(Vector3.Distance(at + new Vector3(1, 0, 0), duck.transform.position) < 0.01f, duck.transform.position.ToString());
            ChargeJobTests.Remove(liquid, duck.transform);
        }

        [Fact]
        public void AnOilLayerFollowsTheLiquidSurface()
        {
            var stand = new GameObject("stand");
            LiquidVolume liquid = Vessel("dish", new Vector3(34, 0, 0), 0.3f);
            // Passing true keeps the dish's world position, so its local position under the stand
            // is still x = 34.
            liquid.transform.SetParent(stand.transform, true);
            var cp = (ChemicalPhenomenon_OilYeDi)Manager.CreateComponent(liquid.gameObject, ChemicalPhenomenonType.OilYeDi);
            // Setting the emit parameter spawns the layer as a child of the stand, a sibling of
            // the dish, and not inside the dish.
            cp.UpdateParams(Values("OilYeDi_EmitParams", "0.5"));
            Transform oil = stand.transform.Find("OilYeDi(Clone)");
            Assert.Equal(LayerMask.NameToLayer("LabObject"), oil.gameObject.layer);
            // The spawned layer takes the dish's local position and the "LabObject" layer.
            Lab.Near(liquid.transform.localPosition, oil.localPosition);

            Lab.Step();
            Material material = oil.GetComponent<MeshRenderer>().material;
            // The shader values appear only after a step; _Discard then equals the dish's liquid
            // level of 0.3.
            Assert.Equal(0.3f, material.GetFloat("_Discard"), 4);
            Assert.Equal(2f, material.GetFloat("_Power"));
            // SetPowerValue(1.7) turns _Power from 2 into 3, and again only after a step.
            cp.SetPowerValue(1.7f);
            Lab.Step();
            Assert.Equal(3f, material.GetFloat("_Power"));
            ChargeJobTests.Remove(stand.transform);
        }

        [Fact]
        public void PowderHeapsGrowWithTheirAmountAndBlendTheirTextures()
        {
            var dish = new GameObject("dish");
            // Init takes the dish, the heap's parent, and the heap's first child is its model,
            // which stays hidden until textures are set.
            var heap = ChargeJobTests.Child(dish, "heap").AddComponent<PowderHeapper>();
            heap.Init(dish);
            Transform model = heap.transform.GetChild(0);
            Assert.False(model.gameObject.activeSelf);
            // An amount of 20 gives the model an x scale of 0.9 once SetPrefabsProperty runs, and
            // that call returns true.
            heap.SetPowderHeapperValue(20);
            Assert.True(heap.SetPrefabsProperty());
            Assert.Equal(0.9f, model.localScale.x, 4);

            JsonData[] powders = { JsonMapper.ToObject("{\"TexturePath\":\"Assets/Resources/ElementResource/YaoPin/Jlx/Textures/Powder_White.png\"}"),
                JsonMapper.ToObject("{\"TexturePath\":\"Assets/Resources/ElementResource/YaoPin/Jlx/Textures/Powder_Blue.png\"}") };
            // Setting textures is what shows the model: ratios of 0.7 and 0.3 choose the blend
            // texture "Powder1_03" and put the first powder in _PowderTex1.
            heap.SetTexture(powders, new[] { 0.7f, 0.3f });
            Material material = model.GetComponent<MeshRenderer>().material;
            Assert.True(model.gameObject.activeSelf);
            // _R reads 2 here, with two powders given.
            Assert.Equal(2, material.GetInt("_R"));
            Assert.Equal("Powder1_03", material.GetTexture("_BlendTex").name);
            Assert.Equal("Powder_White", material.GetTexture("_PowderTex1").name);
            // Changing the ratios to 0.8 and 0.2 switches the blend texture to "Powder1_02". The
            // material is read again from the renderer to see it.
            heap.SetTexture(powders, new[] { 0.8f, 0.2f });
            Assert.Equal("Powder1_02", model.GetComponent<MeshRenderer>().material.GetTexture("_BlendTex").name);

            var jar = new GameObject("jar");
            jar.AddComponent<MeshFilter>().sharedMesh = Box();
            jar.AddComponent<MeshRenderer>();
            var powder = jar.AddComponent<FenmoWrapper>();
            powder.Init(jar);
            // Ratios of 1, 1 and 2 give a Rate of 0.75 and Rates of 2/3.
            powder.UpdateContentRatios(new[] { 1f, 1f, 2f });
            Assert.Equal(0.75f, powder.fenmo.Rate);
            Assert.Equal(2f / 3f, powder.fenmo.Rates, 4);
            // A level of 0.001 places the powder at a local height of 0.005.
            powder.SetLevel(0.001f);
            Assert.Equal(0.005f, powder.fenmo.transform.localPosition.y, 5);
            ChargeJobTests.Remove(dish.transform, jar.transform);
        }

        /// <summary>The label's tree as its prefab holds it, the canvas turned to face outwards.</summary>
        internal static GameObject LabelTree()
        {
            var bottle = new GameObject("bottle");
            var canvas = ChargeJobTests.Child(ChargeJobTests.Child(bottle, "Label"), "LabelCanvas");
            canvas.AddComponent<RectTransform>();
            canvas.AddComponent<Canvas>();
            // A 180° turn about y flips the canvas's facing, and a scale of 0.001 maps canvas
            // units to world units.
            canvas.transform.localRotation = Quaternion.Euler(0, 180, 0);
            canvas.transform.localScale = Vector3.one * 0.001f;
            ChargeJobTests.Child(canvas, "Bg").AddComponent<Image>();
            var text = ChargeJobTests.Child(canvas, "Text");
            // The order of these three children fixes the indexes the label test uses:
            // GetComponentsInChildren returns them depth-first, as name, formula and
            // concentration.
            foreach (string line in new[] { "ChineseName", "ChemistryExpression", "Concentration" })
                ChargeJobTests.Child(text, line).AddComponent<TextMeshCurveText>().fontSize = 10;
            return bottle;
        }

        [Fact]
        public void ABottleLabelShowsNameFormulaAndConcentrationAndBends()
        {
            var bottle = LabelTree();
            var label = bottle.AddComponent<ChemistryLabel>();
            // The first argument, 0.05, is the bottle's radius, and it sets both where the label
            // stands and where the bent text lies.
            label.Initialize(0.05f, "盐酸", "HCl", 0.12345f);
            // The label is pushed out along z by the radius, to (0, 0, 0.05).
            Lab.Near(new Vector3(0, 0, 0.05f), bottle.transform.Find("Label").localPosition);
            var texts = bottle.GetComponentsInChildren<TextMeshCurveText>();
            Assert.Equal("HCl", texts[1].text);
            // The concentration 0.12345 is shown as a percentage and must contain "12.35".
            Assert.Contains("12.35", texts[2].text);

            label.HideChemistryExpression();
            var name = texts[0].GetComponent<RectTransform>();
            // With the formula hidden, the name's anchors stretch vertically from 0.5 to 0.94.
            Assert.Equal((new Vector2(0, 0.5f), new Vector2(1, 0.94f)), (name.anchorMin, name.anchorMax));

            label.Bend();
            // After Bend, every vertex of the name, mapped into the bottle's space, lies 0.05 from
            // the bottle's vertical axis, on the bottle's surface.
            foreach (Vector3 vertex in texts[0].mesh.vertices)
            {
                Vector3 local = bottle.transform.InverseTransformPoint(texts[0].transform.TransformPoint(vertex));
                Assert.Equal(0.05f, Mathf.Sqrt(local.x * local.x + local.z * local.z), 4);
            }
            ChargeJobTests.Remove(bottle.transform);
        }

        /// <summary>Feeds the microphone "mic" a frame's worth of sound a frame, for 70 frames or until done.</summary>
        internal static void Blow(float loudness, System.Func<bool> done)
        {
            // The frame is 900 samples, all at the same loudness.
            float[] sound = Enumerable.Repeat(loudness, 900).ToArray();
            // done is checked before each frame, so a condition that is already met feeds nothing.
            for (int frame = 0; frame < 70 && !done(); frame++)
            {
                Lab.Step();
                Microphone.Hear("mic", sound);
            }
        }

        [Fact]
        public void BlowingIntoTheMicrophoneRunsTheQueuedActions()
        {
            var eye = Lab.MainCamera();
            Microphone.Connect("mic", true);
            int blown = 0;
            // once is declared first, as null, so its own callback can refer to it and remove it
            // from the queue.
            BlowData once = null;
            once = new BlowData { cb = () => BlowCtrl.Instance.RemoveFromQueue(once) };
            var blow = new BlowData { cb = () => blown++ };
            // once is queued ahead of blow.
            BlowCtrl.Instance.AddToQueue(once);
            BlowCtrl.Instance.AddToQueue(blow);
            try
            {
                Blow(0.5f, () => blown > 0);
                // The loop stops as soon as blown is above 0, and the count of exactly 1 shows
                // blow's callback ran only once before that.
                Assert.Equal(1, blown);
            }
            finally
            {
                // blow is removed and the microphone disconnected in finally, so a failed assert
                // leaves neither queued nor connected for other tests.
                BlowCtrl.Instance.RemoveFromQueue(blow);
                Microphone.Connect("mic", false);
                ChargeJobTests.Remove(eye, BlowCtrl.Instance);
            }
        }
    }
}

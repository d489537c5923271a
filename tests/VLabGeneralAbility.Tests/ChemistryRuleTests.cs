/*
 * Tests the rules under the chemistry phenomena: Manager's parameter presets and factory, the
 * prefab and parameter handling of each phenomenon, the sound lookups, a prefab read from the
 * build's SQLite database, and the liquid, powder, label and blow helpers. Each test builds its
 * GameObjects and drives them through UpdateParams, EmitEvent or direct setters. It then checks
 * the resulting components and values, or the messages LogCapture collected. Lab.Step passes
 * frames wherever a result shows only after an update or a destroy. Vessel, Values, Box, LabelTree
 * and Blow come in through the static using of ChemistryJobTests, and most tests end by handing
 * their objects to ChargeJobTests.Remove.
 */
using System.Collections.Generic;
using System.Linq;
using Fenmo;
using LiquidVolumeFX;
using LitJson;
using UnityEngine;
using Xunit;
using static VLabGeneralAbility.Tests.ChemistryJobTests;

namespace VLabGeneralAbility.Tests
{
    /// <summary>The rules, branches and error paths that the chemistry jobs rest on.</summary>
    public class ChemistryRuleTests
    {
        [Fact]
        public void PresetsUnknownNamesAndFailedStartsAreHandled()
        {
            // Presets are looked up by group and name and come back typed by the generic argument,
            // here the float 4.
            Assert.Equal(4f, Manager.GetParamValue<float>("SmokeAmountParams", "big"));
            Assert.True(Manager.HasParamValue("ParticleColorParams", "deep"));
            // An unknown group gives null rather than throwing, and so does CreateParam with an
            // unknown name below.
            Assert.Null(Manager.GetParamValues("X"));
            var go = new GameObject("bench");
            Assert.Null(Manager.CreateParam(go, "Unknown"));
            using (var log = new LogCapture())
            {
                // A QiPao phenomenon on an object with no LiquidVolume fails: the factory returns
                // null and two warnings are expected, one for the missing liquid and one for the
                // failed create, naming type 1, the enum's numeric value.
                Assert.Null(Manager.CreateComponent(go, ChemicalPhenomenonType.QiPao));
                Assert.True(log.Has(LogType.Warning, "no found LiquidVolume"));
                Assert.True(log.Has(LogType.Warning, "CreatePhenomenon fail, type = 1"));
            }
            Lab.Step();

            // YanWu needs no liquid, so a create on the same object succeeds; ChangePhenomenon
            // with the prefab name makes the particle child that the next lookup finds.
            ChemicalPhenomenon smoke = Manager.CreateComponent(go, ChemicalPhenomenonType.YanWu);
            smoke.EmitEvent("ChangePhenomenon", "YanWu");
            ParticleSystem puff = go.GetComponentInChildren<ParticleSystem>();
            // UpdateParams takes the group and preset pair built by Values; the preset huge sets
            // the emission rate to 10.
            smoke.UpdateParams(Values("SmokeAmountParams", "huge"));
            Assert.Equal(10f, puff.emission.rateOverTime.constant);
            using (var log = new LogCapture())
            {
                // An unknown prefab name logs a warning, and no active particle system is left
                // under the object afterwards, so the earlier YanWu child no longer counts.
                smoke.EmitEvent("ChangePhenomenon", "Nope");
                Assert.True(log.Has(LogType.Warning, "ChemicalPhenomenon Init fail, no found the prefab Nope"));
            }
            Assert.Null(go.GetComponentInChildren<ParticleSystem>());
            ChargeJobTests.Remove(go.transform);
        }

        [Fact]
        public void FlameFogGlowAndBoilingUseTheirPrefabs()
        {
            var burner = new GameObject("burner");
            // The factory returns the base type, so the result is cast to the HuoYan subtype to
            // reach huoGo, the flame it instantiated.
            var flame = (ChemicalPhenomenon_HuoYan)Manager.CreateComponent(burner, ChemicalPhenomenonType.HuoYan);
            flame.UpdateParams(Values("HuoYanChangeParams", "HuoYan"));
            GameObject first = flame.huoGo;
            // Instantiate names a copy with the (Clone) suffix, so the name shows which prefab was
            // used.
            Assert.Equal("HuoYan(Clone)", first.name);
            // HuoYanScaleParams 2 sets a uniform local scale of 2 on the current flame.
            flame.UpdateParams(Values("HuoYanScaleParams", "2"));
            Lab.Near(Vector3.one * 2, first.transform.localScale);
            // ChangePhenomenon again replaces the flame, and Unity carries out Destroy at the end
            // of the frame. Step is therefore needed before the old copy compares as false, since
            // a destroyed UnityEngine.Object is falsy, while huoGo already holds the new copy.
            flame.EmitEvent("ChangePhenomenon", "HuoYan");
            Lab.Step();
            Assert.False(first);
            Assert.NotNull(flame.huoGo);

            var cloud = new GameObject("cloud");
            ChemicalPhenomenon fog = Manager.CreateComponent(cloud, ChemicalPhenomenonType.Fog);
            fog.EmitEvent("ChangePhenomenon", "Fog");
            ParticleSystem mist = cloud.GetComponentInChildren<ParticleSystem>();
            Assert.True(mist.isPlaying);
            // FogParams 2 gives an emission rate of 20, ten times the value passed.
            fog.UpdateParams(Values("FogParams", "2"));
            Assert.Equal(20f, mist.emission.rateOverTime.constant);
            // Switching to Gas swaps the particle fog for a Gas component with gaodu 1, Top 0 and
            // Speed 0.05, and leaves no active particle system behind.
            fog.EmitEvent("ChangePhenomenon", "Gas");
            Gas.Gas gas = cloud.GetComponentInChildren<Gas.Gas>();
            Assert.Equal((1f, 0f, 0.05f), (gas.gaodu, gas.Top, gas.Speed));
            Assert.Null(cloud.GetComponentInChildren<ParticleSystem>());

            var lamp = new GameObject("lamp");
            ChemicalPhenomenon glow = Manager.CreateComponent(lamp, ChemicalPhenomenonType.FaGuang);
            // FaGuang's prefab is found directly by its clone name and is already playing, with no
            // event sent.
            ParticleSystem light = lamp.transform.Find("FaGuang(Clone)").GetComponent<ParticleSystem>();
            Assert.True(light.isPlaying);
            // After two size updates the start size is 3, not 2 times 3, so each update sets the
            // size outright instead of adding to the last one.
            glow.UpdateParams(Values("ParticleSizeScaleParams", "2"));
            glow.UpdateParams(Values("ParticleSizeScaleParams", "3"));
            Assert.Equal(3f, light.main.startSize.constant);
            var pot = new GameObject("pot");
            Manager.CreateComponent(pot, ChemicalPhenomenonType.FeiTeng);
            Assert.NotNull(pot.transform.Find("FeiTeng(Clone)"));
            ChargeJobTests.Remove(burner.transform, cloud.transform, lamp.transform, pot.transform);
        }

        [Fact]
        public void SoundLookupsThatFindNothingOnlyWarn()
        {
            var sounds = new ChemicalPhenomenon_SoundManager();
            var go = new GameObject("quiet");
            using (var log = new LogCapture())
            {
                // An unknown chemical id gives null with a warning, not an exception.
                Assert.Null(sounds.GetChemicalType(42));
                Assert.True(log.Has(LogType.Warning, "GetChemicalType fail"));
                // InitPlaySounds with an unknown name still leaves an AudioSource on the object,
                // since GetComponent below finds one, but its clip stays null.
                sounds.InitPlaySounds(go, "Nope");
                Assert.True(log.Has(LogType.Warning, "SetSoundRes fail, no found the sound Nope"));
            }
            Assert.Null(go.GetComponent<AudioSource>().clip);
            // The sound database has no entry under that name in the ChemicalPhenomenon group.
            Assert.Null(sounds.SoundsDB.GetSoundData("Nope", "ChemicalPhenomenon"));
            ChargeJobTests.Remove(go.transform);
        }

        [Fact]
        public void APrefabStoredInTheBuildsDatabaseIsReadFromThere()
        {
            Lab.InAnEmptyBuild(() =>
            {
                // The database tmp111.db under streaming assets gets a table test(name, strdata,
                // data) holding one row named flame, with strdata set and a null blob.
                string db = System.IO.Path.Combine(Application.streamingAssetsPath, "DataBase", "tmp111.db");
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(db));
                using (var connection = new Community.CsharpSqlite.SQLiteClient.SqliteConnection("Version=3;Data Source=file:" + db))
                {
                    connection.Open();
                    var cmd = connection.CreateCommand();
                    cmd.CommandText = "create table test(name text, strdata text, data blob); insert into test values('flame', 'AAAA', null)";
                    cmd.ExecuteNonQuery();
                }
                using (var log = new LogCapture())
                {
                    // The flame row is found, since no GetPrefab fail warning appears, but its
                    // data cannot be decompressed as an AssetBundle. Unity therefore logs its
                    // error and the lookup returns null; the failure lies in the load, not the
                    // lookup.
                    Assert.Null(ChemicalPhenomenon.GetPrefabFromDb("flame"));
                    Assert.True(log.Has(LogType.Error, "Failed to decompress data for the AssetBundle 'Memory'."));
                    Assert.False(log.Has(LogType.Warning, "GetPrefab fail"));
                }
            });
        }

        [Fact]
        public void BoilingBubblesMarkTheLevelStayUprightAndEmitWhereTold()
        {
            LiquidVolume liquid = Vessel("kettle", new Vector3(36, 0, 0));
            ChemicalPhenomenon boil = Manager.CreateComponent(liquid.gameObject, ChemicalPhenomenonType.QiPao);
            Transform bubbles = liquid.transform.Find("QiPao(Clone)");
            // The Level marker under daqipao sits at world height 0.55, compared to 4 decimal
            // places.
            Assert.Equal(0.55f, bubbles.Find("daqipao/Level").position.y, 4);
            // With the vessel turned upside down, one frame later the bubble root's up still
            // points to world up, so it levels itself again during its update.
            liquid.transform.rotation = Quaternion.Euler(180, 0, 0);
            Lab.Step();
            Lab.Near(Vector3.up, bubbles.up);

            // QiPaoEmitParams 1 with position pairs starts daqipao emitting and moves it to that
            // world point; 0 stops it again.
            boil.UpdateParams(Values("QiPaoEmitParams", "1", "positionX", 36.1f.ToString(), "positionY", "-0.2", "positionZ", "0"));
            Transform emitter = bubbles.Find("daqipao");
            Lab.Near(new Vector3(36.1f, -0.2f, 0), emitter.position);
            Assert.True(emitter.GetComponent<ParticleSystem>().isPlaying);
            boil.UpdateParams(Values("QiPaoEmitParams", "0"));
            Assert.False(emitter.GetComponent<ParticleSystem>().isPlaying);
            ChargeJobTests.Remove(liquid);
        }

        [Fact]
        public void BubbleSystemsCapTheirBubblesAndBoilingOnesSetTheirCountsAndRipple()
        {
            LiquidVolume liquid = Vessel("glass", new Vector3(38, 0, 0));
            var cp = (ChemicalPhenomenon_QiPao3D)Manager.CreateComponent(liquid.gameObject, ChemicalPhenomenonType.QiPao3D);
            // The LiquidVolume event hands the liquid over, and the QiPaoParticleSystem is looked
            // up on the liquid only afterwards.
            cp.EmitEvent("LiquidVolume", liquid);
            var system = liquid.GetComponent<QiPaoParticleSystem>();
            // Eleven emits at height 0.1 plus one at 0.6 still leave ten QiPaoParticle children,
            // so the system caps its bubbles at ten.
            for (int i = 0; i < 11; i++) cp.Emit(new Vector3(0, 0.1f, 0));
            cp.Emit(new Vector3(0, 0.6f, 0));
            Assert.Equal(10, liquid.GetComponentsInChildren<QiPaoParticle>().Length);

            LiquidVolume pan = Vessel("pan", new Vector3(38, 0, 2));
            var adaptation = pan.gameObject.AddComponent<LiquidDataAdaptation>();
            adaptation.Init();
            var boiling = (ChemicalPhenomenon_QiPao3D)Manager.CreateComponent(pan.gameObject, ChemicalPhenomenonType.QiPao3D);
            // SetCreateType Feiteng, set before the liquid event, starts the system at 50 bubbles.
            // SetQiPaoCounts maps Little to 80 and takes a numeric string such as 12 as the count
            // itself.
            boiling.SetCreateType(QiPaoPhenomenonType.Feiteng);
            boiling.EmitEvent("LiquidVolume", pan);
            var boilingSystem = pan.GetComponent<QiPaoParticleSystem>();
            Assert.Equal(50, boilingSystem.qipaoCounts);
            boiling.SetQiPaoCounts("Little");
            Assert.Equal(80, boilingSystem.qipaoCounts);
            boiling.SetQiPaoCounts("12");
            Assert.Equal(12, boilingSystem.qipaoCounts);
            // After 110 frames the boiling ripple has set turbulence1 to 0.05.
            Lab.Step(110);
            Assert.Equal(0.05f, pan.turbulence1, 4);
            ChargeJobTests.Remove(liquid, pan);
        }

        [Fact]
        public void LiquidHelpersCheckTheirLiquidAndClampTheirValues()
        {
            var go = new GameObject("cup");
            var adaptation = go.AddComponent<LiquidDataAdaptation>();
            using (var log = new LogCapture())
            {
                // SetLiquidLevel before Init finds no liquid and logs an error instead of
                // throwing.
                adaptation.SetLiquidLevel(0.5f);
                Assert.True(log.Has(LogType.Error, "LiquidDataAdaptation  error :  liq is null"));
            }
            adaptation.Init();
            // Init has added a LiquidVolume to the bare object. With a maximum of 0, a requested
            // 0.5 comes out as 0.01, so the level is held at a floor of 0.01, not 0.
            adaptation.SetLiquidMaxLevel(0f);
            adaptation.SetLiquidLevel(0.5f);
            Assert.Equal(0.01f, go.GetComponent<LiquidVolume>().level);

            LiquidVolume liquid = Vessel("vial", new Vector3(40, 0, 0), 0.9f);
            var ability = liquid.gameObject.AddComponent<LiquidVolumeAbility>();
            ability.Init();
            // Topology 2 maps to TOPOLOGY.Cube and level 0.3 passes straight through. The vessel's
            // renderQueue stays 0, while a fresh ability's Init sets its own renderQueue to 2009.
            ability.topology = 2;
            ability.level = 0.3f;
            Assert.Equal((TOPOLOGY.Cube, 0.3f, 0), (liquid.topology, liquid.level, liquid.renderQueue));
            Vector3 spill = Vector3.zero;
            // Upright at 0.3, nothing spills and GetSpillPoint is false. Full at 0.9 and tilted 60
            // degrees about z, it spills, and the ability's point and amount equal those from the
            // LiquidVolume's own GetSpillPoint.
            Assert.False(ability.GetSpillPoint(ref spill));
            ability.level = 0.9f;
            liquid.transform.rotation = Quaternion.Euler(0, 0, 60);
            float amount = 0f;
            Assert.True(ability.GetSpillPoint(ref spill, ref amount));
            Vector3 expected = Vector3.zero;
            float expectedAmount = 0f;
            liquid.GetSpillPoint(ref expected, ref expectedAmount);
            Assert.Equal((expected, expectedAmount), (spill, amount));
            Assert.NotEqual(Vector3.zero, spill);
            Assert.True(amount > 0f);
            var fresh = new GameObject("fresh").AddComponent<LiquidVolumeAbility>();
            fresh.Init();
            Assert.Equal(2009, fresh.renderQueue);

            liquid.liquidColor1 = new Color(1, 0, 0, 1);
            liquid.murkiness = 0.2f;
            // On the red liquid with murkiness 0.2, XuZhuangWu sets the colour's alpha to 0.197,
            // murkiness to 1 and liquidScale1 to 0.66. Destroying it and stepping a frame restores
            // alpha 1 and murkiness 0.2. Without a liquid the create returns null.
            ChemicalPhenomenon flocs = Manager.CreateComponent(liquid.gameObject, ChemicalPhenomenonType.XuZhuangWu);
            // Color's == operator compares approximately, so 0.197 need not match exactly, as
            // Assert.Equal would require.
            Assert.True(new Color(1, 0, 0, 0.197f) == liquid.liquidColor1);
            Assert.Equal((1f, 0.66f), (liquid.murkiness, liquid.liquidScale1));
            Object.Destroy(flocs);
            Lab.Step();
            Assert.True(new Color(1, 0, 0, 1) == liquid.liquidColor1);
            Assert.Equal(0.2f, liquid.murkiness);
            Assert.Null(Manager.CreateComponent(new GameObject("dry"), ChemicalPhenomenonType.XuZhuangWu));

            // The suction helper is pointed at its own object before Create, and the mesh it
            // builds there draws with the YaoPin/LiquidDaoGuan shader.
            var tube = new GameObject("tube").AddComponent<LiquidSuctionHelpper>();
            tube.SetElementGameObject(tube.gameObject);
            tube.Create();
            Material material = tube.GetComponent<MeshRenderer>().material;
            Assert.Equal("YaoPin/LiquidDaoGuan", material.shader.name);
            // Height 1.5 ends as 1 in _Gaodu, so the height is capped at 1; direction 3 is stored
            // as 1 in _Dir.
            tube.SetHeightValue(1.5f);
            tube.SetDirection(3);
            Assert.Equal((1f, 1), (material.GetFloat("_Gaodu"), material.GetInt("_Dir")));
            ChargeJobTests.Remove(go.transform, liquid, tube, fresh);
        }

        [Fact]
        public void RidingNeedsALiquidAndTheOlderRideStaysInsideTheVessel()
        {
            var duck = new GameObject("duck");
            ChemicalPhenomenon ride = Manager.CreateComponent(duck, ChemicalPhenomenonType.Movement);
            using (var log = new LogCapture())
            {
                // A string in place of a LiquidVolume is rejected with a warning, and three frames
                // later the duck is still at the origin.
                ride.EmitEvent("LiquidVolume", "water");
                Assert.True(log.Has(LogType.Warning, "ContainerLiquidVolume event, null = lq"));
            }
            Lab.Step(3);
            Lab.Near(Vector3.zero, duck.transform.position);

            LiquidVolume liquid = Vessel("basin", new Vector3(42, 0, 0), 0f);
            Mesh mesh = liquid.GetComponent<MeshFilter>().sharedMesh;
            // Every vertex moves down half a unit before the BoxCollider is added, and Unity sizes
            // a new BoxCollider to the mesh's bounds, so the box follows the shifted mesh.
            mesh.vertices = mesh.vertices.Select(v => v + Vector3.down * 0.5f).ToArray();
            liquid.gameObject.AddComponent<BoxCollider>();
            var effect = liquid.gameObject.AddComponent<WaterLevelMoveEffect>();
            var points = new List<Vector3>();
            effect.onChangePos.AddListener(points.Add);
            // At level 0 no position is reported. At 0.5, onChangePos gives points within half a
            // unit of the vessel's centre in x and z and at height 0, inside the box.
            Lab.Step(3);
            Assert.Empty(points);
            liquid.level = 0.5f;
            Lab.Step(3);
            Assert.NotEmpty(points);
            Assert.All(points, p => Assert.True(Mathf.Abs(p.x - 42) <= 0.5f && Mathf.Abs(p.z) <= 0.5f && Mathf.Abs(p.y) < 1e-4f, p.ToString()));
            ChargeJobTests.Remove(duck.transform, liquid);
        }

        [Fact]
        public void OilLayerValuesAreClamped()
        {
            var oil = new GameObject("oil").AddComponent<OilYeDi>();
            // Power 1.7 is clamped to 1 and mask scale -1 to 0.
            oil.SetPowerValue(1.7f);
            oil.SetMaskScaleValue(-1f);
            Assert.Equal((1f, 0f), (oil._power, oil._MaskScale));
            ChargeJobTests.Remove(oil);
        }

        [Fact]
        public void PowderHidesWhenEmptyAndTellsSpatulasAndLayersApart()
        {
            var dish = new GameObject("dish");
            var heap = ChargeJobTests.Child(dish, "heap").AddComponent<PowderHeapper>();
            // A heap value of 1e-8 counts as empty: SetPrefabsProperty returns false and the first
            // child is deactivated.
            heap.Init(dish);
            heap.SetPowderHeapperValue(1e-8);
            Assert.False(heap.SetPrefabsProperty());
            Assert.False(heap.transform.GetChild(0).gameObject.activeSelf);

            // An owner named Yaochi gets the Powder_YaoFen prefab, so the prefab is chosen by the
            // owner's name.
            var spoon = new GameObject("Yaochi");
            var load = ChargeJobTests.Child(spoon, "load").AddComponent<PowderHeapper>();
            load.Init(spoon);
            Assert.Equal("Powder_YaoFen(Clone)", load.transform.GetChild(0).name);
            heap.SetPowderHeapperValue(5);
            JsonData Powder(string texture) => JsonMapper.ToObject("{\"TexturePath\":\"Assets/Resources/ElementResource/YaoPin/Jlx/Textures/" + texture + ".png\"}");
            // Three textures weighted 0.5, 0.29 and 0.21 pick the blend texture Powder2_03 under
            // BlendTexPath.
            heap.SetTexture(new[] { Powder("Powder_White"), Powder("Powder_Blue"), Powder("Powder1_03") }, new[] { 0.5f, 0.29f, 0.21f });
            Assert.Equal(PowderHeapper.BlendTexPath + "Powder2_03", heap.CalculateBlendTex(new[] { 0.5f, 0.29f, 0.21f }));

            var jar = new GameObject("jar");
            jar.AddComponent<MeshFilter>().sharedMesh = Box();
            jar.AddComponent<MeshRenderer>();
            var powder = jar.AddComponent<FenmoWrapper>();
            powder.Init(jar);
            using (var log = new LogCapture())
            {
                // Four ratios are more than the wrapper can mix, so it logs an error.
                powder.UpdateContentRatios(new[] { 1f, 1f, 1f, 1f });
                Assert.True(log.Has(LogType.Error, "Cant support too many fenmo mix"));
            }
            // One content with ratio 1 turns the jar's renderer on, and level 0 then hides the
            // fenmo object.
            powder.SetContent(new[] { JsonMapper.ToObject("{\"MatPath\":\"Assets/Resources/ElementResource/GenernalResource/Material/Hologram.mat\",\"TopMatPath\":\"Assets/Resources/ElementResource/GenernalResource/Material/Hologram.mat\"}") }, new[] { 1f });
            Assert.True(jar.GetComponent<MeshRenderer>().enabled);
            powder.SetLevel(0f);
            Assert.False(powder.fenmo.gameObject.activeSelf);
            // A path under Assets/Resources/ gives the same object as Resources.Load with that
            // prefix and the extension removed.
            Assert.Same(Resources.Load<GameObject>("ElementResource/YaoPin/Powder_FenDui"),
                ChemistryLoadResource.GetChemistryResource<GameObject>("Assets/Resources/ElementResource/YaoPin/Powder_FenDui.prefab"));
            ChargeJobTests.Remove(dish.transform, spoon.transform, jar.transform);
        }

        [Fact]
        public void LabelLinesRelayoutAndTheBackgroundBends()
        {
            var bottle = LabelTree();
            var label = bottle.AddComponent<ChemistryLabel>();
            // The first argument, 0.05, is the distance every bent background vertex keeps from
            // the bottle's y axis, as checked below; 0.98 is the concentration.
            label.Initialize(0.05f, "硫酸", "H2SO4", 0.98f, true, true);
            var texts = bottle.GetComponentsInChildren<TMPro.TextMeshProUGUI>(true);
            RectTransform name = texts[0].GetComponent<RectTransform>();
            // The first text spans the full width and runs from 0.06 to 0.94 in height.
            Assert.Equal((new Vector2(0, 0.06f), new Vector2(1, 0.94f)), (name.anchorMin, name.anchorMax));
            // The third text shows the concentration as a percentage: 0.98 shows 98, and
            // SetConcentration 0.5 then shows 50.
            Assert.Contains("98", texts[2].text);
            label.SetConcentration(0.5f);
            Assert.Contains("50", texts[2].text);

            // Bend wraps the Bg mesh round the bottle, so each vertex, taken into the bottle's
            // local space, lies 0.05 from its y axis; UnBend flattens every vertex back to z 0.
            label.Bend();
            var background = bottle.transform.Find("Label/LabelCanvas/Bg");
            foreach (Vector3 vertex in background.GetComponent<CanvasRenderer>().GetMesh().vertices)
            {
                Vector3 local = bottle.transform.InverseTransformPoint(background.TransformPoint(vertex));
                Assert.Equal(0.05f, Mathf.Sqrt(local.x * local.x + local.z * local.z), 4);
            }
            label.UnBend();
            Assert.All(background.GetComponent<CanvasRenderer>().GetMesh().vertices, v => Assert.Equal(0f, v.z));
            ChargeJobTests.Remove(bottle.transform);
        }

        [Fact]
        public void BlowingNeedsAMicrophoneIgnoresRepeatsAndOnlyLowersItsThreshold()
        {
            // A main camera is made first. With no microphone connected, the first Instance logs
            // its error within a frame and is then removed.
            var eye = Lab.MainCamera();
            using (var log = new LogCapture())
            {
                BlowCtrl first = BlowCtrl.Instance;
                Lab.Step();
                Assert.True(log.Has(LogType.Error, "ERROR:没有插入麦克风设备"));
                ChargeJobTests.Remove(first);
            }

            Microphone.Connect("mic", true);
            int blown = 0;
            var blow = new BlowData { cb = () => blown++ };
            // The same BlowData is queued twice and the threshold is set to 0.05 and then 0.5. A
            // blow of 0.07 is expected to fire exactly once, so the repeat is ignored and the
            // raise to 0.5 does not take.
            BlowCtrl.Instance.AddToQueue(blow);
            BlowCtrl.Instance.AddToQueue(blow);
            BlowCtrl.Instance.SetMinVolume(0.05);
            BlowCtrl.Instance.SetMinVolume(0.5);
            try
            {
                // Blow feeds a level of 0.07 until the callback has run. The finally block
                // disconnects the microphone and removes the camera and controller even if an
                // assert fails.
                Blow(0.07f, () => blown > 0);
                Assert.Equal(1, blown);
            }
            finally
            {
                Microphone.Connect("mic", false);
                ChargeJobTests.Remove(eye, BlowCtrl.Instance);
            }
        }
    }
}

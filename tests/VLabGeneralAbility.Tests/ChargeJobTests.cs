/*
 * Runs the electrostatics components through whole jobs in a live scene. Each test builds its
 * objects in its own x range so scenes never meet, names child transforms as charge parts,
 * advances frames with Lab.Step and then checks charges, events, particles and motion. The static
 * helpers here build those objects, and ChargeRuleTests imports them too. Every test ends with
 * Remove, whose step lets Unity finish the deferred destroys before the next test starts.
 */
using System.Collections.Generic;
using System.Linq;
using RalvoRo.LabFramework;
using UnityEngine;
using Xunit;

namespace VLabGeneralAbility.Tests
{
    /// <summary>One test a job of electrostatics (A2): parts meet and part through the player loop's physics.</summary>
    public class ChargeJobTests
    {
        /// <summary>A lab object with a child "Part" that carries a box trigger on the LabObject layer.</summary>
        internal static T Charged<T>(string name, Vector3 position, float size = 0.1f) where T : BaseChargeComponent
        {
            // The root carries the charge component and a child named Part carries the trigger
            // box, so AddChargeTriggerComponent("Part") finds it by path. With the default size of
            // 0.1, each box reaches 0.05 from its centre. Roots 1 apart therefore stay apart,
            // while roots 0.05 apart overlap.
            var root = new GameObject(name);
            root.transform.position = position;
            Touchable(Child(root, "Part"), size, true);
            return root.AddComponent<T>();
        }

        internal static GameObject Box(string name, Vector3 position, bool isTrigger = false)
        {
            var go = new GameObject(name);
            go.transform.position = position;
            // A BoxCollider starts as a unit cube, so every Box reaches 0.5 from its centre on
            // each axis. The approach and contact tests measure their gaps from those faces.
            go.AddComponent<BoxCollider>().isTrigger = isTrigger;
            return go;
        }

        internal static GameObject Child(GameObject parent, string name)
        {
            var child = new GameObject(name);
            // Passing false keeps the child's local position at zero, so the child sits exactly on
            // the parent until a test moves it.
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        internal static BoxCollider Touchable(GameObject go, float size, bool isTrigger)
        {
            // Parts go on the LabObject layer, the same layer the overlap tests build their mask
            // from.
            go.layer = LayerMask.NameToLayer("LabObject");
            var box = go.AddComponent<BoxCollider>();
            box.size = Vector3.one * size;
            box.isTrigger = isTrigger;
            return box;
        }

        internal static void Remove(params Component[] components)
        {
            // Object.Destroy only takes effect at the end of the frame. The step afterwards makes
            // the objects and their children actually go before the next test.
            foreach (Component c in components) Object.Destroy(c.gameObject);
            Lab.Step();
        }

        [Fact]
        public void ChargedObjectAddsContactAreasAndReportsItsCharge()
        {
            var rod = Charged<NonconductorChargeComponent>("rod", new Vector3(10, 0, 0));
            Child(rod.gameObject, "Tip");
            rod.LabObjType = 12345;
            var reports = new List<float[]>();
            // Each report carries one charge per part, in part order. After part 0 is set to 5
            // while Tip is still empty, the last report is {5, 0}.
            rod.RegisterChargeQuantityCallback((sender, e) => reports.Add(e.chargeQuantities));
            using (var log = new LogCapture())
            {
                // Part indices come back in the order the parts are added: Part is 0 and Tip is 1.
                Assert.Equal(0, rod.AddChargeTriggerComponent("Part"));
                Assert.Equal(1, rod.AddChargeTriggerComponent("Tip"));
                Assert.Equal(5f, rod.Set_CTC_ChargeQuantity(0, 5f));
                Assert.True(log.Has(LogType.Error, "【电荷】 CTC_Index = 0, chargeQuantity = 5 ]"));
            }
            Assert.Equal(5f, rod.Get_CTC_ChargeQuantity(0));
            // The whole object's charge is the sum over its parts, here 5 + 0.
            Assert.Equal(5f, rod.GetChargeQuantity());
            Assert.True(rod.HasCharge());
            Assert.Equal(new[] { 5f, 0f }, reports.Last());
            Assert.Equal(EObjectMaterial.Nonconductor, rod.ObjectMaterial);
            // Adding a part gives its child a kinematic Rigidbody with no gravity and every axis
            // frozen. Trigger events can then fire while physics never moves the part.
            var body = rod.transform.Find("Part").GetComponent<Rigidbody>();
            Assert.True(body.isKinematic && !body.useGravity);
            Assert.Equal(RigidbodyConstraints.FreezeAll, body.constraints);

            // With a limit of 3 and the type Positive, setting -2 is held at 0 and setting 5 is
            // held at 3.
            rod.Set_CTC_MaxChargeQuantity(0, 3f);
            rod.Set_CTC_ChargeType(0, (int)ChargeType.Positive);
            rod.Set_CTC_ChargeQuantity(0, -2f);
            Assert.Equal(0f, rod.Get_CTC_ChargeQuantity(0));
            rod.Set_CTC_ChargeQuantity(0, 5f);
            Assert.Equal(3f, rod.Get_CTC_ChargeQuantity(0));

            // The cleared charge is checked only after a step.
            rod.ClearCharge();
            Lab.Step();
            Assert.False(rod.HasCharge());
            Remove(rod);
        }

        [Fact]
        public void TouchingPartsShareTheirChargeAndGroundingDrainsIt()
        {
            // Roots 1 apart leave the 0.1 boxes 0.9 apart, so after the first step a still holds
            // all 4.
            var a = Charged<BaseChargeComponent>("a", new Vector3(12, 0, 0));
            var b = Charged<BaseChargeComponent>("b", new Vector3(13, 0, 0));
            a.LabObjType = b.LabObjType = 12345;
            int ia = a.AddChargeTriggerComponent("Part");
            b.AddChargeTriggerComponent("Part");
            a.Set_CTC_ChargeQuantity(ia, 4f);
            var entered = new List<Collider>();
            // Listens on a's only part; touchChargeTriggerables holds the parts in index order.
            a.touchChargeTriggerables[0].OnTriggerEnterEvent.AddListener(entered.Add);
            Lab.Step();
            Assert.Equal(4f, a.GetChargeQuantity());

            // b now spans 12.00 to 12.10 and a spans 11.95 to 12.05, so they overlap. The step
            // splits 4 into 2 and 2, and the enter list holds b's box exactly once.
            b.transform.position = new Vector3(12.05f, 0, 0);
            Lab.Step();
            Assert.Equal(2f, a.GetChargeQuantity());
            Assert.Equal(2f, b.GetChargeQuantity());
            Assert.Equal(new Collider[] { b.GetComponentInChildren<BoxCollider>() }, entered);

            // Grounding takes effect at once, without a step. The grounded part and the part
            // touching it both drop to 0, and charge set on b afterwards still leaves the pair's
            // sum at 0.
            a.Enable_CTC_Grounded(ia, true);
            Assert.Equal(0f, a.GetChargeQuantity());
            Assert.Equal(0f, b.GetChargeQuantity());
            b.touchChargeTriggerables[0].SetChargeQuantity(3f);
            Assert.Equal(0f, a.GetChargeQuantity() + b.GetChargeQuantity());

            // A part shares the charge of its whole object, and the sum stays as it was.
            var c = Charged<BaseChargeComponent>("c", new Vector3(12, 0, 3));
            // Tip sits 1 along z from c's root, well away from d, yet its charge still counts when
            // c's Part touches d.
            Touchable(Child(c.gameObject, "Tip"), 0.1f, true).transform.localPosition = new Vector3(0, 0, 1);
            var d = Charged<BaseChargeComponent>("d", new Vector3(13, 0, 3));
            c.LabObjType = d.LabObjType = 12345;
            c.AddChargeTriggerComponent("Part");
            c.AddChargeTriggerComponent("Tip");
            d.AddChargeTriggerComponent("Part");
            // c holds 1 + 1 = 2 and d holds 0. After touching, c as a whole and d each hold 1, so
            // the total of 2 is kept.
            c.Set_CTC_ChargeQuantity(0, 1f);
            c.Set_CTC_ChargeQuantity(1, 1f);
            d.transform.position = new Vector3(12.05f, 0, 3);
            Lab.Step();
            Assert.Equal(1f, c.GetChargeQuantity());
            Assert.Equal(1f, d.GetChargeQuantity());
            Remove(a, b, c, d);
        }

        [Fact]
        public void RubbingAGlassRodOnSilkChargesBoth()
        {
            // The silk box is 0.3 wide, reaching 0.15 from its centre, against the glass box's
            // 0.05.
            var glass = Charged<NonconductorChargeComponent>("glass", new Vector3(14, 0, 0));
            var silk = Charged<NonconductorChargeComponent>("silk", new Vector3(14, 0, 2), 0.3f);
            // The glass type id comes from LabObjTypeDict by name and the silk keeps a plain id.
            // Each side then names the other's id as its rub partner.
            glass.LabObjType = LabObjTypeDict.Instance.Get("GlassStick");
            silk.LabObjType = 12345;
            glass.AddChargeTriggerComponent("Part");
            silk.AddChargeTriggerComponent("Part");
            glass.Enable_CTC_Rub(0, true);
            glass.Set_CTC_RubMatchLabObjType(0, silk.LabObjType);
            glass.Set_CTC_ChargeType(0, (int)ChargeType.Positive);
            // Glass is Positive and gains 2 per rub; silk is Negative.
            glass.Set_CTC_OnceRubProduceChargeQuantity(0, 2f);
            silk.Enable_CTC_Rub(0, true);
            silk.Set_CTC_RubMatchLabObjType(0, glass.LabObjType);
            silk.Set_CTC_ChargeType(0, (int)ChargeType.Negative);
            // The glass is flagged as moving, as in every rubbing case here.
            glass.touchChargeTriggerables[0].labObjIsMoving = true;

            // At x 14.1 the glass box (14.05 to 14.15) lies inside the silk's (13.85 to 14.15),
            // yet this first entry alone leaves the glass uncharged.
            glass.transform.position = new Vector3(14.1f, 0, 2);
            Lab.Step();
            Assert.Equal(0f, glass.GetChargeQuantity());
            // Leaving to x 15 and entering again at 13.9 yields one rub: 2 on the glass and -2 on
            // the silk, so the sum stays 0.
            glass.transform.position = new Vector3(15, 0, 2);
            Lab.Step();
            glass.transform.position = new Vector3(13.9f, 0, 2);
            Lab.Step();
            Assert.Equal(2f, glass.GetChargeQuantity());
            Assert.Equal(-2f, silk.GetChargeQuantity());

            // Start sits 1 along x from the glass root at (13.9, 0, 2), which gives (14.9, 0, 2).
            // No End child exists, yet GetStartPos still returns a value.
            var helper = glass.gameObject.AddComponent<RubHelpCtrl>();
            Child(glass.gameObject, "Start").transform.localPosition = new Vector3(1, 0, 0);
            helper.InitPath("Start", "End");
            Lab.Near(new Vector3(14.9f, 0, 2), helper.GetStartPos().Value);
            // The container type is stored and read back as given.
            helper.SetContainerType(2);
            Assert.Equal(2, helper.GetContainerType());
            Remove(glass, silk);
        }

        [Fact]
        public void EachLabObjectTypeGetsItsChargeRule()
        {
            var cage = Charged<BaseChargeComponent>("cage", new Vector3(16, 0, 0));
            Child(cage.gameObject, "Door");
            // This type id makes the cage's role a JSWZ_TransferRole, as asserted below.
            cage.LabObjType = LabObjTypeDict.Instance.Get("JinShuWangZhao");
            cage.AddChargeTriggerComponent("Part");
            cage.AddChargeTriggerComponent("Door");
            cage.Set_CTC_ChargeQuantity(0, 1f);
            cage.Set_CTC_ChargeQuantity(1, 2f);
            AbsChargeTransferRole role = cage.ChargeTransferRole;
            ChargeTriggerComponent whole = cage.touchChargeTriggerables[0], door = cage.touchChargeTriggerables[1];

            Assert.IsType<JSWZ_TransferRole>(role);
            // The transferable total for the whole part is the sum over both parts, 1 + 2 = 3,
            // while the door adds nothing to induction.
            Assert.Equal(3f, role.GetTotalTransferableChargeQuantity(whole));
            Assert.Equal(0f, role.GetTotalEffectForInductionChargeQuantity(door));
            // Setting a charge through the role puts exactly the given value on that part, for the
            // door and for the whole alike.
            role.SetChargeQuantity(door, 3f);
            Assert.Equal(3f, door.ChargeQuantity);
            role.SetChargeQuantity(whole, 3f);
            Assert.Equal(3f, whole.ChargeQuantity);
            // GetTransferRole picks its role by the type id it is given, not by the cage's own
            // type. This id gives the simple role, and the DianChangXianYanShiQi id gives a role
            // whose transferable total is 0 even for a null part.
            Assert.IsType<SimpleChargeTransferRole>(ConcreteTransferRole.GetTransferRole(cage, 12345));
            Assert.Equal(0f, ConcreteTransferRole.GetTransferRole(cage, LabObjTypeDict.Instance.Get("DianChangXianYanShiQi"))
                .GetTotalTransferableChargeQuantity(null));
            Remove(cage);
        }

        [Fact]
        public void AConductorNearAChargedRodGetsInducedCharge()
        {
            // The boxes reach 0.05 each from roots 0.15 apart, which leaves a surface gap of 0.05,
            // and the rod is charged to 10.
            var conductor = Charged<ConductorChargeComponent>("conductor", new Vector3(18, 0, 0));
            var rod = Charged<NonconductorChargeComponent>("rod", new Vector3(18.15f, 0, 0));
            conductor.LabObjType = rod.LabObjType = 12345;
            conductor.AddChargeTriggerComponent("Part");
            rod.AddChargeTriggerComponent("Part");
            rod.Set_CTC_ChargeQuantity(0, 10f);
            var induced = new List<InductChargeQuantityEventArgs>();
            conductor.RegisterInductChargeQuantityCallback((sender, e) => induced.Add(e));

            // Within 13 steps exactly one induction event arrives. Its value near 7.5 matches
            // ChargeQuantityByInduction at a gap of 0.05, which gives 7.525.
            Lab.Step(13);
            InductChargeQuantityEventArgs first = Assert.Single(induced);
            Assert.Equal(0, first.index);
            Assert.InRange(first.inductionChargeQuantity, 7.45f, 7.6f);
            // nearPoint is the conductor's face toward the rod, measured from the conductor's
            // root: 18.05 - 18 = 0.05 along x.
            Assert.True(Vector3.Distance(new Vector3(0.05f, 0, 0), first.nearPoint) < 1e-3f, first.nearPoint.ToString());
            Assert.Equal(conductor.GetInstanceID(), first.instanceId);

            // Once the rod is gone, a second event reports 0 induced charge with nearPoint at
            // zero.
            Object.Destroy(rod.gameObject);
            Lab.Step(13);
            Assert.Equal(2, induced.Count);
            Assert.Equal(0f, induced[1].inductionChargeQuantity);
            Lab.Near(Vector3.zero, induced[1].nearPoint);
            Remove(conductor);
        }

        [Fact]
        public void ChargeParticlesShowInProportionToTheCharge()
        {
            var plate = new GameObject("plate").transform;
            var nearSide = new ChargeEffectGenerator.EffectSetting(plate, Vector3.zero, Vector3.zero, Vector3.one, new BoxEffectShape(Vector3.one), 3);
            var farSide = new ChargeEffectGenerator.EffectSetting(plate, Vector3.up, Vector3.zero, Vector3.one, new BoxEffectShape(Vector3.one), 7);
            var generator = new ChargeEffectGenerator(new[] { nearSide, farSide }, null);
            // The generator makes one child per setting under plate, in order, so child 0 belongs
            // to nearSide and child 1 to farSide.
            ParticleSystem first = plate.GetChild(0).GetComponent<ParticleSystem>(), second = plate.GetChild(1).GetComponent<ParticleSystem>();

            // A charge of 5 gives the setting with 3 one particle at rate 2 and the setting with 7
            // four particles at rate 3.2, and both play.
            generator.PlayCloserEffects(5);
            Assert.Equal(1, first.main.maxParticles);
            Assert.Equal(4, second.main.maxParticles);
            Assert.Equal(2f, first.emission.rate.constant);
            Assert.Equal(3.2f, second.emission.rate.constant, 4);
            Assert.True(first.isPlaying && second.isPlaying);
            Assert.Equal(ParticleSystemShapeType.Box, first.shape.shapeType);
            // The box shape keeps the size given to BoxEffectShape.
            Lab.Near(Vector3.one, first.shape.box);

            // A charge of 0 turns both effect objects off rather than only stopping them.
            generator.PlayCloserEffects(0);
            Assert.False(first.gameObject.activeSelf || second.gameObject.activeSelf);
            Remove(plate);
        }

        [Fact]
        public void ASparkSpansTwoPointsAndGoesOut()
        {
            var spark = new GameObject("spark");
            ParticleSystem fire = Child(spark, "fire").AddComponent<ParticleSystem>();
            // Adding the controller alone turns its fire child off and gives it a single-sided
            // edge shape.
            var controller = spark.AddComponent<DischargeEffectController>();
            Assert.False(fire.gameObject.activeSelf);
            Assert.Equal(ParticleSystemShapeType.SingleSidedEdge, fire.shape.shapeType);
            Transform left = new GameObject("left").transform, right = new GameObject("right").transform;
            // The points are 0.082 apart. The asserted x scale of 2 is that gap divided by 0.041,
            // as is 0.0488 for a 0.002 gap in ChargeRuleTests.
            left.position = new Vector3(2, 0, 0);
            right.position = new Vector3(2.082f, 0, 0);

            controller.Setting(left, right);
            controller.Play(0.02f);
            Assert.Equal(2f, fire.transform.localScale.x, 3);
            // The z scale stays 1 at this gap; the 0.002 gap in ChargeRuleTests gives 0.1.
            Assert.Equal(1f, fire.transform.localScale.z);
            Assert.True(fire.gameObject.activeSelf && fire.isPlaying);
            // The spark object sits at the right point and faces the left one, along -x.
            Lab.Near(right.position, spark.transform.position);
            Lab.Near(new Vector3(-1, 0, 0), spark.transform.forward);

            // One step is enough for a 0.02 play to stop, but the fire object stays active.
            Lab.Step();
            Assert.False(fire.isPlaying);
            Assert.True(fire.gameObject.activeSelf);
            Remove(spark.transform, left, right);
        }

        [Fact]
        public void AMoverReportsApproachingARegisteredTarget()
        {
            // The target's box spans x 19.5 to 20.5 and the mover's spans 20.8 to 21.8. That
            // leaves a 0.3 gap, inside the 0.5 set by SetDistance.
            var target = Box("target", new Vector3(20, 0, 0));
            var info = target.AddComponent<CloseInfo>();
            info.Init(1, "t");
            info.SetDistance(0.5f);
            var mover = Box("mover", new Vector3(21.3f, 0, 0));
            var touch = mover.AddComponent<CloseTouch>();
            touch.Init(2, "m");
            var events = new List<string>();
            // Each side's callback gets the other side's id and path from Init.
            info.SetOnBeginByClose((id, path) => events.Add($"target begin {id} {path}"));
            info.SetOnByClose((id, path) => events.Add($"target close {id} {path}"));
            info.SetOnEndByClose((id, path) => events.Add($"target end {id} {path}"));
            touch.SetOnBenginClose((id, path) => events.Add($"mover begin {id} {path}"));
            touch.SetOnEndClose((id, path) => events.Add($"mover end {id} {path}"));

            Lab.Step(12);
            // Within one approach the order is the mover's begin, then the target's begin, then
            // the target's close.
            Assert.Equal(new[] { "mover begin 1 t", "target begin 2 m", "target close 2 m" }, events);
            events.Clear();
            // At x 23 the gap grows to 2, past 0.5, so both sides report the end.
            mover.transform.position = new Vector3(23, 0, 0);
            Lab.Step(11);
            Assert.Equal(new[] { "mover end 1 t", "target end 2 m" }, events);
            Remove(target.transform, mover.transform);
        }

        [Fact]
        public void TriggerContactsReportEnterAndExitOnBothSides()
        {
            // hand is a trigger 2 above pan. InitCollision gives it a kinematic Rigidbody, so its
            // trigger contacts with the bodiless pan register.
            var pan = Box("pan", new Vector3(22, 0, 0));
            var info = pan.AddComponent<ColInfo>();
            info.Init(5, "p");
            var hand = Box("hand", new Vector3(22, 2, 0), true);
            var touch = hand.AddComponent<ColTouch>();
            touch.InitCollision();
            touch.SetColInfo(7, "me");
            var events = new List<string>();
            // Callbacks get the other side's id and path, then their own path.
            touch.SetEnterAction((id, path, mine) => events.Add($"enter {id} {path} {mine}"));
            touch.SetExitAction((id, path, mine) => events.Add($"exit {id} {path} {mine}"));
            info.SetEnterAction((id, path, mine) => events.Add($"entered by {id} {path} {mine}"));
            Assert.True(hand.GetComponent<Rigidbody>().isKinematic);

            // At y 0.5 the hand spans 0 to 1 and overlaps the pan, which spans -0.5 to 0.5.
            hand.transform.position = new Vector3(22, 0.5f, 0);
            Lab.Step(3);
            Assert.Equal(new[] { "enter 5 p me", "entered by 7 me p" }, events);
            events.Clear();
            // Moving out ends the contact only after a delay: five steps bring nothing, and the
            // exit comes within two more. pan's ColInfo has only an enter action, so only the hand
            // reports the exit.
            hand.transform.position = new Vector3(22, 2, 0);
            Lab.Step(5);
            Assert.Empty(events);
            Lab.Step(2);
            Assert.Equal(new[] { "exit 5 p me" }, events);
            Remove(pan.transform, hand.transform);
        }

        [Fact]
        public void SlidingOverATaggedPartnerIsReportedAsRubbing()
        {
            var cloth = Box("cloth", new Vector3(24, 0, 0));
            var partner = cloth.AddComponent<FrictionInfo>();
            // Mode 1 reports a slide as soon as the rod moves; mode 0 in ChargeRuleTests waits for
            // reversals instead.
            partner.InitFrictionInfo(5, "p");
            var rod = Box("rod", new Vector3(24, 0.5f, 0), true);
            var rubber = rod.AddComponent<FrictionTouch>();
            rubber.InitFriction(7, "me", 3f, 2);
            rubber.SetFrictionMode(1);
            var events = new List<string>();
            rubber.SetOnBenginFriction((id, path, mine) => events.Add($"begin {id} {path} {mine}"));
            rubber.SetOnFriction((id, path, mine) => events.Add($"rub {id} {path} {mine}"));
            rubber.SetOnEndFriction((id, path, mine) => events.Add($"end {id} {path} {mine}"));
            partner.SetOnBenginByFriction((id, path, mine) => events.Add($"begun by {id} {path} {mine}"));

            // The rod starts overlapping the cloth. A move of 0.01 after two still steps starts
            // the rubbing on both sides, a move back of 0.005 reports a rub, and 62 steps at rest
            // end it.
            Lab.Step(2);
            rod.transform.position = new Vector3(24.01f, 0.5f, 0);
            Lab.Step();
            Assert.Equal(new[] { "begin 5 p me", "begun by 7 me p" }, events);
            rod.transform.position = new Vector3(24.005f, 0.5f, 0);
            Lab.Step();
            Assert.Equal("rub 5 p me", events.Last());
            Lab.Step(62);
            Assert.Equal("end 5 p me", events.Last());
            Remove(cloth.transform, rod.transform);
        }

        [Fact]
        public void ChargedObjectsNearbyTurnEachOther()
        {
            float Gap(bool alike)
            {
                // Each part box is 0.02 wide. a's Part sits at (26.05, 0, 0) and b's at (26.05, 0,
                // 0.05), so both runs start exactly 0.05 apart.
                var a = Charged<NonconductorChargeComponent>("a", new Vector3(26, 0, 0), 0.02f);
                var b = Charged<NonconductorChargeComponent>("b", new Vector3(26.05f, 0, 0.1f), 0.02f);
                a.transform.Find("Part").localPosition = new Vector3(0.05f, 0, 0);
                b.transform.Find("Part").localPosition = new Vector3(0, 0, -0.05f);
                a.LabObjType = b.LabObjType = 12345;
                a.AddChargeTriggerComponent("Part");
                b.AddChargeTriggerComponent("Part");
                a.Set_CTC_ChargeQuantity(0, 2f);
                // Gives like charges (2 and 2) or unlike ones (2 and -2).
                b.Set_CTC_ChargeQuantity(0, alike ? 2f : -2f);
                Lab.Step(10);
                float gap = Vector3.Distance(a.transform.Find("Part").position, b.transform.Find("Part").position);
                // The roots turn, so a's rotation moves off identity.
                Assert.NotEqual(Quaternion.identity, a.transform.rotation);
                Remove(a, b);
                return gap;
            }

            // The manager is fetched before either run and destroyed once both are done.
            var manager = ChargeInteractionManager.Instance;
            // Like charges end farther apart than 0.05, and unlike ones end closer.
            Assert.True(Gap(true) > 0.051f);
            Assert.True(Gap(false) < 0.049f);
            Remove(manager);
        }
    }
}

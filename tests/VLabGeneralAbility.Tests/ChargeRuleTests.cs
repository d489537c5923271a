/*
 * Checks the single rules behind the electrostatics jobs: clamping, sharing, transfer roles,
 * induction sums, overlap reach, effect scaling, and the contact, approach and rub reports,
 * including the empty, unknown and missing cases. It imports the builders from ChargeJobTests and
 * adds Type, which looks ids up by name, and Typed, which adds one Part with a chosen charge type.
 * Each test keeps to its own x range between 40 and 70 and removes what it made.
 */
using System.Collections.Generic;
using System.Linq;
using RalvoRo.LabFramework;
using UnityEngine;
using Xunit;
using static VLabGeneralAbility.Tests.ChargeJobTests;

namespace VLabGeneralAbility.Tests
{
    /// <summary>The rules, branches and error paths that the electrostatics jobs rest on.</summary>
    public class ChargeRuleTests
    {
        /// <summary>
        /// Ids come from LabObjTypeDict.Instance by name, and the names are used as they stand.
        /// </summary>
        static int Type(string name) => LabObjTypeDict.Instance.Get(name);

        /// <summary>
        /// Typed always gives the object the id 12345 and adds its Part through the four-argument
        /// AddChargeTriggerComponent. The default charge type PositiveAndNegative lets the part
        /// hold either sign.
        /// </summary>
        static T Typed<T>(string name, Vector3 position, int chargeType = (int)ChargeType.PositiveAndNegative) where T : BaseChargeComponent
        {
            var component = Charged<T>(name, position);
            component.LabObjType = 12345;
            component.AddChargeTriggerComponent("Part", true, true, chargeType);
            return component;
        }

        [Fact]
        public void ContactAreasNeedAChildAndKeepTheirIndices()
        {
            var rod = Charged<NonconductorChargeComponent>("rod", new Vector3(40, 0, 0));
            rod.LabObjType = 12345;
            using (var log = new LogCapture())
            {
                // An empty path and a path with no such child both return -1; only the missing
                // child is logged, with its path.
                Assert.Equal(-1, rod.AddChargeTriggerComponent(""));
                Assert.Equal(-1, rod.AddChargeTriggerComponent("Missing"));
                Assert.True(log.Has(LogType.Error, "[BaseChargeComponent AddChargeTriggerComponent could not find transform. path = Missing]"));
            }
            // Indices are never reused: after part 0 is removed, the re-added Part gets 1.
            Assert.Equal(0, rod.AddChargeTriggerComponent("Part"));
            Assert.True(rod.RemoveChargeTriggerComponent(0));
            // With false as the second argument no Rigidbody is added, so once the first part's is
            // gone none remains.
            Assert.Equal(1, rod.AddChargeTriggerComponent("Part", false, true, (int)ChargeType.Negative));
            Lab.Step();
            Assert.Null(rod.GetComponentInChildren<Rigidbody>());
            // Index 0 no longer exists, so its charge reads 0. Setting index 99 returns 0 and
            // grounding it returns false.
            Assert.Equal(0f, rod.Get_CTC_ChargeQuantity(0));
            Assert.Equal(0f, rod.Set_CTC_ChargeQuantity(99, 1f));
            Assert.False(rod.Enable_CTC_Grounded(99, true));
            // Lookups go by the given index, not by list position: index 1 finds the only entry,
            // which sits at list position 0.
            Assert.Equal(rod.touchChargeTriggerables[0].GetInstanceID(), rod.Get_CTC_InstanceID(1));
            Remove(rod);
        }

        [Fact]
        public void ChargeTypeAndLimitClampTheChargeAndOnlyChangesAreReported()
        {
            // The part accepts only Negative charge at first. Changes are reported, and a set that
            // leaves the value as it was is not.
            var rod = Typed<NonconductorChargeComponent>("rod", new Vector3(42, 0, 0), (int)ChargeType.Negative);
            var changes = new List<float>();
            rod.RegisterChargeQuantityCallback((sender, e) => changes.Add(e.chargeQuantities[0]));
            rod.Set_CTC_ChargeQuantity(0, 5f);
            rod.Set_CTC_MaxChargeQuantity(0, 3f);
            rod.Set_CTC_ChargeQuantity(0, 2f);
            rod.Set_CTC_ChargeQuantity(0, -5f);
            rod.Set_CTC_ChargeType(0, (int)ChargeType.PositiveAndNegative);
            // Once both signs are allowed, 5 and -5 are held to the limit as 3 and -3. The final
            // -3 therefore repeats the value and adds no report.
            rod.Set_CTC_ChargeQuantity(0, 5f);
            rod.Set_CTC_ChargeQuantity(0, -5f);
            rod.Set_CTC_ChargeQuantity(0, -3f);
            Assert.Equal(new[] { 5f, 0f, -3f, 3f, -3f }, changes);
            Remove(rod);
        }

        [Fact]
        public void PartsOnOtherSidesOrWithoutTransferKeepTheirCharge()
        {
            // middle spans 43.95 to 44.05. inside at 44.08 spans 44.03 to 44.13 and closed at
            // 43.92 spans 43.87 to 43.97, so both overlap it.
            var middle = Typed<BaseChargeComponent>("middle", new Vector3(44, 0, 0));
            var inside = Typed<BaseChargeComponent>("inside", new Vector3(44.08f, 0, 0));
            var closed = Typed<BaseChargeComponent>("closed", new Vector3(43.92f, 0, 0));
            middle.Set_CTC_ChargeQuantity(0, 4f);
            // Putting a part on the InSide side, or turning its transfer off, keeps middle's 4
            // from reaching it.
            inside.Set_CTC_Side(0, (int)ESide.InSide);
            closed.Enable_CTC_ChargeTransfer(0, false);
            Lab.Step();
            Assert.Equal(4f, middle.GetChargeQuantity());
            Assert.Equal(0f, inside.GetChargeQuantity());
            Assert.Equal(0f, closed.GetChargeQuantity());
            Remove(middle, inside, closed);
        }

        [Fact]
        public void TouchingPartsSplitTheirChargeByTypeAndLimit()
        {
            // The Positive and Negative parts overlap (46.00 and 46.05, each ±0.05). Their sum, 4
            // + (-2) = 2, ends entirely on the Positive part, and the Negative part ends at 0.
            var positive = Typed<BaseChargeComponent>("positive", new Vector3(46, 0, 0), (int)ChargeType.Positive);
            var negative = Typed<BaseChargeComponent>("negative", new Vector3(46.05f, 0, 0), (int)ChargeType.Negative);
            positive.Set_CTC_ChargeQuantity(0, 4f);
            negative.Set_CTC_ChargeQuantity(0, -2f);
            // An even split would give 3 and 3. The limit of 1 holds limited at 1, so open keeps 6
            // - 1 = 5.
            var open = Typed<BaseChargeComponent>("open", new Vector3(46, 0, 1));
            var limited = Typed<BaseChargeComponent>("limited", new Vector3(46.05f, 0, 1));
            open.Set_CTC_ChargeQuantity(0, 6f);
            limited.Set_CTC_MaxChargeQuantity(0, 1f);
            Lab.Step();
            Assert.Equal(2f, positive.GetChargeQuantity());
            Assert.Equal(0f, negative.GetChargeQuantity());
            Assert.Equal(5f, open.GetChargeQuantity());
            Assert.Equal(1f, limited.GetChargeQuantity());
            Remove(positive, negative, open, limited);
        }

        [Fact]
        public void AContactWhoseExitIsLostEndsAfterFramesWithoutStay()
        {
            var a = Typed<BaseChargeComponent>("a", new Vector3(48, 0, 0));
            var b = Typed<BaseChargeComponent>("b", new Vector3(48.05f, 0, 0));
            ChargeTriggerComponent ctcA = a.touchChargeTriggerables[0], ctcB = b.touchChargeTriggerables[0];
            // Two steps are enough to register the contact in a's list of entered parts.
            Lab.Step(2);
            Assert.Contains(ctcB, ctcA.enteredTouchTriggerables);

            // Disabling b's collider sends no exit. a keeps b for two further steps and drops it,
            // on both sides, at the third.
            b.GetComponentInChildren<BoxCollider>().enabled = false;
            Lab.Step(2);
            Assert.Contains(ctcB, ctcA.enteredTouchTriggerables);
            Lab.Step();
            Assert.DoesNotContain(ctcB, ctcA.enteredTouchTriggerables);
            Assert.DoesNotContain(ctcA, ctcB.enteredTouchTriggerables);
            Remove(a, b);
        }

        [Fact]
        public void WithoutRubbingOrARubPartnerTouchingOnlySharesCharge()
        {
            // glass names silk as its partner and is moving, but never enables rubbing. rod rubs,
            // but names the LabOBJ id as its partner instead of cloth's. Both pairs therefore only
            // share, each 4 becoming 2 and 2.
            var glass = Typed<NonconductorChargeComponent>("glass", new Vector3(50, 0, 0));
            var silk = Typed<NonconductorChargeComponent>("silk", new Vector3(50.05f, 0, 0));
            glass.Set_CTC_RubMatchLabObjType(0, silk.LabObjType);
            glass.touchChargeTriggerables[0].labObjIsMoving = true;
            silk.Set_CTC_ChargeQuantity(0, 4f);
            var cloth = Typed<NonconductorChargeComponent>("cloth", new Vector3(50, 0, 1));
            var rod = Typed<NonconductorChargeComponent>("rod", new Vector3(50.05f, 0, 1));
            rod.Enable_CTC_Rub(0, true);
            rod.Set_CTC_RubMatchLabObjType(0, Type("LabOBJ"));
            rod.touchChargeTriggerables[0].labObjIsMoving = true;
            cloth.Set_CTC_ChargeQuantity(0, 4f);
            Lab.Step();
            Assert.Equal(2f, glass.GetChargeQuantity());
            Assert.Equal(2f, silk.GetChargeQuantity());
            Assert.Equal(2f, rod.GetChargeQuantity());
            Assert.Equal(2f, cloth.GetChargeQuantity());
            Remove(glass, silk, cloth, rod);
        }

        [Fact]
        public void TypeIdsPickTheirTransferRules()
        {
            var holder = Charged<BaseChargeComponent>("holder", new Vector3(52, 0, 0));
            holder.LabObjType = 12345;
            // The role is chosen when the type is first set and then stays, so the later change to
            // JinShuWangZhao leaves the simple role.
            holder.LabObjType = Type("JinShuWangZhao");
            Assert.IsType<SimpleChargeTransferRole>(holder.ChargeTransferRole);
            // GetTransferRole maps each named id to its role. GlassStick and RubberStick share one
            // role, and id 0 falls back to the simple role.
            Assert.IsType<BLB_XJB_TransferRole>(ConcreteTransferRole.GetTransferRole(holder, Type("GlassStick")));
            Assert.IsType<BLB_XJB_TransferRole>(ConcreteTransferRole.GetTransferRole(holder, Type("RubberStick")));
            Assert.IsType<GYQJ_TransferRole>(ConcreteTransferRole.GetTransferRole(holder, Type("GanYingQiDianJi")));
            Assert.IsType<ZXDT_TransferRole>(ConcreteTransferRole.GetTransferRole(holder, Type("ZhenXingDaoTi")));
            Assert.IsType<DHJZYYSQ_TransferRole>(ConcreteTransferRole.GetTransferRole(holder, Type("DianHeJianZuoYongLiYanShiQi")));
            Assert.IsType<PXBDRQ_TransferRole>(ConcreteTransferRole.GetTransferRole(holder, Type("PingXingBanDianRongQi")));
            Assert.IsType<DCXYSQ_TransferRole>(ConcreteTransferRole.GetTransferRole(holder, Type("DianChangXianYanShiQi")));
            Assert.IsType<CombineTCT_TransferRole>(ConcreteTransferRole.GetTransferRole(holder, Type("KongXinJinShuQiu")));
            Assert.IsType<SimpleChargeTransferRole>(ConcreteTransferRole.GetTransferRole(holder, 0));
            Remove(holder);
        }

        [Fact]
        public void TransferRulesSpreadSumAndKeepChargeAsTheirTypeSays()
        {
            var holder = Charged<BaseChargeComponent>("holder", new Vector3(54, 0, 0));
            Child(holder.gameObject, "Door");
            Child(holder.gameObject, "Lid");
            holder.LabObjType = 12345;
            foreach (string part in new[] { "Part", "Door", "Lid" }) holder.AddChargeTriggerComponent(part);
            List<ChargeTriggerComponent> parts = holder.touchChargeTriggerables;
            float[] Charges() => parts.Select(p => p.ChargeQuantity).ToArray();

            // A null part has no transferable charge.
            AbsChargeTransferRole simple = holder.ChargeTransferRole;
            Assert.Equal(0f, simple.GetTotalTransferableChargeQuantity(null));
            // The simple role spreads a set over all parts: 6 on one part becomes 2 on each of the
            // three.
            simple.SetChargeQuantity(parts[2], 6f);
            Assert.Equal(new[] { 2f, 2f, 2f }, Charges());
            // OnRub(3) leaves every part at 3, and the induction total for any part is the whole
            // sum, 3 + 3 + 3 = 9.
            simple.OnRub(3f);
            Assert.Equal(new[] { 3f, 3f, 3f }, Charges());
            Assert.Equal(9f, simple.GetTotalEffectForInductionChargeQuantity(parts[0]));

            // Through the stick role only parts[0] is set to 0, which leaves 0, 3, 3. parts[0]
            // then counts 0 toward induction, while parts[1] counts 6, the 3 + 3 of the two
            // charged parts.
            var stick = ConcreteTransferRole.GetTransferRole(holder, Type("GlassStick"));
            stick.SetChargeQuantity(parts[0], 0f);
            Assert.Equal(0f, stick.GetTotalEffectForInductionChargeQuantity(parts[0]));
            Assert.Equal(6f, stick.GetTotalEffectForInductionChargeQuantity(parts[1]));

            // The machine role keeps no induced charge: parts[1] stays at 0.
            var machine = ConcreteTransferRole.GetTransferRole(holder, Type("GanYingQiDianJi"));
            machine.SetInductionChargeQuantity(parts[1], 5f, Vector3.one);
            Assert.Equal(0f, parts[1].InductionChargeQuantity);

            // Each of these roles sets only the given part, giving 0, 5, 3, and counts only that
            // part's 5 toward induction. parts[1] is put back to 3 so the next role starts from 0,
            // 3, 3.
            foreach (string own in new[] { "ZhenXingDaoTi", "DianHeJianZuoYongLiYanShiQi", "PingXingBanDianRongQi", "DianChangXianYanShiQi" })
            {
                var role = ConcreteTransferRole.GetTransferRole(holder, Type(own));
                role.SetChargeQuantity(parts[1], 5f);
                Assert.Equal(new[] { 0f, 5f, 3f }, Charges());
                Assert.Equal(5f, role.GetTotalEffectForInductionChargeQuantity(parts[1]));
                parts[1].ChargeQuantity = 3f;
            }
            Remove(holder);
        }

        [Fact]
        public void ACombinedSphereAddsTheCombinedChargeAndIgnoresItsInduction()
        {
            // The sphere's type id makes its role a CombineTCT_TransferRole. inner sits 1 along z,
            // away from the sphere's part.
            var sphere = Charged<BaseChargeComponent>("sphere", new Vector3(56, 0, 0));
            sphere.LabObjType = Type("KongXinJinShuQiu");
            sphere.AddChargeTriggerComponent("Part");
            var inner = Typed<BaseChargeComponent>("inner", new Vector3(56, 0, 1));
            var sphereRole = (CombineTCT_TransferRole)sphere.ChargeTransferRole;
            sphere.Set_CTC_ChargeQuantity(0, 1f);
            inner.Set_CTC_ChargeQuantity(0, 2f);
            Lab.Step();

            // Combining by inner's part id links that part to the role. The sphere's induction
            // total becomes 1 + 2 = 3, and each side ignores induction from the other.
            sphere.Combine_CTC(inner.Get_CTC_InstanceID(0));
            Assert.Same(inner.touchChargeTriggerables[0], sphereRole.CombinedChargeTriggerComponent);
            Assert.Equal(3f, sphereRole.GetTotalEffectForInductionChargeQuantity(sphere.touchChargeTriggerables[0]));
            Assert.True(sphere.IsIgnoreInduction(1f, 12345, inner.Get_CTC_InstanceID(0)));
            Assert.True(inner.IsIgnoreInduction(2f, 12345, sphere.Get_CTC_InstanceID(0)));

            // Removing the combine clears both the link and the ignoring.
            sphere.RemoveCombine_CTC(inner.Get_CTC_InstanceID(0));
            Assert.Null(sphereRole.CombinedChargeTriggerComponent);
            Assert.False(sphere.IsIgnoreInduction(1f, 12345, inner.Get_CTC_InstanceID(0)));
            Remove(sphere, inner);
        }

        [Fact]
        public void InducedChargeFallsWithDistanceAndNeedsACharge()
        {
            var rod = Typed<NonconductorChargeComponent>("rod", new Vector3(58, 0, 0));
            rod.Set_CTC_ChargeQuantity(0, 10f);
            // With charge 10 at a surface gap of 0.05, the induced charge is 7.525 at factor 1 and
            // 6.172 at factor 0.5.
            var item = new TriggerableInteractionItem { chargeItem = rod.touchChargeTriggerables[0], surfaceDistance = 0.05f };
            Assert.Equal(7.525f, ChargeCalculateHelper.ChargeQuantityByInduction(item, 1f), 3);
            Assert.Equal(6.172f, ChargeCalculateHelper.ChargeQuantityByInduction(item, 0.5f), 3);
            // A gap of 0.2 or of 0.001 gives 0, and so does a charge of 0.0005 at a gap of 0.05.
            item.surfaceDistance = 0.2f;
            Assert.Equal(0f, ChargeCalculateHelper.ChargeQuantityByInduction(item, 1f));
            item.surfaceDistance = 0.001f;
            Assert.Equal(0f, ChargeCalculateHelper.ChargeQuantityByInduction(item, 1f));
            item.surfaceDistance = 0.05f;
            rod.Set_CTC_ChargeQuantity(0, 0.0005f);
            Assert.Equal(0f, ChargeCalculateHelper.ChargeQuantityByInduction(item, 1f));

            // With the flag set, 0.3 gives 5 and -0.3 gives -5; without the flag, 0.3 gives 1. An
            // induced charge of 2 gives 10, and 0 gives 0.
            Assert.Equal(5, ChargeCalculateHelper.ChargeQuantityToChargeCount(0.3f, true));
            Assert.Equal(-5, ChargeCalculateHelper.ChargeQuantityToChargeCount(-0.3f, true));
            Assert.Equal(1, ChargeCalculateHelper.ChargeQuantityToChargeCount(0.3f));
            Assert.Equal(10, ChargeCalculateHelper.InductionChargeQuantityToChargeCount(2f, true));
            Assert.Equal(0, ChargeCalculateHelper.InductionChargeQuantityToChargeCount(0f, true));
            // A voltage of 5 maps to a charge of 5. A charge of 3 turned into a capacitance and
            // back at voltage 5 gives 3 again.
            Assert.Equal(5f, ChargeCalculateHelper.VoltageToChargeQuantity(5f), 4);
            Assert.Equal(3f, ChargeCalculateHelper.CapacitanceToChargeQuantity(ChargeCalculateHelper.ChargeQuantityToCapacitance(3f, 0f), 5f), 4);
            Remove(rod);
        }

        [Fact]
        public void InducedChargeIsReportedOnceAndOnlyWhereItIsAccepted()
        {
            var plate = Typed<BaseChargeComponent>("plate", new Vector3(60, 0, 0));
            var reported = new List<float>();
            plate.RegisterInductChargeQuantityCallback((sender, e) => reported.Add(e.inductionChargeQuantity));
            ChargeTriggerComponent part = plate.touchChargeTriggerables[0];
            // The same value twice is reported once. Passing false updates the value to 3 without
            // reporting it.
            part.OnInductionCharge(2f, Vector3.one);
            part.OnInductionCharge(2f, Vector3.one);
            part.OnInductionCharge(3f, Vector3.up, false);
            Assert.Equal(3f, part.InductionChargeQuantity);
            // With being induced switched off, the 4 is not taken, and the only further report is
            // 0.
            plate.Enable_CTC_BeInductByOthers(0, false);
            part.OnInductionCharge(4f, Vector3.one);
            Assert.Equal(new[] { 2f, 0f }, reported);

            // bare's Part has no collider, so no overlap checker is built and
            // CalculateInductionImmediately logs that instead.
            var bare = new GameObject("bare").AddComponent<ConductorChargeComponent>();
            Child(bare.gameObject, "Part");
            bare.LabObjType = 12345;
            bare.AddChargeTriggerComponent("Part");
            using (var log = new LogCapture())
            {
                bare.CalculateInductionImmediately();
                Assert.True(log.Has(LogType.Error, "[ConductorChargeComponent FindChargeTriggerables overlapChecker is null"));
            }
            Remove(plate, bare);
        }

        [Fact]
        public void OverlapCheckersFollowTheColliderShape()
        {
            // The mask is the bit for the LabObject layer. A null transform, or one with no
            // collider, gives no checker.
            int mask = 1 << LayerUtility.GetLayerMask("LabObject");
            Assert.Null(OverlapCheckHelper.GenerateOverlapChecker(mask, null));
            var bare = new GameObject("bare");
            Assert.Null(OverlapCheckHelper.GenerateOverlapChecker(mask, bare.transform));
            var target = new GameObject("target");
            target.layer = LayerUtility.GetLayerMask("LabObject");
            target.AddComponent<SphereCollider>().radius = 0.005f;
            bool Finds(BaseOverlapChecker checker, Vector3 at)
            {
                target.transform.position = at;
                return checker.Overlap().Contains(target.GetComponent<Collider>());
            }

            var box = Box("box", new Vector3(62, 0, 0));
            BaseOverlapChecker boxChecker = OverlapCheckHelper.GenerateOverlapChecker(mask, box.transform);
            // The box reaches 0.5 from its centre. With ExtendTimes 2 and ExtendSize 0.1, the
            // asserts put its reach in x between 63.099 and 63.115, the target's near surface at
            // each position. That fits 0.5 × 2 + 0.1 = 1.1 past the centre.
            boxChecker.ExtendTimes = 2f;
            boxChecker.ExtendSize = 0.1f;
            Assert.True(Finds(boxChecker, new Vector3(63.104f, 0, 0)));
            // A one-slot buffer receives the single overlap found, and the returned count is 1.
            Assert.Equal(1, boxChecker.OverlapNonAlloc(new Collider[1]));
            Assert.False(Finds(boxChecker, new Vector3(63.12f, 0, 0)));
            // With the target inside the box's reach, a cast to +x hits its near surface at 62.8 -
            // 0.005 = 62.795, and a cast to -x finds nothing.
            target.transform.position = new Vector3(62.8f, 0, 0);
            Assert.True(boxChecker.Cast(out RaycastHit hit, Vector3.right, 1f));
            Assert.True(Vector3.Distance(new Vector3(62.795f, 0, 0), hit.point) < 1e-3f);
            Assert.False(boxChecker.Cast(out hit, new Vector3(-1, 0, 0), 1f));

            var ball = new GameObject("ball");
            ball.transform.position = new Vector3(62, 0, 2);
            ball.AddComponent<SphereCollider>();
            BaseOverlapChecker ballChecker = OverlapCheckHelper.GenerateOverlapChecker(mask, ball.transform);
            // A default SphereCollider has radius 0.5. With ExtendSize 0.1, the target is found
            // with its surface at 62.599 but not at 62.615, which fits 0.5 + 0.1.
            ballChecker.ExtendSize = 0.1f;
            Assert.True(Finds(ballChecker, new Vector3(62.604f, 0, 2)));
            Assert.False(Finds(ballChecker, new Vector3(62.62f, 0, 2)));

            var pill = new GameObject("pill");
            pill.transform.position = new Vector3(62, 0, 4);
            pill.AddComponent<CapsuleCollider>();
            // A default CapsuleCollider stands along y with radius 0.5 and height 2, so its top is
            // at y 1 and its side at x 62.5. Targets just past those surfaces are found without
            // any extension, and one at y 1.02 is not.
            BaseOverlapChecker pillChecker = OverlapCheckHelper.GenerateOverlapChecker(mask, pill.transform);
            Assert.True(Finds(pillChecker, new Vector3(62, 1.004f, 4)));
            Assert.True(Finds(pillChecker, new Vector3(62.504f, 0.5f, 4)));
            Assert.False(Finds(pillChecker, new Vector3(62, 1.02f, 4)));
            Remove(bare.transform, target.transform, box.transform, ball.transform, pill.transform);
        }

        [Fact]
        public void ChargeEffectsNeedARootAndFollowCountsShapesAndScale()
        {
            var plate = new GameObject("plate").transform;
            using (var log = new LogCapture())
            {
                // A setting without a root only logs the error and builds nothing for it.
                var orphan = new ChargeEffectGenerator.EffectSetting(null, Vector3.zero, Vector3.zero, Vector3.one, new BoxEffectShape(Vector3.one), 3);
                new ChargeEffectGenerator(new[] { orphan }, null);
                Assert.True(log.Has(LogType.Error, "GenerateChargeEffectController failed , Bescause EffectSetting effectRoot not set."));
            }
            // Settings with a count of 0 build their children but never play, even for a charge of
            // 5.
            var empty = new ChargeEffectGenerator.EffectSetting(plate, Vector3.zero, Vector3.zero, Vector3.one, new BoxEffectShape(Vector3.one), 0);
            new ChargeEffectGenerator(new[] { empty, empty }, null).PlayCloserEffects(5);
            Assert.False(plate.GetChild(0).GetComponent<ParticleSystem>().isPlaying);

            // The sphere shape keeps its radius. A charge of -25 gives 10 particles at rate 8, and
            // 25 with true gives 4.
            var setting = new ChargeEffectGenerator.EffectSetting(plate, Vector3.zero, Vector3.zero, Vector3.one * 0.5f, new SphereEffectShape(0.2f), 10, 0.016f, 4);
            ChargeEffectController effect = ChargeEffectGenerator.GenerateEffectController(setting);
            ParticleSystem particles = effect.GetComponent<ParticleSystem>();
            Assert.Equal(ParticleSystemShapeType.Sphere, particles.shape.shapeType);
            Assert.Equal(0.2f, particles.shape.radius);
            effect.Play(-25);
            Assert.Equal(10, particles.main.maxParticles);
            Assert.Equal(8f, particles.emission.rate.constant);
            effect.Play(25, true);
            Assert.Equal(4, particles.main.maxParticles);
            // A charge of 0 turns the effect object off.
            effect.Play(0);
            Assert.False(effect.gameObject.activeSelf);

            // Each shape setter switches the shape type and fills only that shape's fields.
            effect.SetConeEffectShape(25f, 0.1f, 0.5f);
            Assert.Equal((ParticleSystemShapeType.ConeVolume, 25f, 0.1f, 0.5f), (particles.shape.shapeType, particles.shape.angle, particles.shape.radius, particles.shape.length));
            effect.SetHemisphereEffectShape(0.3f);
            Assert.Equal((ParticleSystemShapeType.Hemisphere, 0.3f), (particles.shape.shapeType, particles.shape.radius));
            effect.SetCircleEffectShape(0.4f, 90f);
            Assert.Equal((ParticleSystemShapeType.Circle, 0.4f), (particles.shape.shapeType, particles.shape.radius));
            var mesh = new Mesh();
            effect.SetMeshEffectShape(mesh, 0.1f);
            Assert.Equal((ParticleSystemShapeType.Mesh, mesh, ParticleSystemMeshShapeType.Vertex), (particles.shape.shapeType, particles.shape.mesh, particles.shape.meshShapeType));
            var body = new GameObject("body");
            var bodyRenderer = body.AddComponent<MeshRenderer>();
            // The renderer shape takes the MeshRenderer on body, uses the given offset and turns
            // mesh colours off.
            effect.SetMeshRendererEffectShape(body, 0.2f);
            Assert.Equal((ParticleSystemShapeType.MeshRenderer, bodyRenderer, 0.2f, false),
                (particles.shape.shapeType, particles.shape.meshRenderer, particles.shape.normalOffset, particles.shape.useMeshColors));

            // The effect's local scale follows the SuoFangBiLi setting: 0.5 × 2 = 1, and back to
            // 0.5 when the setting returns to 1. The finally block resets the setting to 1 even if
            // the check fails, so later tests see the normal scale.
            Lab.Settings.SetValue("SuoFangBiLi", 2f);
            try
            {
                Lab.Near(Vector3.one, particles.transform.localScale);
            }
            finally
            {
                Lab.Settings.SetValue("SuoFangBiLi", 1f);
            }
            Lab.Near(Vector3.one * 0.5f, particles.transform.localScale);
            Remove(plate, body.transform);
        }

        [Fact]
        public void ASparkNeedsBothPointsAndNarrowsForShortGaps()
        {
            var spark = new GameObject("spark");
            ParticleSystem fire = Child(spark, "fire").AddComponent<ParticleSystem>();
            var controller = spark.AddComponent<DischargeEffectController>();
            Transform left = new GameObject("left").transform, right = new GameObject("right").transform;
            // Playing before Setting has given two points leaves the fire off.
            controller.Play();
            Assert.False(fire.gameObject.activeSelf || fire.isPlaying);

            // Points 0.002 apart narrow the spark to a z scale of 0.1, against 1 at a gap of
            // 0.082.
            right.position = new Vector3(0.002f, 0, 0);
            controller.Setting(left, right);
            controller.Play();
            Assert.Equal(0.0488f, fire.transform.localScale.x, 4);
            Assert.Equal(0.1f, fire.transform.localScale.z);
            Remove(spark.transform, left, right);
        }

        [Fact]
        public void ApproachNeedsADistanceAndSkipsTargetsThatAreGone()
        {
            var near = Box("near", new Vector3(66, 0, 0));
            // near never gets a distance, so it is never approached, though the mover is only 0.2
            // away.
            near.AddComponent<CloseInfo>().Init(1, "near");
            var gone = Box("gone", new Vector3(66, 0, 1.2f));
            var goneInfo = gone.AddComponent<CloseInfo>();
            goneInfo.Init(2, "gone");
            goneInfo.SetDistance(0.5f);
            var mover = Box("mover", new Vector3(67.2f, 0, 0));
            var touch = mover.AddComponent<CloseTouch>();
            touch.Init(3, "mover");
            var begun = new List<ulong>();
            touch.SetOnBenginClose((id, path) => begun.Add(id));
            // OnBeginMove runs while gone still exists. gone is then destroyed at once, and the
            // following steps report nothing for it.
            touch.OnBeginMove();
            Object.DestroyImmediate(gone);

            Lab.Step(12);
            Assert.Empty(begun);
            Remove(near.transform, mover.transform);
        }

        [Fact]
        public void ContactsNeedTheirInfoAndTagAndEndOnceWhenTheTouchedGoes()
        {
            var plain = Box("plain", new Vector3(68, 0, 0));
            var untagged = Box("untagged", new Vector3(68, 0, 2));
            // untagged has a ColInfo with only EntityID set and no Init; plain has no ColInfo at
            // all.
            untagged.AddComponent<ColInfo>().EntityID = 4;
            var tagged = Box("tagged", new Vector3(68, 0, 4));
            var info = tagged.AddComponent<ColInfo>();
            info.Init(5, "p");
            var events = new List<string>();
            info.SetExitAction((id, path, mine) => events.Add($"exited by {id}"));
            ColTouch Hand(float z)
            {
                var hand = Box("hand", new Vector3(68, 0.5f, z), true);
                var touch = hand.AddComponent<ColTouch>();
                touch.InitCollision();
                touch.SetColInfo(7, "me");
                touch.SetEnterAction((id, path, mine) => events.Add($"enter {id}"));
                touch.SetExitAction((id, path, mine) => events.Add($"exit {id}"));
                return touch;
            }
            ColTouch onPlain = Hand(0), onUntagged = Hand(2), onTagged = Hand(4);

            // Within 7 steps the untagged box is entered and then left again, the tagged box is
            // entered and stays, and the plain box reports nothing.
            Lab.Step(7);
            Assert.Equal(new[] { "enter 4", "enter 5", "exit 4" }, events);
            events.Clear();
            // Two steps away and two back is too short to end the contact, so nothing is reported.
            onTagged.transform.position = new Vector3(68, 3, 4);
            Lab.Step(2);
            onTagged.transform.position = new Vector3(68, 0.5f, 4);
            Lab.Step(2);
            // WillDestroy ends the contact at once on both sides, and the next 8 steps add no
            // second exit.
            info.WillDestroy();
            Assert.Equal(new[] { "exit 5", "exited by 7" }, events);
            Lab.Step(8);
            Assert.Equal(2, events.Count);
            Remove(plain.transform, untagged.transform, tagged.transform, onPlain, onUntagged, onTagged);
        }

        [Fact]
        public void RubbingBackAndForthIsCountedByReversals()
        {
            var cloth = Box("cloth", new Vector3(70, 0, 0));
            cloth.AddComponent<FrictionInfo>().InitFrictionInfo(5, "p");
            var plain = Box("plain", new Vector3(70, 0, 2));
            var begun = new List<ulong>();
            FrictionTouch Rod(float z)
            {
                var rod = Box("rod", new Vector3(70, 0.5f, z), true);
                var rubber = rod.AddComponent<FrictionTouch>();
                rubber.InitFriction(7, "me", 3f, 2);
                // Mode 0 reports the start only after the movement reverses. The rod over a box
                // without FrictionInfo never reports one.
                rubber.SetFrictionMode(0);
                rubber.SetOnBenginFriction((id, path, mine) => begun.Add(id));
                return rubber;
            }
            FrictionTouch onCloth = Rod(0), onPlain = Rod(2);

            Lab.Step();
            // Each position is held for 31 steps. Nothing begins after the first move or the
            // reversal, and the cloth's id 5 begins only after the third move.
            foreach (float x in new[] { 70.01f, 70f, 70.01f })
            {
                onCloth.transform.position = new Vector3(x, 0.5f, 0);
                onPlain.transform.position = new Vector3(x, 0.5f, 2);
                Assert.Empty(begun);
                Lab.Step(31);
            }
            Assert.Equal(new ulong[] { 5 }, begun);
            Remove(cloth.transform, plain.transform, onCloth, onPlain);
        }

        [Fact]
        public void TurnDirectionAboutYHoldsOffTheAxes()
        {
            // About Y through the origin, turning from +x toward +z counts as clockwise, and the
            // answer holds for points just off the axes. From (1, 0, 0.1) to (-1, 0, 1) is
            // clockwise. From (-1, 0, -0.1) to (1, 0, 1), and from (0.1, 0, 1) to (1, 0, 0), are
            // not.
            var right = new Vector3(1, 0, 0);
            Assert.True(CalculateUtility.IsClockwiseByRightHandedCoordinate(RotateAxis.Y, Vector3.zero, right, new Vector3(1, 0, 1)));
            Assert.True(CalculateUtility.IsClockwiseByRightHandedCoordinate(RotateAxis.Y, Vector3.zero, new Vector3(1, 0, -0.1f), new Vector3(1, 0, 1)));
            Assert.True(CalculateUtility.IsClockwiseByRightHandedCoordinate(RotateAxis.Y, Vector3.zero, new Vector3(1, 0, 0.1f), new Vector3(-1, 0, 1)));
            Assert.False(CalculateUtility.IsClockwiseByRightHandedCoordinate(RotateAxis.Y, Vector3.zero, new Vector3(-1, 0, -0.1f), new Vector3(1, 0, 1)));
            Assert.False(CalculateUtility.IsClockwiseByRightHandedCoordinate(RotateAxis.Y, Vector3.zero, new Vector3(0.1f, 0, 1), new Vector3(1, 0, 0)));
        }
    }
}

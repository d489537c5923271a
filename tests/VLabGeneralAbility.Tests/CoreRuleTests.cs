/*
 * Tests the rules under the core helpers: timers, UnDetector, the generic state machine,
 * ActionEffect, the event emitter, FindUtility, MonoSingleton, CalculateUtility's approach, angle
 * and geometry checks, link relations with LabFixedJoint, and the LabObjectManager registries.
 * Each test drives its object directly, passes frames with Lab.Step and checks logged messages
 * through LogCapture. Most tests hand the scene objects they made to ChargeJobTests.Remove.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace VLabGeneralAbility.Tests
{
    /// <summary>The rules, branches and error paths that the core jobs rest on.</summary>
    public class CoreRuleTests
    {
        [Fact]
        public void RemovingAnUnknownTimerOnlyLogs()
        {
            var manager = new GameObject("timers").AddComponent<TimeCtrlManager>();
            using (var log = new LogCapture())
            {
                // Id 99 was never added, so removing it only logs an error, without throwing.
                manager.RemoveTimer(99);
                Assert.True(log.Has(LogType.Error, "RemoveTimer ERROR : 移除任务错误，找不到ID为99的任务"));
            }
            ChargeJobTests.Remove(manager);
        }

        [Fact]
        public void DelayTimerWithoutDelayFiresAtOnceAndStopHoldsIt()
        {
            int fired = 0;
            // A timer with no delay fires on its first Update. Delay(0).Start().Stop() chains, and
            // stopping before the next Update keeps it from firing again, so fired stays 1.
            var timer = new DelayTimer(() => fired++);
            timer.Update();
            Assert.Equal(1, fired);

            timer.Delay(0f).Start().Stop();
            Lab.Step();
            timer.Update();
            Assert.Equal(1, fired);
        }

        [Fact]
        public void UnDetectorIgnoresNullAndReleasesAReplacedObjectAtOnce()
        {
            var a = new GameObject("a");
            var b = new GameObject("b");
            var released = new List<GameObject>();
            // Reset(a) then Reset(null) releases nothing, so null is ignored and a stays held;
            // Reset(b) releases a at once, without waiting out the 0.5 given to the constructor.
            var detector = new UnDetector<GameObject>(0.5f);
            detector.onUnDetector.AddListener(released.Add);
            detector.Reset(a);
            detector.Reset(null);
            Assert.Empty(released);
            detector.Reset(b);
            Assert.Equal(new[] { a }, released);

            // Thirty steps of 0.03 make 0.9, past the 0.5, yet Update releases nothing more,
            // because b was destroyed first.
            UnityEngine.Object.Destroy(b);
            Lab.Step(30, 0.03f);
            detector.Update();
            Assert.Equal(new[] { a }, released);
            UnityEngine.Object.Destroy(a);
        }

        [Fact]
        public void StateMachineRules()
        {
            var machine = new BaseStateManager<int>();
            var seen = new List<string>();
            machine.OnChange(s => seen.Add("any " + s)).OnChange(1, () => seen.Add("one"));
            machine.OnUpdate(() => machine.Change(1)).OnUpdate(1, () => seen.Add("update one"));
            // While Enable is false, Change and Update do nothing: the state stays 0 and no
            // handler runs.
            machine.Enable = false;
            machine.Change(1);
            machine.Update();
            Assert.Equal(0, machine.State);
            Assert.Empty(seen);

            // Once enabled, one Update runs the general update handler, which changes to 1. The
            // change handlers then run, the general one first and then the one for state 1,
            // followed by state 1's update handler.
            machine.Enable = true;
            machine.Update();
            Assert.Equal(new[] { "any 1", "one", "update one" }, seen);
            // A second change handler for the same state throws ArgumentException.
            Assert.Throws<ArgumentException>(() => machine.OnChange(1, () => { }));

            StateManagerTest.Test.Done();
        }

        [Fact]
        public void ActionCompletesOnEveryResetAndPausesWhenAsked()
        {
            var effect = new ActionEffect<int>();
            int completed = 0;
            effect.onComplete.AddListener(() => completed++);
            // Play then Pause leaves the state at Pause, and Reset raises onComplete once. With
            // Enable false, Play leaves the effect Idle.
            effect.Play().Pause();
            Assert.Equal(ActionEffect.EState.Pause, effect.State);
            effect.Reset();
            Assert.Equal(1, completed);

            effect.Enable = false;
            effect.Play();
            Assert.Equal(ActionEffect.EState.Idle, effect.State);
        }

        [Fact]
        public void EventBusRejectsEmptyNamesAndNullHandlersAndRemovesHandlers()
        {
            var emitter = new EventEmitter();
            var got = new List<object>();
            Action<object> first = got.Add, second = o => got.Add("second");
            using (var log = new LogCapture())
            {
                // The empty name and the null handler each log the same registration warning, two
                // entries in all, and neither creates event a. A null name on emit logs a warning
                // of its own.
                emitter.RegisterEvent("", first);
                emitter.RegisterEvent("a", null);
                emitter.EmitEvent(null, 1);
                Assert.Equal(2, log.Entries.FindAll(e => e.text == "RegisterEvent fail, eventName is null || fn is null").Count);
                Assert.True(log.Has(LogType.Warning, "EmitEvent fail, eventName is null"));
            }
            Assert.False(emitter.HasEvent("a"));

            // Handlers are removed one at a time by delegate, so after second is removed, only
            // first receives the 1. Removing the last handler removes the event itself.
            emitter.RegisterEvent("a", first);
            emitter.RegisterEvent("a", second);
            emitter.RemoveEvent("a", second);
            emitter.EmitEvent("a", 1);
            Assert.Equal(new object[] { 1 }, got);
            emitter.RemoveEvent("a", first);
            Assert.False(emitter.HasEvent("a"));
        }

        [Fact]
        public void FindUtilityRules()
        {
            var root = new GameObject("root");
            new GameObject("panel").transform.SetParent(root.transform);
            // A null root or an empty name gives null, while a null name makes FindChildGameObject
            // return the root's own object.
            Assert.Null(FindUtility.FindChild(null, "panel"));
            Assert.Null(FindUtility.FindChild(root.transform, ""));
            Assert.Same(root, FindUtility.FindChildGameObject(root.transform, null));
            Assert.Null(FindUtility.FindChildGameObject(root.transform, "missing"));

            Transform kept = root.transform;
            // The ref overload leaves the variable as it was when the name is empty.
            FindUtility.FindChild(root.transform, ref kept, "");
            Assert.Same(root.transform, kept);

            Transform[] found = null;
            // FindChildren fills one slot per name, in order. The trailing slash still finds
            // panel, and a missing name leaves null in its slot.
            FindUtility.FindChildren(root.transform, ref found, "panel/", "missing");
            Assert.Equal("panel", found[0].name);
            Assert.Null(found[1]);
            ChargeJobTests.Remove(root.transform);
        }

        public class LabSingleton : MonoSingleton<LabSingleton>
        {
        }

        [Fact]
        public void MonoSingletonCreatesOneObjectNamedAfterItsType()
        {
            // Instance makes one object named after the type, returns that same instance on each
            // call, and moves it to the DontDestroyOnLoad scene.
            var first = LabSingleton.Instance;
            Assert.Equal("LabSingleton", first.gameObject.name);
            Assert.Same(first, LabSingleton.Instance);
            Assert.Equal("DontDestroyOnLoad", first.gameObject.scene.name);
        }

        [Fact]
        public void ApproachAndAngleRules()
        {
            // Floats approach when they are about 0.01 apart or less, so 0.01 passes and 0.02
            // fails. The angle check wraps at 360, making 0.005 near 360 and 359.995 near 0.
            Assert.True(CalculateUtility.IsApproaching(1f, 1.01f));
            Assert.False(CalculateUtility.IsApproaching(1f, 1.02f));
            Assert.True(CalculateUtility.IsApproachingAngle(0.005f, 360f));
            Assert.True(CalculateUtility.IsApproachingAngle(359.995f, 0f));
            Assert.True(CalculateUtility.IsApproachingVector3(new Vector3(1, 1, 1), new Vector3(1.01f, 0.99f, 1f)));

            float angle = 370f;
            // Normalising brings an angle into the range 0 to 360: 370 gives 10, and -200 gives
            // -200 + 360 = 160.
            CalculateUtility.AngleNormalization(ref angle);
            Assert.Equal(10f, angle, 3);
            angle = -200f;
            CalculateUtility.AngleNormalization(ref angle);
            Assert.Equal(160f, angle);
            // A point on the line is at distance 0, though rounding takes the square's difference below 0.
            Assert.Equal(0f, CalculateUtility.DistancePoint2Line(new Vector3(0.1f, 0.1f, 0.4f), Vector3.zero, new Vector3(1f, 1f, 4f)));
        }

        [Fact]
        public void GeometryRules()
        {
            // Null points give a zero normal.
            Assert.Equal(Vector3.zero, CalculateUtility.Calculate3PointsPlaneNormal(null, null, null));
            // The line from the origin to (0,4,0) meets the plane with normal up through (0,2,0)
            // at (0,2,0).
            Lab.Near(new Vector3(0, 2, 0),
                CalculateUtility.CalculateIntersectionOfLineAndPlane(Vector3.zero, new Vector3(0, 4, 0), Vector3.up, new Vector3(0, 2, 0)));
            // In the right-handed check a turn is clockwise when the cross product's axis
            // component is negative. (1,0,0)×(0,1,0) = (0,0,1) has z of 1, so false;
            // (1,0,0)×(0,0,1) = (0,-1,0) has y of -1, so true.
            Assert.False(CalculateUtility.IsClockwiseByRightHandedCoordinate2(RotateAxis.Z, Vector3.zero, new Vector3(1, 0, 0), new Vector3(0, 1, 0)));
            Assert.True(CalculateUtility.IsClockwiseByRightHandedCoordinate2(RotateAxis.Y, Vector3.zero, new Vector3(1, 0, 0), new Vector3(0, 0, 1)));
            // Off the axes and about a centre away from the origin, each axis follows the turn's cross product.
            var c = new Vector3(5, 5, 5);
            // The offsets (0,1,1) and (0,-1,2) have a cross product with x = 1·2 − 1·(−1) = 3,
            // positive, so the X check is false.
            Assert.False(CalculateUtility.IsClockwiseByRightHandedCoordinate(RotateAxis.X, c, c + new Vector3(0, 1, 1), c + new Vector3(0, -1, 2)));
            Assert.True(CalculateUtility.IsClockwiseByRightHandedCoordinate(RotateAxis.Z, c, c + new Vector3(1, 1, 0), c + new Vector3(-1, -2, 0)));
            // The left-handed check flips the sign and is clockwise when the component is
            // positive: (0,-1,0)×(0,1,-1) has x = (−1)(−1) − 0 = 1, so it is true.
            Assert.True(CalculateUtility.IsClockwiseByLeftHandedCoordinate(RotateAxis.X, c, c + new Vector3(0, -1, 0), c + new Vector3(0, 1, -1)));
            Assert.True(CalculateUtility.IsClockwiseByLeftHandedCoordinate(RotateAxis.X, c, c + new Vector3(0, 1, 1), c + new Vector3(0, 0, 1)));
            Assert.False(CalculateUtility.IsClockwiseByLeftHandedCoordinate(RotateAxis.Y, c, c + new Vector3(1, 0, 1), c + new Vector3(0, 0, 1)));
            Assert.False(CalculateUtility.IsClockwiseByLeftHandedCoordinate(RotateAxis.Z, c, c + new Vector3(1, 1, 0), c + new Vector3(1, 0, 0)));
            // The y values 5 and -5 differ, yet the points count as on the same side, since only x
            // and z are used.
            Assert.True(CalculateUtility.InSameSideOfLineByXZ(1, 0, 0, new Vector3(1, 5, 0), new Vector3(2, -5, 3)));
            // A 3-4-5 right triangle gives 5.
            Assert.Equal(5f, CalculateUtility.TwoPointsDistanceIn2D(Vector2.zero, new Vector2(3, 4)));
        }

        [Fact]
        public void LinkRulesAndJointTargets()
        {
            var parent = new GameObject("P").AddComponent<LinkRelationParent>();
            var child = new GameObject("C").AddComponent<LinkRelationChild>();
            // Building the link twice is accepted. After the child is locked, moving the parent up
            // 1 and forcing an update carries the child from (1,0,0) to (1,1,0), keeping its
            // offset.
            child.SetLock(true);
            child.transform.position = new Vector3(1, 0, 0);
            parent.BiuldLinkRelation(child);
            parent.BiuldLinkRelation(child);
            child.SetLock(true);
            parent.transform.position = new Vector3(0, 1, 0);
            parent.ForceUpdatePosittion();
            Lab.Near(new Vector3(1, 1, 0), child.transform.position);

            // Once the link is broken, child.parent is null and a later parent move leaves the
            // child where it was.
            parent.BreakLinkRekation(child);
            Assert.Null(child.parent);
            parent.transform.position = new Vector3(0, 5, 0);
            Lab.Step();
            Lab.Near(new Vector3(1, 1, 0), child.transform.position);

            // A joint whose connected body is inactive does not follow it, so the follower stays
            // at the origin.
            var follower = new GameObject("A").AddComponent<LabFixedJoint>();
            follower.Follow();
            follower.connectedBody = new GameObject("B");
            follower.connectedBody.transform.position = new Vector3(1, 2, 3);
            follower.connectedBody.SetActive(false);
            Lab.Step();
            Lab.Near(Vector3.zero, follower.transform.position);
            ChargeJobTests.Remove(parent, child, follower, follower.connectedBody.transform);
        }

        [Fact]
        public void RegistriesKeepTheFirstNodeAndOnlyRegisterTheirKind()
        {
            // The post registers itself when created, so the count taken afterwards includes it.
            // Adding it again changes nothing, a GlassMaterial is in neither registry, and
            // removing the post drops the count by one.
            var post = new GameObject("post").AddComponent<JieXianZhuMaterial>();
            var glass = new GameObject("glass").AddComponent<GlassMaterial>();
            var registry = LabObjectManager.jieXianZhuManager;
            int count = registry.GetAll().Length;
            registry.Add(post);
            Assert.Equal(count, registry.GetAll().Length);
            Assert.Same(post, registry.GetAllData()[post.Id]);
            Assert.Null(registry.Get(glass.Id));
            Assert.Null(LabObjectManager.daoXianTouManager.Get(glass.Id));
            ChargeJobTests.Remove(post, glass);
            Assert.Equal(count - 1, registry.GetAll().Length);
        }
    }
}

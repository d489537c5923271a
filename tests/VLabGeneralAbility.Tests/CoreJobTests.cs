/*
 * Checks the core lab services one behaviour per test: the run clock from the dependency
 * container, millisecond and frame-time timers, state machines, event types, scene lookups, angle
 * and geometry maths, linked transforms and the wire-end registry. Tests that need time drive
 * frames with Lab.Step and pick frame lengths, so the expected call counts and angles can be
 * worked out by hand. Scene objects are taken down afterwards, most with ChargeJobTests.Remove.
 * The shared clock is put back to Start at rate 1 with its handlers removed.
 */
using System.Collections.Generic;
using System.Threading;
using Autofac;
using UnityEngine;
using VLabGeneralAbility.Constant;
using Xunit;

namespace VLabGeneralAbility.Tests
{
    /// <summary>One test a job of the core (A1), driven through the player loop and the lab's container.</summary>
    public class CoreJobTests
    {
        [Fact]
        public void RunClockCallsRegisteredFunctionsAtTheLabSpeed()
        {
            var clock = DependencyInjection.Container.Resolve<IRunningStateControl>();
            // The container hands back one shared clock, so anything a test sets on it outlasts
            // the test unless undone; the finally block below does that.
            Assert.Same(clock, DependencyInjection.Container.Resolve<IRunningStateControl>());
            var deltas = new List<float>();
            var speeds = new List<int>();
            var states = new List<int>();
            TimeRunningDelegate update = deltas.Add;
            UnityEngine.Events.UnityAction<int> onSpeed = speeds.Add, onState = states.Add;
            clock.RegisterUpdateFunc(update);
            clock.AddListenerOnChangeSpeedRate(onSpeed);
            clock.AddListenerOnChangeRunState(onState);
            try
            {
                // With rate 3, one step of 0.02 s must give three calls that each pass 0.02. So a
                // positive rate repeats the update, not its delta.
                clock.SpeedRate = 3;
                Lab.Step(1, 0.02f);
                Assert.Equal(new[] { 0.02f, 0.02f, 0.02f }, deltas);

                deltas.Clear();
                // A negative rate slows the clock instead: rate -3 over six steps is expected to
                // call the update twice, once every third frame.
                clock.SpeedRate = -3;
                Lab.Step(6);
                Assert.Equal(2, deltas.Count);

                deltas.Clear();
                // Rate 0 and a paused run state are both expected to stop all update calls.
                clock.SpeedRate = 0;
                Lab.Step(3);
                clock.SpeedRate = 1;
                // Setting the same rate twice must notify listeners once, which is why 1 appears a
                // single time in the speeds below.
                clock.SpeedRate = 1;
                clock.RunState = RunningState.Pause;
                Lab.Step(3);
                Assert.Empty(deltas);
                Assert.Equal(new[] { 3, -3, 0, 1 }, speeds);
                Assert.Equal(new[] { (int)RunningState.Pause }, states);
            }
            finally
            {
                // Restores the shared clock even when an assertion above fails.
                clock.RunState = RunningState.Start;
                clock.SpeedRate = 1;
                clock.RemoveUpdateFunc(update);
                clock.RemoveListenerOnChangeSpeedRate(onSpeed);
                clock.RemoveListenerOnChangeRunState(onState);
            }
        }

        [Fact]
        public void MillisecondTimersCallBackOnceOrRepeatedly()
        {
            var manager = new GameObject("timers").AddComponent<TimeCtrlManager>();
            var once = new List<int>();
            var repeated = new List<int>();
            // Ids count up from 1 on a fresh manager. The timer with a second argument of 0 fires
            // once on the first step, passing its id to the callback.
            Assert.Equal(1, manager.AddTimer(0, 0, once.Add));
            Assert.Equal(2, manager.AddTimer(0, 50, repeated.Add));
            Lab.Step();
            Assert.Equal(new[] { 1 }, once);
            Assert.Equal(new[] { 2 }, repeated);

            // The test sleeps real time for these timers. After 80 ms, the 50 ms timer fires just
            // once more over ten quick steps.
            Thread.Sleep(80);
            Lab.Step(10);
            Assert.Equal(new[] { 1 }, once);
            Assert.Equal(new[] { 2, 2 }, repeated);

            // After removal no call arrives, even once another 50 ms have passed.
            manager.RemoveTimer(2);
            Thread.Sleep(80);
            Lab.Step(10);
            Assert.Equal(new[] { 2, 2 }, repeated);
            ChargeJobTests.Remove(manager);
        }

        [Fact]
        public void DelayTimerFiresOnceAndUnDetectorReleasesWhatIsNoLongerDetected()
        {
            int fired = 0;
            var timer = new DelayTimer(() => fired++).Delay(0.1f);
            // Two steps of 0.025 s (0.05 s) fall short of the 0.1 s delay, so nothing fires. Three
            // more bring the total to 0.125 s.
            Lab.Step(2, 0.025f);
            timer.Update();
            Assert.Equal(0, fired);
            Lab.Step(3, 0.025f);
            timer.Update();
            // The repeated Update checks that the timer fires only once after its delay.
            timer.Update();
            Assert.Equal(1, fired);

            var a = new GameObject("a");
            var released = new List<GameObject>();
            var detector = new UnDetector<GameObject>(0.5f);
            detector.onUnDetector.AddListener(released.Add);
            // Reset starts the 0.5 s window for the object. Ten steps of 0.03 s (0.3 s) are too
            // few and twenty (0.6 s) are enough. The repeated Update must not release it twice.
            detector.Reset(a);
            Lab.Step(10, 0.03f);
            detector.Update();
            Assert.Empty(released);
            Lab.Step(10, 0.03f);
            detector.Update();
            detector.Update();
            Assert.Equal(new[] { a }, released);
            Object.Destroy(a);
        }

        [Fact]
        public void StateMachinesRunEnterAndUpdateCallbacks()
        {
            var log = new List<string>();
            var machine = new StateManager();
            machine.OnChange(1, () => log.Add("enter 1")).OnUpdate(1, () => log.Add("update 1"));
            // Change runs the state's enter callback at once. LastState is expected to read 1 here
            // and again after the change to 2, while State follows the new state.
            machine.Change(1);
            Assert.Equal(1, machine.LastState);
            machine.Update();
            machine.Change(2);
            // State 2 has no callbacks, so this Update adds nothing to the log.
            machine.Update();
            Assert.Equal(new[] { "enter 1", "update 1" }, log);
            Assert.Equal(1, machine.LastState);
            Assert.Equal(2, machine.State);

            var effect = new ActionEffect();
            Assert.Equal(ActionEffect.EState.Idle, effect.State);
            Assert.Equal(0f, effect.DeltaTime);
            // Play returns the effect itself, already Runing. SetOption makes DeltaTime read from
            // the given function.
            Assert.Equal(ActionEffect.EState.Runing, effect.Play().State);
            Assert.Equal(0.5f, effect.SetOption(() => 0.5f).DeltaTime);
        }

        [Fact]
        public void EventBusAndEventTypesReachTheirHandlers()
        {
            var emitter = new EventEmitter();
            var got = new List<object>();
            System.Action<object> handler = got.Add;
            emitter.RegisterEvent("a", handler);
            // The same handler registered twice counts as two entries, so one emit reaches it
            // twice. An event with no handlers, such as "b", is ignored.
            emitter.RegisterEvent("a", handler);
            emitter.EmitEvent("a", 5);
            emitter.EmitEvent("b", 1);
            Assert.Equal(new object[] { 5, 5 }, got);

            int changed = 0;
            var onChange = new OnChangeEventInt();
            onChange.AddListener(x => changed = x);
            onChange.Invoke(7);
            Assert.Equal(7, changed);

            (int, float) pair = default;
            var two = new CommonEvent2<int, float>();
            two.AddListener((i, f) => pair = (i, f));
            two.Invoke(2, 0.5f);
            Assert.Equal((2, 0.5f), pair);
        }

        [Fact]
        public void FindAndGetOrAddComponentWorkOnTheSceneTree()
        {
            var root = new GameObject("root");
            var child = new GameObject("panel");
            child.transform.SetParent(root.transform);
            new GameObject("button").transform.SetParent(child.transform);

            // FindChild follows a slash-separated path below the root, not just a direct child's
            // name.
            Assert.Equal("button", FindUtility.FindChild(root.transform, "panel/button").name);
            Assert.Same(child, FindUtility.FindChildGameObject(root.transform, "panel"));
            var joint = root.GetOrAddComponent<LabFixedJoint>();
            // A second GetOrAddComponent returns the component already there instead of adding
            // another.
            Assert.Same(joint, root.GetOrAddComponent<LabFixedJoint>());
            Assert.True(root.InScene());
            ChargeJobTests.Remove(root.transform);
        }

        [Fact]
        public void AngleAndGeometryMaths()
        {
            float angle = 200f;
            // 200° is brought to -160° by taking off 360.
            CalculateUtility.AngleNormalization(ref angle);
            Assert.Equal(-160f, angle);
            // √(1² + 2² + 2²) = √9 = 3.
            Assert.Equal(3f, CalculateUtility.TwoPointsDistanceIn3D(Vector3.zero, new Vector3(1, 2, 2)));
            // The three points lie in the x-y plane; the expected normal is +z, matching (1,0,0) ×
            // (0,1,0).
            Assert.Equal(new Vector3(0, 0, 1),
                CalculateUtility.Calculate3PointsPlaneNormal(Vector3.zero, new Vector3(1, 0, 0), new Vector3(0, 1, 0)));
            // The point (0,1,0) lies one unit from the x axis, the line through the origin and
            // (1,0,0); the result is compared to five places.
            Assert.Equal(1f, CalculateUtility.DistancePoint2Line(new Vector3(0, 1, 0), Vector3.zero, new Vector3(1, 0, 0)), 5);
        }

        [Fact]
        public void LockedChildrenKeepTheParentsPoseAndAJointFollowsItsTarget()
        {
            var parent = new GameObject("P").AddComponent<LinkRelationParent>();
            var child = new GameObject("C").AddComponent<LinkRelationChild>();
            child.transform.position = new Vector3(1, 0, 0);
            parent.BiuldLinkRelation(child);
            // Locking makes the child keep its parent's pose; the effect is checked only after a
            // frame has run.
            child.SetLock(true);
            parent.transform.Rotate(0, 90, 0);
            Lab.Step();
            // Turning the parent 90° about y carries the child from (1,0,0) to (0,0,-1), since a
            // +90° yaw in Unity maps +x to -z. The child's rotation takes on the same 90°.
            Lab.Near(new Vector3(0, 0, -1), child.transform.position);
            // Quaternion's == allows a small tolerance, so rounding in the rotation does not fail
            // the check.
            Assert.True(Quaternion.Euler(0, 90, 0) == child.transform.rotation);

            var follower = new GameObject("A").AddComponent<LabFixedJoint>();
            // connectedBody holds a GameObject here. After one step the joint's object must sit at
            // its target's position.
            follower.connectedBody = new GameObject("B");
            follower.connectedBody.transform.position = new Vector3(1, 2, 3);
            Lab.Step();
            Lab.Near(new Vector3(1, 2, 3), follower.transform.position);
            ChargeJobTests.Remove(parent, child, follower, follower.connectedBody.transform);
        }

        [Fact]
        public void WireEndRegistryFollowsTheComponentsLife()
        {
            var node = new GameObject("wire end").AddComponent<DaoXianTouMaterial>();
            // Adding the component registers it under its instance id, which is also its Id.
            Assert.Same(node, LabObjectManager.daoXianTouManager.Get(node.GetInstanceID()));
            Assert.Equal(node.GetInstanceID(), node.Id);
            Assert.Equal(MaterialType.DaoXianTou, node.Type);

            // Removing the component takes it out of the registry, so the same id then gives null.
            ChargeJobTests.Remove(node);
            Assert.Null(LabObjectManager.daoXianTouManager.Get(node.GetInstanceID()));
        }
    }
}

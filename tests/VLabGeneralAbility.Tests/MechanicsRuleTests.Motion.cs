/*
 * Drives the lab's motion helpers through short simulated runs and checks their effect on Unity
 * components: animator and legacy-animation speed under the run clock, tracked tweens and their
 * callbacks, spring and mesh deformation, and the ticker's swing. Tests that touch the clock
 * resolve it from the dependency-injection container and put its rate and run state back in a
 * finally block, so a failed assert does not leave a changed clock behind. Each test places its
 * objects at its own x coordinate and removes them at the end through ChargeJobTests.Remove.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Autofac;
using UnityEngine;
using Xunit;

namespace VLabGeneralAbility.Tests
{
    public partial class MechanicsRuleTests
    {
        [Fact]
        public void AnimatorControlAnswersOnlyAfterInitAndFollowsTheRunState()
        {
            var clock = DependencyInjection.Container.Resolve<IRunningStateControl>();
            var go = new GameObject("animated");
            go.transform.position = new Vector3(772, 0, 0);
            Animator animator = go.AddComponent<Animator>();
            var ctrl = go.AddComponent<AnimatorCtrl>();
            // Before Init the control ignores sets and answers with defaults: false for bools and
            // -1 for floats and ints, so the 3 written here is not kept.
            ctrl.SetFloat("x", 3);
            Assert.False(ctrl.GetBool("open"));
            Assert.Equal(-1f, ctrl.GetFloat("x"));
            Assert.Equal(-1, ctrl.GetInt("n"));
            try
            {
                ctrl.Init();
                // Init resets the parameter to 0, and only from here on does SetFloat stick.
                Assert.Equal(0f, ctrl.GetFloat("x"));
                ctrl.SetFloat("x", 3);
                Assert.Equal(3f, ctrl.GetFloat("x"));

                // With virtual time on, the asserts expect a rate of -2 to halve the animator
                // speed to 0.5 and switch it to physics-step updating; Lab.Step lets the control
                // pick up the new rate.
                clock.SpeedRate = -2;
                ctrl.SetUseVirtualtime(true);
                Lab.Step(2);
                Assert.Equal(0.5f, animator.speed);
                Assert.Equal(AnimatorUpdateMode.AnimatePhysics, animator.updateMode);
                // Suspending the run freezes the animator at speed 0 on the next steps.
                clock.RunState = RunningState.RUNNING_STATE_SUSPENDED;
                Lab.Step(2);
                Assert.Equal(0f, animator.speed);

                // Turning virtual time off restores speed 1 and the Normal update mode at once,
                // without a step.
                ctrl.SetUseVirtualtime(false);
                Assert.Equal(1f, animator.speed);
                Assert.Equal(AnimatorUpdateMode.Normal, animator.updateMode);
            }
            finally
            {
                clock.SpeedRate = 1;
                clock.RunState = RunningState.Start;
                ChargeJobTests.Remove(go.transform);
            }
        }

        [Fact]
        public void ClipEventsReachOnlyTheirOwnObjectAndOnlyClipsWithEventsFollowTheRate()
        {
            var clock = DependencyInjection.Container.Resolve<IRunningStateControl>();
            // Close is the same clip under a second name, so the two clips differ only in that
            // Open gets an event below.
            Animation door = MechanicsJobTests.Animated("door", new Vector3(773, 0, 0), "Open");
            door.AddClip(door.GetClip("Open"), "Close");
            var ctrl = door.gameObject.AddComponent<AnimationCtrl>();
            int opened = 0;
            try
            {
                ctrl.Init();
                ctrl.AddEvent("Open", () => opened++, 0.5f);
                ctrl.SetUseVirtualtime(true);
                // At rate -4 only the clip that has an event follows the clock, giving 0.25, while
                // Close keeps speed 1.
                clock.SpeedRate = -4;
                Lab.Step(2);
                Assert.Equal(0.25f, door["Open"].speed);
                Assert.Equal(1f, door["Close"].speed);

                // ClipEvent takes the clip, the time and a transform instance id joined by bars;
                // an id one off from the door's matches nothing, so the callback does not run.
                ctrl.ClipEvent("Open|0.5|" + (door.transform.GetInstanceID() + 1));
                Assert.Equal(0, opened);
                ctrl.ClipEvent("Open|0.5|" + door.transform.GetInstanceID());
                Assert.Equal(1, opened);

                // Suspending the run stops the clip that has an event.
                clock.RunState = RunningState.RUNNING_STATE_SUSPENDED;
                Lab.Step(2);
                Assert.Equal(0f, door["Open"].speed);
            }
            finally
            {
                clock.SpeedRate = 1;
                clock.RunState = RunningState.Start;
                ChargeJobTests.Remove(door);
            }
        }

        [Fact]
        public void TrackedTweensHoldStillInEditAndRunAtTheRateInSimulationUnlessPaused()
        {
            var clock = DependencyInjection.Container.Resolve<IRunningStateControl>();
            var rig = new GameObject("tweenRig");
            rig.transform.position = new Vector3(774, 0, 0);
            GameObject a = ChargeJobTests.Child(rig, "A"), b = ChargeJobTests.Child(rig, "B");
            var tweens = rig.AddComponent<AbilityITween>();
            // Keys and values are parallel lists that become an iTween argument table; the same
            // key list serves both tweens.
            var keys = new ArrayList { "position", "time", "easetype" };
            try
            {
                // In Edit the tweens are held: after ten steps A has barely left 774 and its
                // iTween reports paused.
                clock.RunState = RunningState.Edit;
                tweens.MoveTo("A", keys, new ArrayList { new Vector3(775, 0, 0), 1f, "linear" });
                tweens.MoveTo("B", keys, new ArrayList { new Vector3(774, 1, 0), 1f, "linear" });
                Lab.Step(10);
                Assert.Equal(774.02f, a.transform.position.x, 4);
                Assert.True(a.GetComponent<iTween>().isPaused);

                // B is paused by name before the switch to Simulation, so it stays where Edit left
                // it while A runs.
                tweens.Pause("B");
                clock.RunState = RunningState.Simulation;
                // At rate -2 the asserts expect A's tween time to double from 1 to 2, slowing its
                // motion.
                clock.SpeedRate = -2;
                Lab.Step(10);
                Assert.Equal(2f, a.GetComponent<iTween>().time);
                Assert.Equal(774.11f, a.transform.position.x, 3);
                Assert.Equal(0.02f, b.transform.position.y, 4);

                tweens.Resume("B");
                Lab.Step(5);
                Assert.True(b.transform.position.y > 0.02f);
                // Stop removes A's iTween component, so its position no longer changes on later
                // steps.
                tweens.Stop("A");
                float stoppedAt = a.transform.position.x;
                Lab.Step(5);
                Assert.Equal(stoppedAt, a.transform.position.x);
                Assert.Empty(a.GetComponents<iTween>());
            }
            finally
            {
                clock.SpeedRate = 1;
                clock.RunState = RunningState.Start;
                ChargeJobTests.Remove(rig.transform);
            }
        }

        [Fact]
        public void AColourTweenTintsEveryRendererUnderTheObject()
        {
            var rig = new GameObject("tintRig");
            GameObject a = ChargeJobTests.Child(rig, "A"), b = ChargeJobTests.Child(a, "B");
            var renderers = new[] { a.AddComponent<MeshRenderer>(), b.AddComponent<MeshRenderer>() };
            foreach (var r in renderers) r.material = new Material(Shader.Find("Standard"));
            // ColorTo on A also reaches the MeshRenderer on its child B; after the steps both
            // materials are fully red.
            rig.AddComponent<AbilityITween>().ColorTo(a, new ArrayList { "color", "time" }, new ArrayList { Color.red, 0.1f });
            Lab.Step(10);
            foreach (var r in renderers) Assert.Equal(Color.red, r.material.color);
            ChargeJobTests.Remove(rig.transform);
        }

        [Fact]
        public void TweenCallbacksRunOnceEachAndAStepWithoutATweenIsLogged()
        {
            var rig = new GameObject("tweenRig");
            rig.transform.position = new Vector3(776, 0, 0);
            GameObject a = ChargeJobTests.Child(rig, "A"), b = ChargeJobTests.Child(rig, "B");
            var tweens = rig.AddComponent<AbilityITween>();
            Action done = () => { };
            // GetHashtable replaces an Action under oncomplete with the method name EndNoParamter
            // and puts the object under oncompletetarget, so iTween can call it by name on that
            // object.
            Hashtable table = tweens.GetHashtable(b, new ArrayList { "oncomplete" }, new ArrayList { done });
            Assert.Equal("EndNoParamter", table["oncomplete"]);
            Assert.Same(b, table["oncompletetarget"]);

            var values = new List<float>();
            int ended = 0;
            var keys = new ArrayList { "from", "to", "time", "easetype", "onupdate", "oncomplete" };
            // A linear run from 0 to 10 over 0.1 s; onupdate feeds each value into the list and
            // oncomplete counts completions.
            tweens.ValueTo("A", keys, new ArrayList { 0f, 10, 0.1f, "linear", (Action<float>)values.Add, (Action)(() => ended++) });
            Lab.Step(10);
            // Five updates arrive within the ten steps, the last equal to the target 10, and
            // completion fires exactly once.
            Assert.Equal(5, values.Count);
            Assert.Equal(10f, values[4]);
            Assert.Equal(1, ended);

            using (var log = new LogCapture())
            {
                // MoveUpdate moves A at once without a step, to 776.1 here; it adds no iTween, so
                // the next step logs the No Add Itween error.
                tweens.MoveUpdate("A", new ArrayList { "position", "time" }, new ArrayList { new Vector3(777, 0, 0), 0.2f });
                Assert.Equal(776.1f, a.transform.position.x, 4);
                Lab.Step();
                Assert.True(log.Has(LogType.Error, "No Add Itween"));
            }
            ChargeJobTests.Remove(rig.transform);
        }

        [Fact]
        public void ASpringNeedsItsSkinnedMeshAndClampsThePressure()
        {
            var spring = new GameObject("spring");
            spring.transform.position = new Vector3(777, 0, 0);
            var ability = spring.AddComponent<SpringAbility>();
            using (var log = new LogCapture())
            {
                // Without a SkinnedMeshRenderer, Init only logs an error.
                ability.Init(100, new Vector3(777, 0, 0), new Vector3(777, 1, 0));
                Assert.True(log.Has(LogType.Error, "Spring no find SkinnedMeshRenderer"));
            }
            var skin = spring.AddComponent<SkinnedMeshRenderer>();
            ability.Init(100, new Vector3(777, 0, 0), new Vector3(777, 1, 0));
            // Pressure is clamped to 0..100: 150 gives the full blend weight 100 and puts the
            // spring at the second point, and -5 gives 0 and the first point.
            ability.SetPressureSpring(150);
            Assert.Equal(100f, skin.GetBlendShapeWeight(0));
            Lab.Near(new Vector3(777, 1, 0), spring.transform.position);
            ability.SetPressureSpring(-5);
            Assert.Equal(0f, skin.GetBlendShapeWeight(0));
            Lab.Near(new Vector3(777, 0, 0), spring.transform.position);
            ChargeJobTests.Remove(spring.transform);
        }

        [Fact]
        public void MeshHelpersNeedTheirMeshAndPressesDoNotAddUp()
        {
            var membrane = new GameObject("membrane");
            membrane.transform.position = new Vector3(778, 0, 0);
            MeshFilter filter = membrane.AddComponent<MeshFilter>();
            filter.sharedMesh = new Mesh { vertices = new[] { new Vector3(0, 0.2f, 0), new Vector3(0.5f, 0, 0), new Vector3(1, 0, 0) } };
            var verts = membrane.AddComponent<MeshVertsCtrl>();
            using (var log = new LogCapture())
            {
                // With no mesh bound yet, the getter returns null and both the setter and
                // Init(null) log errors; the two messages differ only in case.
                Assert.Null(verts.GetMeshVertices());
                verts.SetMeshVertices(new[] { Vector3.zero });
                Assert.True(log.Has(LogType.Error, "The Mesh obj is null"));
                verts.Init(null);
                Assert.True(log.Has(LogType.Error, "The Mesh Obj is null"));
            }

            var press = membrane.AddComponent<YaQiangJiCtrl>();
            // Two presses of 0.5 leave vertex 0 at 0.26 rather than adding up, so each press works
            // from the starting vertices; vertex 1 moves only at a press of 1, rising to 0.1.
            press.InitYaQiangJi();
            press.SetPress(0.5f);
            press.SetPress(0.5f);
            Lab.Near(new Vector3(0, 0.26f, 0), filter.mesh.vertices[0]);
            Lab.Near(new Vector3(0.5f, 0, 0), filter.mesh.vertices[1]);
            press.SetPress(1f);
            Lab.Near(new Vector3(0, 0.36f, 0), filter.mesh.vertices[0]);
            Lab.Near(new Vector3(0.5f, 0.1f, 0), filter.mesh.vertices[1]);
            ChargeJobTests.Remove(membrane.transform);
        }

        [Fact]
        public void TheTickerMarksOnlyTheTapeAndAStoppedTickerEndsItsSwing()
        {
            GameObject desk = ChargeJobTests.Box("Desk", new Vector3(779, 0, 0));
            var timer = new GameObject("timer");
            timer.transform.position = new Vector3(779, 1, 0);
            var ticker = timer.AddComponent<DaPointAbility>();
            int begun = 0, ended = 0;
            ticker.SetBegintCallBack(() => begun++);
            ticker.SetEndCallBack(() => ended++);
            // While playing over an object named Desk, the ticker leaves no child mark on it.
            ticker.Init(1f, 0f, 20f, 3);
            ticker.PlayDaPoint(Vector3.zero, Vector3.down);
            Lab.Step(3);
            Assert.Equal(0, desk.transform.childCount);

            // Once stopped, renaming the desk to ZhiDai brings no marks either; the swing reaches
            // 20 degrees on z, then returns to 0, and the begin and end callbacks each run once.
            ticker.StopDaPoint();
            desk.name = "ZhiDai";
            Lab.Step(22);
            Assert.Equal(0, desk.transform.childCount);
            Assert.Equal(20f, timer.transform.localEulerAngles.z, 2);
            Lab.Step(30);
            Assert.Equal(0f, timer.transform.localEulerAngles.z, 2);
            Assert.Equal((1, 1), (begun, ended));
            ChargeJobTests.Remove(desk.transform, timer.transform);
        }
    }
}

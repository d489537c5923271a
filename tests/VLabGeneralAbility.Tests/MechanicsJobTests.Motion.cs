/*
 * Checks time-dependent lab components by stepping frames: a legacy clip and a tween that follow
 * the shared running state and speed, a spring that squeezes and springs back, a membrane mesh
 * that bulges under pressure, and a ticker timer that stamps dots on a tape. The running-state
 * control is resolved from the shared container, so the first test changes its speed and state
 * inside try and restores them in finally, leaving them right for the tests that follow. Each test
 * builds its rig at its own x position and removes it at the end.
 */
using System;
using System.Collections;
using Autofac;
using UnityEngine;
using Xunit;

namespace VLabGeneralAbility.Tests
{
    public partial class MechanicsJobTests
    {
        /// <summary>An object with a legacy Animation holding a one-second clip of that name that turns it 90° about y.</summary>
        internal static Animation Animated(string name, Vector3 position, string clipName)
        {
            var go = new GameObject(name);
            go.transform.position = position;
            // The curve runs from 0 to 90 over one second, and it is bound to localEulerAngles.y
            // of the object's own transform through the empty path.
            var curve = new AnimationCurve();
            curve.AddKey(0f, 0f);
            curve.AddKey(1f, 90f);
            // Legacy is set because the legacy Animation component plays only legacy clips.
            var clip = new AnimationClip { legacy = true };
            clip.SetCurve("", typeof(Transform), "localEulerAngles.y", curve);
            var anim = go.AddComponent<Animation>();
            anim.AddClip(clip, clipName);
            return anim;
        }

        [Fact]
        public void TweensAndClipsRunAtTheLabsSpeed()
        {
            // The clock is shared, so the finally block puts speed back to 1 and state back to
            // Start, whichever assertion fails.
            var clock = DependencyInjection.Container.Resolve<IRunningStateControl>();
            var rig = new GameObject("tweenRig");
            rig.transform.position = new Vector3(760, 0, 0);
            GameObject child = ChargeJobTests.Child(rig, "Child");
            var tweens = rig.AddComponent<AbilityITween>();
            Animation door = Animated("door", new Vector3(762, 0, 0), "Open");
            var doorCtrl = door.gameObject.AddComponent<AnimationCtrl>();
            bool arrived = false, opened = false;
            try
            {
                clock.RunState = RunningState.Simulation;
                // Speed 2 is expected to show up as the clip's playback speed.
                clock.SpeedRate = 2;
                doorCtrl.Init();
                // The Open event sits at 0.5 of the one-second clip, half way through; it must
                // fire after 15 steps but not after 10.
                doorCtrl.AddEvent("Open", () => opened = true, 0.5f);
                doorCtrl.SetUseVirtualtime(true);
                doorCtrl.Play("Open");
                // MoveTo addresses the child by name and takes parallel key and value lists; the
                // oncomplete action is checked later through arrived.
                tweens.MoveTo("Child", new ArrayList { "position", "time", "easetype", "oncomplete" },
                    new ArrayList { new Vector3(761, 0, 0), 2f, "linear", (Action)(() => arrived = true) });

                Lab.Step(10);
                Assert.Equal(2f, door["Open"].speed);
                Assert.False(opened);
                Lab.Step(5);
                Assert.True(opened);
                // By the time the event fires, the door has turned past 45°, half of the clip's
                // 90°.
                Assert.True(door.transform.localEulerAngles.y > 45f);

                Lab.Step(10);
                // After 20 steps the linear tween is half way from x 760 to 761, and 25 more steps
                // finish it and run its callback.
                Assert.Equal(760.5f, child.transform.position.x, 3);
                Assert.False(arrived);
                Lab.Step(25);
                Assert.True(arrived);
                Lab.Near(new Vector3(761, 0, 0), child.transform.position);

                // A tween the rig does not follow keeps its callback when a followed one ends.
                bool tinted = false;
                // ColorTo is handed the object itself while MoveTo gets the child's name. tinted
                // shows the 0.5 s colour callback still runs after the 0.1 s move ends first.
                tweens.ColorTo(child, new ArrayList { "color", "time", "oncomplete" }, new ArrayList { Color.red, 0.5f, (Action)(() => tinted = true) });
                tweens.MoveTo("Child", new ArrayList { "position", "time" }, new ArrayList { new Vector3(760, 0, 0), 0.1f });
                Lab.Step(30);
                Assert.True(tinted);

                // Suspending sets the clip's speed to 0 by the next step, and going back to
                // Simulation restores speed 2.
                clock.RunState = RunningState.RUNNING_STATE_SUSPENDED;
                Lab.Step();
                Assert.Equal(0f, door["Open"].speed);
                clock.RunState = RunningState.Simulation;
                Lab.Step();
                Assert.Equal(2f, door["Open"].speed);
            }
            finally
            {
                clock.SpeedRate = 1;
                clock.RunState = RunningState.Start;
                ChargeJobTests.Remove(rig.transform, door);
            }
        }

        [Fact]
        public void SpringSqueezesAndSpringsBackAndTheMembraneBulgesUnderPressure()
        {
            var rig = new GameObject("springRig");
            rig.transform.position = new Vector3(765, 0, 0);
            GameObject spring = ChargeJobTests.Child(rig, "spring");
            var skin = spring.AddComponent<SkinnedMeshRenderer>();
            var ability = spring.AddComponent<SpringAbility>();
            // Init is given 100 and a path from zero to (0, 1, 0). Squeezing by 50 sets blend
            // shape 0 to 50 and moves the spring half way along that path, to y 0.5.
            ability.Init(100, Vector3.zero, new Vector3(0, 1, 0));
            ability.SetPressureSpring(50);
            Assert.Equal(50f, skin.GetBlendShapeWeight(0));
            Lab.Near(new Vector3(0, 0.5f, 0), spring.transform.localPosition);

            // The release springs back over frames. The spring is part way back after 10 steps and
            // fully back after 26, at weight 0 and its start position, with no iTween left on the
            // object.
            ability.SetReleaseSpring();
            Lab.Step(10);
            Assert.NotEqual(50f, skin.GetBlendShapeWeight(0));
            Lab.Step(16);
            Assert.Equal(0f, skin.GetBlendShapeWeight(0));
            Lab.Near(Vector3.zero, spring.transform.localPosition);
            Assert.Empty(spring.GetComponents<iTween>());

            var membrane = new GameObject("membrane");
            membrane.transform.position = new Vector3(767, 0, 0);
            MeshFilter filter = membrane.AddComponent<MeshFilter>();
            filter.sharedMesh = new Mesh { vertices = new[] { new Vector3(0, 0.2f, 0), new Vector3(1, 0, 0) } };
            // The membrane mesh has one raised vertex at y 0.2 and one flat vertex at x 1.
            // Pressing at 0.5 is expected to lift the raised vertex to 0.26 and leave the flat one
            // in place.
            var press = membrane.AddComponent<YaQiangJiCtrl>();
            press.InitYaQiangJi();
            press.SetPress(0.5f);
            Lab.Near(new Vector3(0, 0.26f, 0), filter.mesh.vertices[0]);
            Lab.Near(new Vector3(1, 0, 0), filter.mesh.vertices[1]);

            var verts = membrane.AddComponent<MeshVertsCtrl>();
            verts.Init(membrane);
            // Edits to the returned array do not reach the mesh until SetMeshVertices, which also
            // updates the bounds so their max x becomes 2.
            Vector3[] copy = verts.GetMeshVertices();
            copy[1] = new Vector3(2, 0, 0);
            Lab.Near(new Vector3(1, 0, 0), filter.mesh.vertices[1]);
            verts.SetMeshVertices(copy);
            Lab.Near(new Vector3(2, 0, 0), filter.mesh.vertices[1]);
            Assert.Equal(2f, filter.mesh.bounds.max.x);
            ChargeJobTests.Remove(rig.transform, membrane.transform);
        }

        [Fact]
        public void TickerTimerStampsADotWhereverTheTapeHasNone()
        {
            // The tape is a thin box 0.02 high, centred at y 0, so its top surface is at y 0.01,
            // where the dots are expected.
            GameObject tape = ChargeJobTests.Box("ZhiDai", new Vector3(770, 0, 0));
            tape.GetComponent<BoxCollider>().size = new Vector3(4, 0.02f, 1);
            var timer = new GameObject("timer");
            timer.transform.position = new Vector3(770, 1, 0);
            var ticker = timer.AddComponent<DaPointAbility>();
            ticker.Init(1f, 0f, 20f, 3);
            // PlayDaPoint casts downward from the timer onto the tape, and each stamp becomes a
            // MoDian child of the tape.
            ticker.PlayDaPoint(Vector3.zero, Vector3.down);

            // Two steps give the first dot right under the timer. Twenty-three more add none at
            // the same spot, while the timer swings to 20° about z.
            Lab.Step(2);
            Assert.Equal(1, tape.transform.childCount);
            Transform dot = tape.transform.GetChild(0);
            Assert.Equal("MoDian", dot.name);
            Lab.Near(new Vector3(770, 0.01f, 0), dot.position);
            Lab.Step(23);
            Assert.Equal(1, tape.transform.childCount);
            Assert.Equal(20f, timer.transform.localEulerAngles.z, 2);

            // Moving the tape one unit along x leaves no dot under the timer, so the next step
            // stamps a second one at the same world point.
            tape.transform.position += Vector3.right;
            Lab.Step();
            Assert.Equal(2, tape.transform.childCount);
            Lab.Near(new Vector3(770, 0.01f, 0), tape.transform.GetChild(1).position);
            ChargeJobTests.Remove(tape.transform, timer.transform);
        }
    }
}

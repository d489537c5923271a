/*
 * Builds a tracked object, a raycast target and a breakable part in code, then checks trail
 * drawing, ray and view picking, and break and repair through frames, the lab's settings store and
 * UI messages. The trail test changes a shared trajectory setting, so it puts that setting back in
 * a finally block.
 */
using System.Linq;
using Autofac;
using RalvoRo.LabEvent;
using RalvoRo.LabFramework;
using UnityEngine;
using VLabGeneralAbility.ViewInteraction;
using Xunit;

namespace VLabGeneralAbility.Tests
{
    /// <summary>One test a job of mechanics and interaction (A6), through the player loop, the lab's container and files.</summary>
    public partial class MechanicsJobTests
    {
        /// <summary>A tracked object with its ball and the ghost template, set up as a lab scene does.</summary>
        internal static PathTrackCtrl Tracked(string name, Vector3 position)
        {
            // The ball is the part whose moves are recorded. BallClone is left inactive as the
            // template that ghosts are copied from, named "BallClone(Clone)" below, and InitPath
            // is given both child names.
            var go = new GameObject(name);
            go.transform.position = position;
            ChargeJobTests.Child(go, "Ball");
            ChargeJobTests.Child(go, "BallClone").SetActive(false);
            var track = go.AddComponent<PathTrackCtrl>();
            track.InitPath("Ball", "BallClone");
            return track;
        }

        [Fact]
        public void AMovingObjectLeavesATrailAsALineOrAsGhosts()
        {
            // Type 1 draws the trail as a line; the second half of the test switches to type 0,
            // which shows ghosts.
            Lab.Settings.SetValue("TrajactoryType", 1);
            try
            {
                PathTrackCtrl track = Tracked("trail", new Vector3(800, 0, 0));
                track.SetCurrentActive();
                track.StartDrawTrack();
                Transform ball = track.transform.Find("Ball");
                // Ten steps, each moving the ball 0.1 to the right, record ten points, the last at
                // 800 + 10 × 0.1 = 801.
                for (int i = 0; i < 10; i++)
                {
                    ball.position += Vector3.right * 0.1f;
                    Lab.Step();
                }
                track.StopDrawTrack();
                Assert.Equal(1, track.CurrentRL);

                // Takes the first line under PathTrackManager that holds points, skipping any
                // empty renderers.
                LineRenderer line = GameObject.Find("PathTrackManager").transform.GetComponentsInChildren<LineRenderer>()
                    .First(l => l.positionCount > 0);
                Assert.Equal(10, line.positionCount);
                Assert.Equal(801f, line.GetPosition(9).x, 3);

                Lab.Settings.SetValue("TrajactoryType", 0);
                // After the type changes, the ShowMotionTrail message hides the line and lays out
                // ghosts under the lab's root; three are expected, the last at x 801.
                LabMsg.SendUI("ShowMotionTrail", null);
                Assert.False(line.enabled);
                Transform root = DependencyInjection.Container.Resolve<IVLabCommon>().RootTransform;
                GameObject[] ghosts = root.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).Where(g => g.name == "BallClone(Clone)").ToArray();
                Assert.Equal(3, ghosts.Length);
                Assert.Equal(801f, ghosts[2].transform.position.x, 3);
                ChargeJobTests.Remove(track);
            }
            finally
            {
                Lab.Settings.SetValue("TrajactoryType", 0);
            }
        }

        [Fact]
        public void ARayReportsTheObjectsItHitsAndTheViewPicksEntities()
        {
            // The target is on layer 8 and carries RaycastInfo with id 5; the rule tests show that
            // a hit missing either one is not reported.
            GameObject target = ChargeJobTests.Box("target", new Vector3(810, 0, 5));
            target.layer = 8;
            var info = target.AddComponent<RaycastInfo>();
            info.Init(5, "x");
            Vector3 told = Vector3.zero;
            info.SetRaycastInfoCallback((id, path, point) => told = point);
            var inspection = new GameObject("inspector").AddComponent<RaycastInspection>();
            int seen = 0;
            inspection.SetInspectionAction((id, path, point) => seen = id);
            // A 10-unit ray along +z from z 0, with mask 1 << 8, should report id 5 and a hit
            // point on the box's near face at z 4.5.
            inspection.RaycastTest(new Vector3(810, 0, 0), Vector3.forward, 10, 1 << 8);
            Assert.Equal(5, seen);
            Lab.Near(new Vector3(810, 0, 4.5f), told);

            var entity = new GameObject("entity").AddComponent<InteractionObj>();
            entity.Create(42);
            // Once parented under an InteractionObj created with 42, the target is picked by a
            // view ray from the camera through the screen centre, while a tag filter of Nope
            // matches nothing.
            target.transform.SetParent(entity.transform, true);
            var eye = Lab.MainCamera(new Vector3(810, 0, -1));
            Input.mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
            Assert.Equal(new ulong[] { 42 }, ViewInteraction.ViewInteraction.ViewRayInteraction(Camera.main, 100));
            Assert.Empty(ViewInteraction.ViewInteraction.ViewRayInteraction(Camera.main, 100, "Nope"));
            ChargeJobTests.Remove(entity, inspection, eye);
        }

        [Fact]
        public void ACircuitPartBreaksDownWithSmokeAndIsRepaired()
        {
            var part = new GameObject("part").AddComponent<BreakDownAbility>();
            part.transform.position = new Vector3(820, 0, 0);
            BreakDownState told = BreakDownState.BreakDown;
            part.InitParams(state => told = state, 0.1f);
            // InitParams creates the smoke child, and it starts hidden.
            Transform smoke = part.transform.Find("EffCircuitSmoke(Clone)");
            Assert.False(smoke.gameObject.activeSelf);

            // With a 0.1 s delay, Break leaves the status Normal at first. After six steps, 0.12
            // s, the part reports BreakDown through the callback, shows smoke and plays burnOut.
            part.Break(true);
            Assert.Equal(BreakDownState.Normal, part.Status);
            Lab.Step(6);
            Assert.Equal(BreakDownState.BreakDown, part.Status);
            Assert.Equal(BreakDownState.BreakDown, told);
            Assert.True(smoke.gameObject.activeSelf);
            Assert.Contains(SoundResourcesAPI.GetInstance().sfxSources, s => s.isPlaying && s.clip.name == "burnOut");

            // Recovery reports Normal through the callback, hides the smoke and plays xiu_fu.
            part.Recovery(true);
            Assert.Equal(BreakDownState.Normal, told);
            Assert.False(smoke.gameObject.activeSelf);
            Assert.Contains(SoundResourcesAPI.GetInstance().sfxSources, s => s.isPlaying && s.clip.name == "xiu_fu");
            ChargeJobTests.Remove(part);
        }
    }
}

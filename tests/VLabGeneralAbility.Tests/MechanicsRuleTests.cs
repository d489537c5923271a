/*
 * Tests the edge rules of trails, pickers and breakdown: bad trail settings and the limit on how
 * many trails are active, the filters that keep rays and view pickers from reporting the wrong
 * objects, and the timing and sound rules of breaking and repair. Settings changed here are set
 * back to 0 or true before the test ends.
 */
using System.Linq;
using UnityEngine;
using VLabGeneralAbility.ViewInteraction;
using Xunit;

namespace VLabGeneralAbility.Tests
{
    /// <summary>The rules, branches and error paths that the mechanics and interaction jobs (A6) rest on.</summary>
    public partial class MechanicsRuleTests
    {
        [Fact]
        public void TrailsRefuseBadSettingsAndOnlyThreeRecordAtOnce()
        {
            // Four trails are made, one more than can be active at once.
            PathTrackCtrl[] tracks = Enumerable.Range(0, 4).Select(i => MechanicsJobTests.Tracked("trail" + i, new Vector3(802, i, 0))).ToArray();
            using (var log = new LogCapture())
            {
                // A width of 0 is refused with an error. Colour type 9 and trajectory type 7 are
                // each reported once ShowMotionTrail is sent.
                tracks[0].SetLineWidth(0);
                Assert.True(log.Has(LogType.Error, "轨迹线宽度参数错误，不能小于等于0"));
                Lab.Settings.SetValue("TrajactoryColorType", 9);
                Lab.Settings.SetValue("TrajactoryType", 7);
                RalvoRo.LabEvent.LabMsg.SendUI("ShowMotionTrail", null);
                Assert.True(log.Has(LogType.Error, "invalid color type"));
                Assert.True(log.Has(LogType.Error, "invalid TrajactoryType"));
            }
            Lab.Settings.SetValue("TrajactoryColorType", 0);
            Lab.Settings.SetValue("TrajactoryType", 0);

            // Activating all four in order leaves the first inactive while the second and fourth
            // stay active.
            foreach (PathTrackCtrl track in tracks) track.SetCurrentActive();
            Assert.True(tracks[3]._activeStatus && tracks[1]._activeStatus);
            Assert.False(tracks[0]._activeStatus);

            tracks[3].StartDrawTrack();
            // Turning YunDongGuiJi off deactivates the trail that is drawing, and a trail started
            // and stopped while it is off records nothing.
            Lab.Settings.SetValue("YunDongGuiJi", false);
            Assert.False(tracks[3]._activeStatus);
            tracks[2].StartDrawTrack();
            tracks[2].StopDrawTrack();
            Assert.Equal(0, tracks[2].CurrentRL);
            Lab.Settings.SetValue("YunDongGuiJi", true);
            ChargeJobTests.Remove(tracks);
        }

        [Fact]
        public void PickersSkipHitsWithoutInfoOtherLayersAndOtherTags()
        {
            // bare is on layer 8 but has no RaycastInfo; other has RaycastInfo but stays on the
            // default layer, so the layer-8 ray reports neither.
            GameObject bare = ChargeJobTests.Box("bare", new Vector3(812, 0, 3));
            bare.layer = 8;
            GameObject other = ChargeJobTests.Box("other", new Vector3(812, 0, 6));
            other.AddComponent<RaycastInfo>().Init(6, "y");
            var inspection = new GameObject("inspector").AddComponent<RaycastInspection>();
            int reports = 0;
            inspection.SetInspectionAction((id, path, point) => reports++);
            inspection.RaycastTest(new Vector3(812, 0, 0), Vector3.forward, 10, 1 << 8);
            Assert.Equal(0, reports);

            var entity = new GameObject("entity").AddComponent<InteractionObj>();
            entity.Create(7);
            other.transform.SetParent(entity.transform, true);
            // Once under an InteractionObj with id 7 and tagged, other is found by the sphere pick
            // with that tag and by the box pick with no tag, while a wrong tag finds nothing.
            other.tag = "GeneralAbilityContant";
            var eye = Lab.MainCamera(new Vector3(812, 0, -1));
            Input.mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
            Assert.Equal(new ulong[] { 7 }, ViewInteraction.ViewInteraction.ViewSphereInteraction(Camera.main, eye.transform, Vector3.zero, 0.1f, 20, "GeneralAbilityContant"));
            Assert.Equal(new ulong[] { 7 }, ViewInteraction.ViewInteraction.ViewBoxInteraction(Camera.main, eye.transform, Vector3.zero, Vector3.one * 0.05f, Quaternion.identity, 20));
            Assert.Empty(ViewInteraction.ViewInteraction.ViewSphereInteraction(Camera.main, eye.transform, Vector3.zero, 0.1f, 20, "Nope"));
            ChargeJobTests.Remove(entity, inspection, eye, bare.transform);
        }

        [Fact]
        public void ABreakWaitsOutItsDelayFromTheLastCallAndARepairIsSilentUnlessItWasBroken()
        {
            var part = new GameObject("part").AddComponent<BreakDownAbility>();
            // A 0.1 s delay with no callback; a repair while the part is Normal plays no xiu_fu
            // sound.
            part.InitParams(null, 0.1f);
            int repairs = ElectricityJobTests.SoundsPlaying("xiu_fu");
            part.Recovery(true);
            Assert.Equal(repairs, ElectricityJobTests.SoundsPlaying("xiu_fu"));

            // The second Break, 0.06 s after the first, restarts the wait. At 0.12 s after the
            // first call the part is still Normal, and it breaks 0.12 s after the second.
            part.Break();
            Lab.Step(3);
            part.Break();
            Lab.Step(3);
            Assert.Equal(BreakDownState.Normal, part.Status);
            Lab.Step(3);
            Assert.Equal(BreakDownState.BreakDown, part.Status);

            // With a Recovery after the Break, the part is expected to be Normal after 10 steps,
            // 0.2 s, well past the 0.1 s delay.
            part.Recovery();
            part.Break();
            part.Recovery();
            Lab.Step(10);
            Assert.Equal(BreakDownState.Normal, part.Status);
            ChargeJobTests.Remove(part);
        }
    }
}

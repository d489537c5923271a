/*
 * Checks how wire ends attach to terminal posts, how posts show hover, guide and link feedback,
 * how the post's nut moves, and how line and string components guard against bad calls. Posts and
 * wire ends are built with TerminalPost and WireEnd, and their state is read through
 * mConnectPoint.mDaoXianTouList, GetCurrentLeapState and LinkEffect. Vibrating strings come from
 * VibratingString, and their expected hand offsets come from the Wave helper. These helpers are
 * imported from ElectricityJobTests with using static, and time advances only through Lab.Step.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static VLabGeneralAbility.Tests.ElectricityJobTests;

namespace VLabGeneralAbility.Tests
{
    public partial class ElectricityRuleTests
    {
        /// <summary>
        /// A null target or the post object itself returns false and leaves the existing link in
        /// place. A connect point that is not usable, or a post with IsConnectEnable off, is passed
        /// to the fail callback instead.
        /// </summary>
        [Fact]
        public void AWireEndIgnoresWhatIsNoPostAndIsRefusedByPostsThatCannotLink()
        {
            JieXianZhu post = TerminalPost("post", new Vector3(400, 0, 0));
            DaoXianTou end = WireEnd(new Vector3(400, 1, 0));
            var released = new List<DaoXianConnectPoint>();
            var refused = new List<DaoXianConnectPoint>();
            end.SetUnAbsorbCallback((wire, p) => released.Add(p));
            end.SetAbsorbFailCallback((wire, p) => refused.Add(p));
            // The wire end must first be linked to the post's connect point so the later refusals
            // can be checked against an existing link.
            Assert.True(end.DirectAbsorb(post.mConnectPoint.gameObject));

            Assert.False(end.DirectAbsorb(null));
            Assert.False(end.DirectAbsorb(post.gameObject));
            // The failed absorbs left the link untouched: the post still lists the end's instance
            // id and the release callback has not fired.
            Assert.Equal(new[] { end.GetInstanceID() }, post.mConnectPoint.mDaoXianTouList);
            Assert.Empty(released);

            var loose = ChargeJobTests.Child(post.gameObject, "loose").AddComponent<DaoXianConnectPoint>();
            Assert.False(end.DirectAbsorb(loose.gameObject));
            // A connect point under the post that is not its own connect point is refused and
            // handed to the fail callback.
            Assert.Equal(new[] { loose }, refused);
            Assert.Empty(loose.mDaoXianTouList);
            // After that refused absorb, the end no longer appears in the post's list.
            Assert.Empty(post.mConnectPoint.mDaoXianTouList);

            post.IsConnectEnable = false;
            Assert.False(end.DirectAbsorb(post.mConnectPoint.gameObject));
            // The fail callback collects refusals in order: the loose point first, then the
            // disabled post.
            Assert.Equal(new[] { loose, post.mConnectPoint }, refused);
            Assert.Empty(post.mConnectPoint.mDaoXianTouList);
            Lab.Step();
            // A refused end is not pulled to the post and stays at (400, 1, 0).
            Lab.Near(new Vector3(400, 1, 0), end.transform.position);
            ChargeJobTests.Remove(end, post);
        }

        /// <summary>
        /// Only the nearest post within the guide radius gets GuideLink. Other posts within the
        /// hover radius show CanLink, and posts beyond it show None. StopDetect links the end to
        /// the guided post, and hover marks clear within six steps after detection stops.
        /// </summary>
        [Fact]
        public void ADraggedEndGuidesOnlyToTheNearestPostInRangeAndHoverLapsesWhenItLeaves()
        {
            Camera eye = Lab.MainCamera(new Vector3(420, 0, -10));
            // 10 units in front of the camera, 1 unit is 93.5 pixels: guide within 50, hover within 150.
            JieXianZhu upper = TerminalPost("upper", new Vector3(420, 0.2f, 0));
            JieXianZhu lower = TerminalPost("lower", new Vector3(420, -0.4f, 0));
            JieXianZhu beside = TerminalPost("beside", new Vector3(421, 0, 0));
            JieXianZhu away = TerminalPost("away", new Vector3(422, 0, 0));
            DaoXianTou end = WireEnd(new Vector3(420, 0, 0));

            end.StartDetect();
            Lab.Step();
            // Distance trace at 93.5 px per unit: upper is 0.2 away (18.7 px), lower 0.4 (37.4
            // px), beside 1 (93.5 px) and away 2 (187 px). Only upper is nearest within 50 px, so
            // it alone guides; lower and beside hover, and away is out of range.
            Assert.Equal(LeapFeedbackState.GuideLink, upper.GetCurrentLeapState());
            Assert.Equal(LeapFeedbackState.CanLink, lower.GetCurrentLeapState());
            Assert.Equal(LeapFeedbackState.CanLink, beside.GetCurrentLeapState());
            Assert.Equal(LeapFeedbackState.None, away.GetCurrentLeapState());

            end.transform.position = new Vector3(420, -0.3f, 0);
            Lab.Step();
            // At y -0.3, lower is 0.1 away (9.35 px) and upper is 0.5 away (46.75 px). Both are
            // within 50 px, but the nearer one, lower, now guides.
            Assert.Equal(LeapFeedbackState.GuideLink, lower.GetCurrentLeapState());
            end.StopDetect();
            Assert.Empty(upper.mConnectPoint.mDaoXianTouList);
            Assert.Equal(new[] { end.GetInstanceID() }, lower.mConnectPoint.mDaoXianTouList);

            Lab.Step(6);
            // Beside is still about 1.04 units (about 98 px) away, yet its hover state has lapsed
            // six steps after StopDetect.
            Assert.Equal(LeapFeedbackState.None, beside.GetCurrentLeapState());
            Assert.False(LinkEffect(beside, "canLink").activeSelf);
            ChargeJobTests.Remove(end, upper, lower, beside, away, eye);
        }

        /// <summary>
        /// Hover toggles CanLink only while the post has no link. Once a wire is attached, the post
        /// shows HaveLink regardless of hover or a forced CanLink. SetLeapCanNotLink shows its mark
        /// for between 99 and 101 steps and then leaves the state at None.
        /// </summary>
        [Fact]
        public void ALinkedPostIgnoresHoverAndABlockedLinkShowsForTwoSeconds()
        {
            JieXianZhu post = TerminalPost("post", new Vector3(430, 0, 0));
            post.CircuitLeapSetCanLink(true);
            Assert.Equal(LeapFeedbackState.CanLink, post.GetCurrentLeapState());
            Assert.True(LinkEffect(post, "canLink").activeSelf);
            post.CircuitLeapSetCanLink(false);
            Assert.Equal(LeapFeedbackState.None, post.GetCurrentLeapState());

            post.mConnectPoint.AdsorbDaoXianTou(7);
            // Eleven steps are taken before HaveLink is expected after the attach.
            Lab.Step(11);
            Assert.Equal(LeapFeedbackState.HaveLink, post.GetCurrentLeapState());
            post.CircuitLeapSetCanLink(true);
            post.CircuitLeapSetCanLink(false);
            Assert.Equal(LeapFeedbackState.HaveLink, post.GetCurrentLeapState());
            post.CircuitLeapFeedBackState(LeapFeedbackState.CanLink);
            // Forcing CanLink on a linked post leaves the canLink effect hidden and the haveLink
            // effect shown.
            Assert.False(LinkEffect(post, "canLink").activeSelf);
            Assert.True(LinkEffect(post, "haveLink").activeSelf);

            post.SetLeapCanNotLink();
            Assert.True(LinkEffect(post, "canNotLink").activeSelf);
            // The canNotLink effect is still visible after 99 steps and gone after 101.
            Lab.Step(99);
            Assert.True(LinkEffect(post, "canNotLink").activeSelf);
            Lab.Step(2);
            Assert.False(LinkEffect(post, "canNotLink").activeSelf);
            // The state afterwards is None, even though wire id 7 was never detached.
            Assert.Equal(LeapFeedbackState.None, post.GetCurrentLeapState());
            ChargeJobTests.Remove(post);
        }

        /// <summary>
        /// The nut is lowered by 0.0015 from its raised height of 0.01 while any wire remains
        /// attached and rises only when the last one leaves. DoNutRise(false) lowers it at once
        /// with no step. Init with a nut path that does not exist logs an error.
        /// </summary>
        [Fact]
        public void TheNutStaysDownUntilTheLastWireLeavesAndAMissingNutLogs()
        {
            JieXianZhu post = TerminalPost("post", new Vector3(440, 0, 0));
            Transform nut = post.transform.Find("XuanNiu");
            DaoXianConnectPoint point = post.mConnectPoint;
            point.AdsorbDaoXianTou(7);
            point.AdsorbDaoXianTou(8);
            point.DisAbsorbDaoXianTou(7);
            Lab.Step(15);
            Assert.False(post.isRisen);
            // One of the two wires is still attached, so the nut stays at 0.01 - 0.0015 = 0.0085.
            Assert.Equal(0.01f - 0.0015f, nut.localPosition.y, 1e-6f);
            point.DisAbsorbDaoXianTou(8);
            Lab.Step(15);
            Assert.True(post.isRisen);
            Assert.Equal(0.01f, nut.localPosition.y, 1e-6f);
            post.DoNutRise(false);
            // DoNutRise(false) takes effect without a Lab.Step.
            Assert.Equal(0.01f - 0.0015f, nut.localPosition.y, 1e-6f);

            var bare = new GameObject("bare");
            bare.transform.position = new Vector3(440, 1, 0);
            var barePoint = ChargeJobTests.Child(bare, "ConnectPoint").AddComponent<DaoXianConnectPoint>();
            using (var log = new LogCapture())
            {
                // The second argument names a child the bare object lacks, which triggers the
                // logged error.
                bare.AddComponent<JieXianZhu>().Init(barePoint, "Missing", "TongSi", 0);
                Assert.True(log.Has(LogType.Error, "设置导线接线柱脚本 [NDCircuitLeap]，找不到螺母或者铜丝的位置。"));
            }
            ChargeJobTests.Remove(post, bare.transform);
        }

        /// <summary>
        /// LineRenderComp ignores positions and widths set before InitLine and adds no LineRenderer
        /// until then. After InitLine, out-of-range indices are ignored. A LineConnector whose tail
        /// becomes null raises no exception and keeps its last drawn positions.
        /// </summary>
        [Fact]
        public void LineCallsBeforeInitOrOutOfRangeAreIgnoredAndALineWithoutAnEndStays()
        {
            var path = new GameObject("path").AddComponent<LineRenderComp>();
            path.SetPositions(new[] { Vector3.one });
            path.SetPosition(0, Vector3.one);
            path.SetWidth(1, 1);
            Assert.Null(path.GetComponent<LineRenderer>());

            path.InitLine(0.1f, 0.1f, true);
            LineRenderer line = path.GetComponent<LineRenderer>();
            path.SetPositions(new[] { new Vector3(460, 1, 0), new Vector3(461, 1, 0) });
            // Index 7 exceeds the two positions and -1 is negative; both are dropped, and the
            // count stays 2.
            path.SetPosition(7, Vector3.one);
            path.SetPosition(-1, Vector3.one);
            Assert.Equal(2, line.positionCount);
            Lab.Near(new Vector3(460, 1, 0), line.GetPosition(0));
            Lab.Near(new Vector3(461, 1, 0), line.GetPosition(1));

            var connector = new GameObject("connector").AddComponent<LineConnector>();
            connector.head = new GameObject("head");
            connector.head.transform.position = new Vector3(460, 2, 0);
            connector.tail = new GameObject("tail");
            connector.tail.transform.position = new Vector3(461, 2, 0);
            Lab.Step();
            // The tail is cleared after one drawn step, and the head is then moved to check
            // whether the line follows.
            connector.tail = null;
            connector.head.transform.position = new Vector3(465, 2, 0);
            using (var log = new LogCapture())
            {
                Lab.Step();
                Assert.DoesNotContain(log.Entries, e => e.type == LogType.Exception);
            }
            LineRenderer wire = connector.GetComponent<LineRenderer>();
            // The line still holds the head's earlier x of 460, not 465, so the missing tail stops
            // any redraw.
            Lab.Near(new Vector3(460, 2, 0), wire.GetPosition(0));
            Lab.Near(new Vector3(461, 2, 0), wire.GetPosition(1));
            ChargeJobTests.Remove(path, connector, connector.head.transform);
        }

        /// <summary>
        /// Invalid init axes and shock parameters only log errors. A string started after being
        /// refused keeps its rest vertices, and changing the shock while the string is running is
        /// refused with an error.
        /// </summary>
        [Fact]
        public void StringSettingsOutOfRangeOnlyLogAndAddNoWave()
        {
            var bare = new GameObject("bare").AddComponent<LongLineAbility>();
            LongLineAbility rope = VibratingString(new Vector3(490, 0, 0));
            using (var log = new LogCapture())
            {
                bare.Init("y", 1);
                rope.Init("w", 1);
                // A component with no mesh and a string given the axis "w" both log the same init
                // error, giving a count of 2.
                Assert.Equal(2, log.Entries.FindAll(e => e.text == "LongLineAbility error : MeshFilter Component is no or lineDict is not x ,y, z").Count);
                rope.Init("Y", 1);
                // The last argument, 0, triggers the wave-speed error.
                rope.SetHandOfLineShock(0, 5, 0, false, 0f);
                Assert.True(log.Has(LogType.Error, "绳子的速度要大于0"));
                // A negative second argument and a third argument of 2 each log the same shock
                // error.
                rope.SetHandOfLineShock(0, -1, 0);
                rope.SetHandOfLineShock(1, 5, 2);
                Assert.Equal(2, log.Entries.FindAll(e => e.text == "振幅要大于等于0或者手的方向不是0或者1").Count);
            }
            Vector3[] rest = rope.filer.mesh.vertices;
            rope.StartZhenDong();
            Lab.Step(10);
            // None of the refused shocks added a wave, so ten running steps leave every vertex
            // unchanged.
            Assert.Equal(rest, rope.filer.mesh.vertices);
            using (var log = new LogCapture())
            {
                rope.SetHandOfLineShock(0, 5, 0);
                Assert.True(log.Has(LogType.Error, "绳子在运动不能切换"));
            }
            rope.StopZhenDong();
            ChargeJobTests.Remove(bare, rope);
        }

        /// <summary>
        /// Init mode 1 moves hand 0 across the string in x, while mode 2 moves it lengthwise in y.
        /// Both follow the same Wave offset after 12 steps, so the wave's timing does not depend on
        /// the mode.
        /// </summary>
        [Fact]
        public void TwoStringsKeepTheWaveSpeedAndALengthwiseShakeMovesTheHand()
        {
            LongLineAbility across = VibratingString(new Vector3(492, 0, 0));
            across.Init("y", 1);
            LongLineAbility along = VibratingString(new Vector3(497, 0, 0));
            along.Init("y", 2);
            foreach (LongLineAbility rope in new[] { across, along })
            {
                rope.SetHandOfLineShock(0, 5, 0, false, 1f);
                rope.StartZhenDong();
            }
            Lab.Step(12);

            // Elapsed time is 12 fixed steps, matching the Lab.Step(12) above.
            float time = 12 * Time.fixedDeltaTime;
            Lab.Near(new Vector3(Wave(time, 0), 0, 0), across.GetHandofPosition(0));
            Lab.Near(new Vector3(0, Wave(time, 0), 0), along.GetHandofPosition(0));
            across.StopZhenDong();
            along.StopZhenDong();
            ChargeJobTests.Remove(across, along);
        }

        /// <summary>
        /// Hand 1 starts the wave at the far end, and each ring is displaced in x by Wave at its
        /// ring index.
        /// </summary>
        [Fact]
        public void ATailWaveStartsAtTheFarEndOfTheString()
        {
            LongLineAbility rope = VibratingString(new Vector3(495, 0, 0));
            rope.Init("y", 1);
            Vector3[] rest = rope.filer.mesh.vertices;
            rope.SetHandOfLineShock(1, 5, 0, false, 1f);
            rope.StartZhenDong();
            Lab.Step(12);

            float time = 12 * Time.fixedDeltaTime;
            Vector3[] moved = rope.filer.mesh.vertices;
            for (int v = 0; v < moved.Length; v++)
            {
                // The rings are listed from the far end (y 0.4), where the tail's hand is.
                Lab.Near(rest[v] + new Vector3(Wave(time, v / 4), 0, 0), moved[v]);
            }
            // Hand 1 sits at the far end, y 0.4, shifted by the ring-0 displacement.
            Lab.Near(new Vector3(Wave(time, 0), 0.4f, 0), rope.GetHandofPosition(1));
            rope.StopZhenDong();
            ChargeJobTests.Remove(rope);
        }
    }
}

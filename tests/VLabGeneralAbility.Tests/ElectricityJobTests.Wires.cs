/*
 * Builds wiring fixtures in code (a terminal post with its nut and connect point, a wire end, and
 * a vibrating string mesh) and drives them through the player loop to check snapping, link
 * feedback, line drawing and string vibration. Each test places its objects at its own x position
 * and removes them at the end through ChargeJobTests.Remove. Lab.Step advances 0.02 s a frame by
 * default, so timed checks count steps against that delta. Sounds are checked as a rise over the
 * count already playing before the action, since sources may still be playing from earlier tests.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace VLabGeneralAbility.Tests
{
    public partial class ElectricityJobTests
    {
        /// <summary>A terminal post with its nut "XuanNiu" (1 cm up), binding post "TongSi" and "ConnectPoint", set up by Init.</summary>
        internal static JieXianZhu TerminalPost(string name, Vector3 position)
        {
            // The nut, binding post and connect point are made as children first, because Init is
            // handed the connect point and the two child names.
            var post = new GameObject(name);
            post.transform.position = position;
            // The nut starts 0.01 above the post; the link test expects it 0.0015 lower once
            // linked and back at 0.01 after the link is removed.
            ChargeJobTests.Child(post, "XuanNiu").transform.localPosition = new Vector3(0, 0.01f, 0);
            ChargeJobTests.Child(post, "TongSi");
            var point = ChargeJobTests.Child(post, "ConnectPoint").AddComponent<DaoXianConnectPoint>();
            var jieXianZhu = post.AddComponent<JieXianZhu>();
            jieXianZhu.Init(point, "XuanNiu", "TongSi", 0);
            return jieXianZhu;
        }

        /// <summary>A wire end: a box collider with its selection effect container.</summary>
        internal static DaoXianTou WireEnd(Vector3 position)
        {
            var end = ChargeJobTests.Box("wire end", position);
            ChargeJobTests.Child(end, "effectContainer");
            return end.AddComponent<DaoXianTou>();
        }

        /// <summary>One of the post's feedback effects by its short name, such as "haveLink".</summary>
        internal static GameObject LinkEffect(JieXianZhu post, string name) => post.transform.Find("effect_line_" + name + "(Clone)").gameObject;

        /// <summary>How many sound sources are playing the clip.</summary>
        internal static int SoundsPlaying(string clip) => SoundResourcesAPI.GetInstance().sfxSources.Count(s => s.isPlaying && s.clip.name == clip);

        /// <summary>A string along y: five rings of four vertices, 0.1 apart, listed from the top (y 0.4) down.</summary>
        internal static LongLineAbility VibratingString(Vector3 position)
        {
            var mesh = new Mesh();
            // Vertex v lies in ring v / 4 at y 0.4 - 0.1 × ring, so ring 0 is at y 0.4 and ring 4
            // at y 0. Within a ring, v % 4 picks x +0.01, x -0.01, z +0.01 or z -0.01; for example
            // vertex 10 is (0, 0.2, 0.01).
            mesh.vertices = Enumerable.Range(0, 20).Select(v => new Vector3(
                v % 4 == 0 ? 0.01f : v % 4 == 1 ? -0.01f : 0f, 0.4f - 0.1f * (v / 4), v % 4 == 2 ? 0.01f : v % 4 == 3 ? -0.01f : 0f)).ToArray();
            var rope = new GameObject("string");
            rope.transform.position = position;
            rope.AddComponent<MeshFilter>().sharedMesh = mesh;
            return rope.AddComponent<LongLineAbility>();
        }

        /// <summary>
        /// The stand-in engine's wave at slice i: the hand's 1 Hz sine of amplitude 0.05, arriving after 0.1 s a
        /// slice at speed 1; at rest before it arrives.
        /// </summary>
        internal static float Wave(float time, int slice) => time < 0.1f * slice - 1e-4f ? 0f : 0.05f * Mathf.Sin(2 * Mathf.PI * (time - 0.1f * slice));

        /// <summary>
        /// Covers direct absorb and release with their callbacks and sounds, then the detect path,
        /// where moving the end near the post raises CanLink and then GuideLink and StopDetect
        /// absorbs it, and finally Relocate.
        /// </summary>
        [Fact]
        public void ADraggedWireEndSnapsToATerminalPost()
        {
            Camera eye = Lab.MainCamera(new Vector3(450, 0, -10));
            JieXianZhu post = TerminalPost("post", new Vector3(450, 0.5f, 0));
            DaoXianConnectPoint point = post.mConnectPoint;
            DaoXianTou end = WireEnd(new Vector3(450, 0, 0));
            var absorbed = new List<DaoXianConnectPoint>();
            var released = new List<DaoXianConnectPoint>();
            end.SetAbsorbCallback((wire, p) => absorbed.Add(p));
            end.SetUnAbsorbCallback((wire, p) => released.Add(p));

            int linkSounds = SoundsPlaying("dao_xian_lian_jie");
            // DirectAbsorb registers the end's instance id in the point's list and fires the
            // absorb callback once; the end's move onto the post is checked only after a frame.
            Assert.True(end.DirectAbsorb(point.gameObject));
            Assert.Equal(new[] { end.GetInstanceID() }, point.mDaoXianTouList);
            Assert.Equal(new[] { point }, absorbed);
            Assert.Equal(linkSounds + 1, SoundsPlaying("dao_xian_lian_jie"));
            Lab.Step();
            Lab.Near(new Vector3(450, 0.5f, 0), end.transform.position);

            int breakSounds = SoundsPlaying("LineBreakLink");
            // TryUnAbsorb empties the point's list, fires the release callback with the same point
            // and plays one LineBreakLink sound.
            end.TryUnAbsorb();
            Assert.Empty(point.mDaoXianTouList);
            Assert.Equal(new[] { point }, released);
            Assert.Equal(breakSounds + 1, SoundsPlaying("LineBreakLink"));

            // 10 units in front of the camera, 1 unit is 93.5 pixels on a 1920x1080 screen.
            end.transform.position = new Vector3(450, 1.5f, 0);
            // With the camera 10 units back, the end at y 1.5 is 1 unit, about 93.5 pixels, from
            // the post and gives CanLink after a frame. At y 0.7 it is 0.2 units, about 18.7
            // pixels, and gives GuideLink.
            end.StartDetect();
            Lab.Step();
            Assert.Equal(LeapFeedbackState.CanLink, post.GetCurrentLeapState());
            end.transform.position = new Vector3(450, 0.7f, 0);
            Lab.Step();
            Assert.Equal(LeapFeedbackState.GuideLink, post.GetCurrentLeapState());
            // StopDetect absorbs the end onto the guided post, so the list again holds just this
            // end and the absorb callback has now fired twice.
            end.StopDetect();
            Assert.Equal(new[] { end.GetInstanceID() }, point.mDaoXianTouList);
            Assert.Equal(new[] { point, point }, absorbed);
            Lab.Step();
            Lab.Near(new Vector3(450, 0.5f, 0), end.transform.position);

            end.TryUnAbsorb();
            end.transform.position = new Vector3(450, 0, 0);
            // Starting at x 450 with a target at x 460, the expected x 454 is 4 units along the
            // way, not a fraction of it.
            end.Relocate(new Vector3(460, 0, 0), 4);
            Lab.Near(new Vector3(454, 0, 0), end.transform.position);
            ChargeJobTests.Remove(end, post, eye);
        }

        /// <summary>
        /// Links and unlinks a post by calling its connect point directly with a wire id. It checks
        /// the feedback state, the effects and the nut's animation, which finishes within 15 steps
        /// (0.3 s).
        /// </summary>
        [Fact]
        public void ATerminalPostShowsItsLinkAndScrewsItsNutDown()
        {
            JieXianZhu post = TerminalPost("post", new Vector3(470, 0, 0));
            DaoXianConnectPoint point = post.mConnectPoint;
            Transform nut = post.transform.Find("XuanNiu");
            GameObject bindingPost = post.transform.Find("TongSi").gameObject;
            // Before any link, the binding post is hidden after the first frame.
            Lab.Step();
            Assert.False(bindingPost.activeSelf);

            // AdsorbDaoXianTou takes a wire id; linking shows justLink and the binding post at
            // once, before any frame.
            point.AdsorbDaoXianTou(7);
            Assert.Equal(LeapFeedbackState.JustLink, post.GetCurrentLeapState());
            Assert.True(LinkEffect(post, "justLink").activeSelf);
            Assert.True(bindingPost.activeSelf);
            // Five steps at 0.02 s are 0.1 s. Eased out, 1 − (2/3)² = 5/9 of the turn is done, and
            // 5/9 of 360 is 200 degrees.
            Lab.Step(5);
            // A third of the 0.3 s turn, eased out: 200 of the 360 degrees down.
            Assert.Equal(160f, nut.localEulerAngles.y, 0.5f);
            // After 15 steps, 0.3 s, the state settles at HaveLink, only haveLink of the five line
            // effects shows, and the nut sits 0.0015 below its start of 0.01.
            Lab.Step(10);
            Assert.Equal(LeapFeedbackState.HaveLink, post.GetCurrentLeapState());
            Assert.Equal(new[] { false, false, false, true, false },
                new[] { "canLink", "guideLink", "justLink", "haveLink", "canNotLink" }.Select(e => LinkEffect(post, e).activeSelf));
            Assert.Equal(0.01f - 0.0015f, nut.localPosition.y, 1e-6f);
            Assert.False(post.isRisen);
            // Assert.Same shows the post hands out the point's own list rather than a copy, so
            // callers see later changes to it.
            Assert.Same(point.mDaoXianTouList, post.GetConnectedDaoXianTou());

            // Unlinking shows RemoveLink at once and hides haveLink and the binding post; after
            // another 0.3 s the nut is back at 0.01 and isRisen is set.
            point.DisAbsorbDaoXianTou(7);
            Assert.Equal(LeapFeedbackState.RemoveLink, post.GetCurrentLeapState());
            Assert.False(LinkEffect(post, "haveLink").activeSelf);
            Assert.False(bindingPost.activeSelf);
            Lab.Step(15);
            Assert.Equal(0.01f, nut.localPosition.y, 1e-6f);
            Assert.True(post.isRisen);

            // In crocodile-clip mode a linked post shows the plier instead of the line effects.
            JieXianZhu clip = TerminalPost("clip post", new Vector3(472, 0, 0));
            // SetLeapShowState(1) puts this post in clip mode before it is linked with id 44.
            clip.SetLeapShowState(1);
            clip.mConnectPoint.AdsorbDaoXianTou(44);
            Lab.Step(15);
            Assert.Equal(LeapFeedbackState.HaveLink, clip.GetCurrentLeapState());
            Assert.True(LinkEffect(clip, "plier").activeSelf);
            Assert.False(LinkEffect(clip, "haveLink").activeSelf);
            ChargeJobTests.Remove(post, clip);
        }

        /// <summary>
        /// LineConnector's LineRenderer follows its head and tail objects frame by frame with
        /// widths of 0.1. LineRenderComp instead takes explicit points.
        /// </summary>
        [Fact]
        public void ConnectorLinesFollowTheirEndsOrTheirPoints()
        {
            var connector = new GameObject("connector").AddComponent<LineConnector>();
            connector.head = new GameObject("head");
            connector.tail = new GameObject("tail");
            connector.head.transform.position = new Vector3(480, 0, 0);
            connector.tail.transform.position = new Vector3(481, 2, 3);
            // The LineRenderer is read only after a frame, when its two points have taken the head
            // and tail positions.
            Lab.Step();
            LineRenderer wire = connector.GetComponent<LineRenderer>();
            Assert.Equal((0.1f, 0.1f), (wire.startWidth, wire.endWidth));
            Lab.Near(new Vector3(480, 0, 0), wire.GetPosition(0));
            Lab.Near(new Vector3(481, 2, 3), wire.GetPosition(1));
            // Moving the tail shows up on the line on the next frame.
            connector.tail.transform.position = new Vector3(482, 0, 0);
            Lab.Step();
            Lab.Near(new Vector3(482, 0, 0), wire.GetPosition(1));

            var path = new GameObject("path").AddComponent<LineRenderComp>();
            // InitLine(0.1, 0.2, true) is checked below as start width, end width and
            // useWorldSpace, together with a red colour and the Particles/Alpha Blended shader.
            path.InitLine(0.1f, 0.2f, true);
            path.SetPositions(new[] { new Vector3(480, 1, 0), new Vector3(481, 1, 0), new Vector3(482, 2, 0) });
            LineRenderer line = path.GetComponent<LineRenderer>();
            Assert.Equal(3, line.positionCount);
            Lab.Near(new Vector3(482, 2, 0), line.GetPosition(2));
            // SetPosition changes a single point by its index.
            path.SetPosition(1, new Vector3(481, 3, 0));
            Lab.Near(new Vector3(481, 3, 0), line.GetPosition(1));
            Assert.True(line.startColor == Color.red && line.endColor == Color.red);
            Assert.Equal((0.1f, 0.2f, true), (line.startWidth, line.endWidth, line.useWorldSpace));
            Assert.Equal("Particles/Alpha Blended", line.material.shader.name);
            ChargeJobTests.Remove(connector.head.transform, connector.tail.transform, connector, path);
        }

        /// <summary>
        /// Vibrates a five-ring string and compares each vertex with its rest position shifted by
        /// Wave for its slice. It then checks that stopping restores the mesh, and that a point set
        /// halfway along a centred string follows the matching slice.
        /// </summary>
        [Fact]
        public void AVibratingStringMovesItsSlicesWithTheWaveAndRestsWhenStopped()
        {
            LongLineAbility rope = VibratingString(new Vector3(490, 0, 0));
            rope.Init("y", 1);
            // Mesh.vertices returns a new array, so rest keeps the resting positions after the
            // mesh starts moving.
            Vector3[] rest = rope.filer.mesh.vertices;
            rope.SetHandOfLineShock(0, 5, 0, false, 1f);
            rope.StartZhenDong();
            Lab.Step(12);

            float time = 12 * Time.fixedDeltaTime;
            Vector3[] moved = rope.filer.mesh.vertices;
            for (int v = 0; v < moved.Length; v++)
            {
                // Rings are counted from the top, so slice 4 − v / 4 counts from the bottom ring
                // at y 0. Vertices 16 to 19 are slice 0 and move first; vertices 0 to 3 are slice
                // 4 and move last.
                int slice = 4 - v / 4;
                Lab.Near(rest[v] + new Vector3(Wave(time, slice), 0, 0), moved[v]);
            }
            // Hand point 0 follows slice 0.
            Assert.Equal(Wave(time, 0), rope.GetHandofPosition(0).x, 1e-4f);
            // Proves slice 2 has been reached, so the loop above compared real motion and not just
            // rest positions. With a 0.02 s fixed step, time is 0.24 s and slice 2 started at 0.2
            // s.
            Assert.NotEqual(0f, Wave(time, 2));

            rope.StopZhenDong();
            // Stopping restores the rest vertices exactly and brings the hand back to the origin.
            Assert.Equal(rest, rope.filer.mesh.vertices);
            Lab.Near(Vector3.zero, rope.GetHandofPosition(0));
            ChargeJobTests.Remove(rope);

            // On a string centred on its origin, a point halfway along follows the slice past the middle.
            LongLineAbility centred = VibratingString(new Vector3(488, 0, 0));
            Mesh mesh = centred.GetComponent<MeshFilter>().sharedMesh;
            // Shifting every vertex down 0.2 makes the string span y 0.2 to -0.2, centred on its
            // origin, before Init reads it.
            mesh.vertices = mesh.vertices.Select(v => v - new Vector3(0, 0.2f, 0)).ToArray();
            centred.Init("y", 1);
            centred.SetHandOfLineShock(0, 5, 0, false, 1f);
            // Position 0.5 is expected to follow slice 3. With a 0.02 s step, 25 steps are 0.5 s,
            // well after slice 3 starts moving at 0.3 s.
            centred.SetAnyPosition(0.5f);
            centred.StartZhenDong();
            Lab.Step(25);
            Assert.Equal(Wave(25 * Time.fixedDeltaTime, 3), centred.GetAnyPosition().x, 1e-4f);
            centred.StopZhenDong();
            ChargeJobTests.Remove(centred);
        }
    }
}

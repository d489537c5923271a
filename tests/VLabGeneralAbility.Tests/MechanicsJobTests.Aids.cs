/*
 * Exercises the lab's measuring and geometry aids in a stepped scene: a distance line with its UI
 * label, an angle helper that draws an arc and a label, a guide marker, a mesh lowest-point
 * poller, collider adjusters and a Bezier tube mesh. Each test builds its objects at its own x
 * position, drives the components through their public calls, and steps frames with Lab.Step
 * wherever a component reacts during updates. Objects are removed at the end through
 * ChargeJobTests.Remove. RingCentre is shared with MechanicsRuleTests for checking where a ring of
 * a tube mesh sits.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace VLabGeneralAbility.Tests
{
    public partial class MechanicsJobTests
    {
        /// <summary>Averages the vertices of one ring of a tube mesh.</summary>
        internal static Vector3 RingCentre(Mesh mesh, int ring, int sides)
        {
            // This relies on the vertices being stored ring by ring, with sides vertices in each
            // ring, so ring r covers indices r*sides up to r*sides+sides-1. For example, ring 10
            // with 8 sides is vertices 80 to 87, and their sum divided by 8 is the ring's centre
            // in the mesh's own space.
            return mesh.vertices.Skip(ring * sides).Take(sides).Aggregate(Vector3.zero, (sum, v) => sum + v) / sides;
        }

        [Fact]
        public void TheMeasuringLineAngleHelperAndGuideMarkerShowTheirReadings()
        {
            var ruler = new GameObject("ruler");
            ruler.transform.position = new Vector3(780, 0, 0);
            GameObject mount = ChargeJobTests.Child(ruler, "Child");
            var line = ruler.AddComponent<AssistantLineCtrl>();
            // The prefab clone is mounted under the child named "Child", so it is looked up
            // through mount rather than ruler, and it starts hidden until SetUIActive(true) is
            // called.
            line.CreateAssLine("Child", 2, Vector3.zero);
            GameObject ui = mount.transform.Find("AssistantLine(Clone)").gameObject;
            Assert.False(ui.activeSelf);
            line.SetUIActive(true);
            Assert.True(ui.activeSelf);
            // In the default unit, a 1.2345 span reads 123.45cm. The label sits at the start point
            // plus the 0.1 upward offset, which gives (780, 0.1, 0) rather than the span's
            // midpoint.
            line.CaculateDistance(new Vector3(780, 0, 0), new Vector3(781.2345f, 0, 0), new Vector3(0, 0.1f, 0), false);
            Text word = ui.transform.Find("img_LBorder/txt_Word").GetComponent<Text>();
            Assert.Equal("123.45cm", word.text);
            Lab.Near(new Vector3(780, 0.1f, 0), ui.transform.position);
            // Meter type 0 shows metres to two decimals, so the same 1.2345 span becomes 1.23m.
            line.ChangeMeterType(0);
            line.CaculateDistance(new Vector3(780, 0, 0), new Vector3(781.2345f, 0, 0), Vector3.zero, false);
            Assert.Equal("1.23m", word.text);

            var helper = new GameObject("angle").AddComponent<AngleAssistCtrl>();
            helper.transform.position = new Vector3(785, 0, 0);
            helper.InitSetting(null, 0);
            var centre = new Vector3(785, 0, 0);
            // This is a right angle between the +x and +z arms. The arc gets 31 points, running
            // from 0.2 along x to 0.2 along z, which is one point every 3 degrees over 90 degrees.
            // The arc is placed on the LabObject layer and the start line uses the full-line
            // material.
            helper.DrawAngle(centre, centre + Vector3.right, centre + Vector3.forward, false);
            var arc = helper.transform.Find("LineRender_Circle").GetComponent<LineRenderer>();
            Assert.Equal(31, arc.positionCount);
            Lab.Near(centre + new Vector3(0.2f, 0, 0), arc.GetPosition(0));
            Lab.Near(centre + new Vector3(0, 0, 0.2f), arc.GetPosition(30));
            Assert.Equal(LayerMask.NameToLayer("LabObject"), arc.gameObject.layer);
            Assert.Equal("AngleFullLine", helper.transform.Find("LineRender_Start").GetComponent<LineRenderer>().sharedMaterial.name);
            // The label gets a degree sign appended, has a font assigned, and sits on the bisector
            // 0.44 from the centre, which is 0.44 times sqrt(0.5) along both x and z.
            helper.SetAngleText("90", 1, Color.white);
            var label = helper.GetComponentInChildren<TextMeshPro>();
            Assert.Equal("90°", label.text);
            Assert.NotNull(label.font);
            Assert.Equal(0f, Vector3.Distance(centre + new Vector3(0.44f, 0, 0.44f) * Mathf.Sqrt(0.5f), label.transform.position), 3);

            var holder = new GameObject("guides");
            holder.transform.position = new Vector3(790, 0, 0);
            // The guide keeps a local scale of one under this doubled holder, so its world size
            // doubles along with the holder.
            holder.transform.localScale = Vector3.one * 2;
            GuideComponent guide = GuideComponent.Create(holder.transform);
            Assert.Same(holder.transform, guide.transform.parent);
            Assert.Equal("JointPointEffect(Clone)", guide.name);
            Lab.Near(Vector3.one, guide.transform.localScale);
            // Enable(false) deactivates the guide's own object.
            guide.Enable(false);
            Assert.False(guide.gameObject.activeSelf);
            ChargeJobTests.Remove(line, helper, holder.transform);
        }

        [Fact]
        public void TheMeshAndColliderHelpersFollowTheirObjects()
        {
            var cube = new GameObject("lowest");
            cube.transform.position = new Vector3(795, 2, 0);
            cube.AddComponent<MeshFilter>().sharedMesh = OpticsJobTests.Cube();
            var aabb = cube.AddComponent<MeshAABB>();
            int moves = 0;
            // Init takes a poll interval of 0.1 s, the watched object and a move callback. The
            // unit cube centred at y 2 reports a bottom of 1.5 straight away.
            aabb.Init(0.1f, cube, () => moves++);
            Assert.Equal(1.5f, aabb.GetBottomY(), 4);
            Lab.Step();
            cube.transform.position += Vector3.up;
            // The cube is moved after one frame. Six more frames of 0.02 s make 0.12 s, which
            // passes the 0.1 s interval, so the callback fires exactly once and the bottom now
            // reads 2.5.
            Lab.Step(6);
            Assert.Equal(1, moves);
            Assert.Equal(2.5f, aabb.GetBottomY(), 4);

            GameObject box = ChargeJobTests.Box("grown box", new Vector3(795, 0, 2));
            var boxAdjuster = box.AddComponent<ColliderAdjuster>();
            var ball = new GameObject("grown ball");
            ball.transform.position = new Vector3(795, 0, 4);
            var sphere = ball.AddComponent<SphereCollider>();
            var ballAdjuster = ball.AddComponent<ColliderAdjuster>();
            Lab.Step();
            // Growing a unit box by 0.2 on each axis gives a size of 1.2. Restore then returns the
            // collider to size one.
            boxAdjuster.AdjustExntends = new Vector3(0.2f, 0.2f, 0.2f);
            boxAdjuster.TakeEffect();
            Lab.Near(new Vector3(1.2f, 1.2f, 1.2f), box.GetComponent<BoxCollider>().size);
            boxAdjuster.Restore();
            Lab.Near(Vector3.one, box.GetComponent<BoxCollider>().size);
            // The sphere's default radius of 0.5 grows by 0.2, the largest of the three extents,
            // giving 0.7.
            ballAdjuster.AdjustExntends = new Vector3(0.1f, 0.2f, 0.05f);
            ballAdjuster.TakeEffect();
            Assert.Equal(0.7f, sphere.radius, 5);

            var holder = new GameObject("pipe holder");
            holder.transform.position = new Vector3(798, 0, 0);
            holder.transform.localScale = Vector3.one * 2;
            var root = ChargeJobTests.Child(holder, "pipe").transform;
            Transform body = ChargeJobTests.Child(root.gameObject, "body").transform;
            Transform end1 = ChargeJobTests.Child(root.gameObject, "end1").transform;
            Transform end2 = ChargeJobTests.Child(root.gameObject, "end2").transform;
            end2.localPosition = new Vector3(1, 0, 0);
            var ctrl = root.gameObject.AddComponent<BezierPipeCtrl>();
            // Init hands end2 to the pipe as point1 and end1 as point2, with radius 0.01. Ten
            // segments with eight sides give 11 rings of 8 vertices, 88 in all. Ring 0 is centred
            // on end2 and ring 10 on end1, in local space, and vertex 3 lies 0.01 from end2, which
            // is the tube radius.
            ctrl.Init(root, body, end1, end2, Vector3.up, Vector3.up, 1, 10, 8, 0.01f, false);
            var pipe = body.GetComponent<BezierPipe>();
            Assert.Same(end2, pipe.point1);
            Assert.Same(end1, pipe.point2);
            Assert.Equal(0.01f, pipe.r);
            // The pipe root stays under the doubled holder, so its lossy scale is 2 while the mesh
            // stays in local units.
            Assert.Same(holder.transform, root.parent);
            Lab.Near(Vector3.one * 2, root.lossyScale);
            Mesh tube = body.GetComponent<MeshFilter>().sharedMesh;
            Assert.Equal(11 * 8, tube.vertexCount);
            Lab.Near(end2.localPosition, RingCentre(tube, 0, 8));
            Lab.Near(end1.localPosition, RingCentre(tube, 10, 8));
            Assert.Equal(0.01f, Vector3.Distance(tube.vertices[3], end2.localPosition), 4);
            ChargeJobTests.Remove(aabb, boxAdjuster, ballAdjuster, holder.transform);
        }
    }
}

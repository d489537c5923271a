/*
 * Covers the edge cases of the same aids. These are an unknown mount path or unit type, prefabs
 * missing from the build, angle-helper calls made before setup or with a bad line type, the reflex
 * side of an angle, collider adjusters on inactive, colliderless or unsupported objects, poll
 * timing of the lowest-point helper, and a pipe missing one of its ends. Each test checks the
 * message logged through LogCapture as well as the state left behind.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace VLabGeneralAbility.Tests
{
    public partial class MechanicsRuleTests
    {
        [Fact]
        public void AnUnknownMountPathLogsAndPutsTheLineOnItsOwnerWithTheRawTypeAsUnit()
        {
            var ruler = new GameObject("ruler-unknown");
            ruler.transform.position = new Vector3(780, 0, 5);
            var line = ruler.AddComponent<AssistantLineCtrl>();
            using (var log = new LogCapture())
            {
                // The unknown path logs an error and the clone falls back to the ruler itself. The
                // euler argument becomes the clone's local rotation.
                line.CreateAssLine("Nope", 5, new Vector3(0, 90, 0));
                Assert.True(log.Has(LogType.Error, "CreateAssLine ERROR : 无法找到path路径对象 path = Nope，使用默认挂载点"));
            }
            Transform ui = ruler.transform.Find("AssistantLine(Clone)");
            Lab.Near(new Vector3(0, 90, 0), ui.localEulerAngles);
            // Type 5 has no unit name, so the 0.5 span, read as 50, is followed by the raw 5,
            // giving "505". Switching to meter type 1 gives decimetres, so the same span reads
            // 5dm.
            line.CaculateDistance(Vector3.zero, new Vector3(0, 0.5f, 0), Vector3.zero, true);
            Assert.Equal("505", ui.Find("img_LBorder/txt_Word").GetComponent<Text>().text);
            line.ChangeMeterType(1);
            line.CaculateDistance(Vector3.zero, new Vector3(0, 0.5f, 0), Vector3.zero, true);
            Assert.Equal("5dm", ui.Find("img_LBorder/txt_Word").GetComponent<Text>().text);
            Lab.Near(Vector3.zero, ui.localPosition);
            ChargeJobTests.Remove(line);
        }

        [Fact]
        public void AMissingPrefabLogsForTheLineAndGivesNoGuide()
        {
            var ruler = new GameObject("ruler-missing");
            ruler.transform.position = new Vector3(782, 0, 5);
            var line = ruler.AddComponent<AssistantLineCtrl>();
            var holder = new GameObject("guides-missing");
            holder.transform.position = new Vector3(784, 0, 5);
            // The local loader reads its path table once, from the lab's own Assets folder.
            Assert.NotNull(ResourceHelper.Load<GameObject>("LineUI/AssistantLine"));
            // With no assets in the build, CreateAssLine logs and then throws
            // NullReferenceException, and GuideComponent.Create returns null. Neither call leaves
            // a child behind once the real Assets folder is back.
            Lab.InAnEmptyBuild(() =>
            {
                using (var log = new LogCapture())
                {
                    Assert.Throws<NullReferenceException>(() => line.CreateAssLine(null, 2, Vector3.zero));
                    Assert.True(log.Has(LogType.Error, "CreateAssLine ERROR : 无法找到UI资源"));
                }
                Assert.Null(GuideComponent.Create(holder.transform));
            });
            Assert.Equal(0, ruler.transform.childCount);
            Assert.Equal(0, holder.transform.childCount);
            ChargeJobTests.Remove(line, holder.transform);
        }

        [Fact]
        public void TheAngleHelperRefusesAnUnknownLineTypeAndCanDrawTheReflexSide()
        {
            var helper = new GameObject("angle-rules").AddComponent<AngleAssistCtrl>();
            helper.transform.position = new Vector3(786, 0, 5);
            using (var log = new LogCapture())
            {
                // Before InitSetting there is no TextMeshPro label and no UI mount node, so both
                // calls only log errors.
                helper.SetAngleText("90", 1, Color.white);
                Assert.True(log.Has(LogType.Error, "SetAngleText ERROR : TextMeshPro对象为空"));
                helper.SetUIStatus(true);
                Assert.True(log.Has(LogType.Error, "SetUIStatus ERROR : UI挂载节点不存在"));
            }
            // Line type 1 makes the start line dotted while the arc keeps the full-line material.
            helper.InitSetting(null, 1);
            var start = helper.transform.Find("LineRender_Start").GetComponent<LineRenderer>();
            Assert.Equal("AngleDottedLine", start.sharedMaterial.name);
            Assert.Equal("AngleFullLine", helper.transform.Find("LineRender_Circle").GetComponent<LineRenderer>().sharedMaterial.name);
            using (var log = new LogCapture())
            {
                // Only 0 and 1 are accepted. Any other value logs and keeps the current material,
                // which is why the line is still dotted afterwards.
                helper.SetLineType(5);
                Assert.True(log.Has(LogType.Error, "SetLineType ERROR :材质类型参数输入错误：0:实线 1：虚线"));
            }
            Assert.Equal("AngleDottedLine", start.sharedMaterial.name);
            helper.SetLineType(0);
            Assert.Equal("AngleFullLine", start.sharedMaterial.name);

            var centre = new Vector3(786, 0, 5);
            // With the bool set to true, the 270-degree reflex side is drawn. That gives 91 points
            // at one every 3 degrees, ending 0.4 along z with these arm lengths of 1 and 2. Midpos
            // lies on the reflex bisector toward -x and -z, 0.88 from the centre.
            helper.DrawAngle(centre, centre + Vector3.right, centre + Vector3.forward * 2, true);
            var arc = helper.transform.Find("LineRender_Circle").GetComponent<LineRenderer>();
            Assert.Equal(91, arc.positionCount);
            Assert.Equal(0f, Vector3.Distance(centre + new Vector3(0, 0, 0.4f), arc.GetPosition(90)), 3);
            Assert.Equal(0f, Vector3.Distance(centre + new Vector3(-0.88f, 0, -0.88f) * Mathf.Sqrt(0.5f), helper.Midpos), 3);
            // A null text leaves the label empty. SetUIStatus(false) clears the arc's points and
            // deactivates it.
            helper.SetAngleText(null, 1, Color.white);
            Assert.Equal("", helper.GetComponentInChildren<TMPro.TextMeshPro>().text);
            helper.SetUIStatus(false);
            Assert.Equal(0, arc.positionCount);
            Assert.False(arc.gameObject.activeSelf);
            ChargeJobTests.Remove(helper);
        }

        [Fact]
        public void TheColliderAdjusterSkipsInactiveOrColliderlessObjectsAndLocksItsExtentsWhileInEffect()
        {
            GameObject box = ChargeJobTests.Box("adjust-box", new Vector3(790, 0, 5));
            var boxAdjuster = box.AddComponent<ColliderAdjuster>();
            var bare = new GameObject("adjust-bare");
            bare.transform.position = new Vector3(790, 0, 6);
            var bareAdjuster = bare.AddComponent<ColliderAdjuster>();
            var pill = new GameObject("adjust-capsule");
            pill.transform.position = new Vector3(790, 0, 7);
            var capsule = pill.AddComponent<CapsuleCollider>();
            var pillAdjuster = pill.AddComponent<ColliderAdjuster>();
            var shell = new GameObject("adjust-mesh");
            shell.transform.position = new Vector3(790, 0, 9);
            shell.AddComponent<MeshCollider>();
            var shellAdjuster = shell.AddComponent<ColliderAdjuster>();
            Lab.Step();

            var grow = new Vector3(0.2f, 0.2f, 0.2f);
            boxAdjuster.AdjustExntends = grow;
            // TakeEffect on an inactive object changes nothing, so the box stays at size one.
            box.SetActive(false);
            boxAdjuster.TakeEffect();
            box.SetActive(true);
            Lab.Near(Vector3.one, box.GetComponent<BoxCollider>().size);
            // With no collider, TakeEffect does not lock the adjuster, so new extents are still
            // accepted.
            bareAdjuster.TakeEffect();
            bareAdjuster.AdjustExntends = grow;
            Assert.Equal(grow, bareAdjuster.AdjustExntends);

            // While the adjuster is in effect, new extents are ignored. After Restore the size is
            // back to one and extents can be set again.
            boxAdjuster.TakeEffect();
            boxAdjuster.AdjustExntends = Vector3.one;
            Assert.Equal(grow, boxAdjuster.AdjustExntends);
            boxAdjuster.Restore();
            Lab.Near(Vector3.one, box.GetComponent<BoxCollider>().size);
            boxAdjuster.AdjustExntends = Vector3.one;
            Assert.Equal(Vector3.one, boxAdjuster.AdjustExntends);

            // The capsule height goes from the default 2 up by twice 0.2 to 2.4, and its radius
            // goes from 0.5 up by 0.2 to 0.7.
            pillAdjuster.AdjustExntends = new Vector3(0.1f, 0.2f, 0.05f);
            pillAdjuster.TakeEffect();
            Assert.Equal(2.4f, capsule.height, 5);
            Assert.Equal(0.7f, capsule.radius, 5);
            using (var log = new LogCapture())
            {
                // A MeshCollider is not handled. It is reported with a plain log entry, not an
                // error.
                shellAdjuster.TakeEffect();
                Assert.True(log.Has(LogType.Log, "[ColliderAdjuster] unspported collider type:MeshCollider"));
            }
            ChargeJobTests.Remove(boxAdjuster, bareAdjuster, pillAdjuster, shellAdjuster);
        }

        [Fact]
        public void TheLowestPointIsPolledNoFasterThanATenthOfASecondAndOnlyWithACallback()
        {
            var cube = new GameObject("lowest-fast");
            cube.transform.position = new Vector3(795, 2, 5);
            cube.AddComponent<MeshFilter>().sharedMesh = OpticsJobTests.Cube();
            var aabb = cube.AddComponent<MeshAABB>();
            int moves = 0;
            // The interval asked for is 0.02 s, yet three frames after the move, 0.06 s, bring no
            // call. Three further frames do bring one, and six frames with no change bring none.
            aabb.Init(0.02f, cube, () => moves++);
            var quiet = new GameObject("lowest-quiet");
            quiet.transform.position = new Vector3(795, 2, 7);
            quiet.AddComponent<MeshFilter>().sharedMesh = OpticsJobTests.Cube();
            var still = quiet.AddComponent<MeshAABB>();
            // With no callback, this helper keeps the 1.5 bottom it read at Init even though its
            // object moved up.
            still.Init(0.02f, quiet, null);
            Lab.Step();
            cube.transform.position += Vector3.up;
            quiet.transform.position += Vector3.up;
            Lab.Step(3);
            Assert.Equal(0, moves);
            Lab.Step(3);
            Assert.Equal(1, moves);
            Lab.Step(6);
            Assert.Equal(1, moves);
            // Turning the unit cube 45 degrees about z puts a corner edge sqrt(0.5) below its
            // centre, which is now at 3.
            cube.transform.rotation = Quaternion.Euler(0, 0, 45);
            Lab.Step(6);
            Assert.Equal(2, moves);
            Assert.Equal(3f - Mathf.Sqrt(0.5f), aabb.GetBottomY(), 4);
            Assert.Equal(1.5f, still.GetBottomY(), 4);
            ChargeJobTests.Remove(aabb, still);
        }

        [Fact]
        public void ThePipeNeedsAllItsTransformsAndFollowsItsEndsOnRequest()
        {
            var root = new GameObject("pipe-rules").transform;
            root.position = new Vector3(798, 0, 5);
            Transform body = ChargeJobTests.Child(root.gameObject, "body").transform;
            Transform end1 = ChargeJobTests.Child(root.gameObject, "end1").transform;
            Transform end2 = ChargeJobTests.Child(root.gameObject, "end2").transform;
            end2.localPosition = new Vector3(1, 0, 0);
            var ctrl = root.gameObject.AddComponent<BezierPipeCtrl>();
            // With end1 missing, Init adds no BezierPipe, and UpdateMesh still returns without
            // throwing.
            ctrl.Init(root, body, null, end2, Vector3.up, Vector3.up, 1, 4, 6, 0.02f, false);
            Assert.Null(body.GetComponent<BezierPipe>());
            ctrl.UpdateMesh();

            ctrl.Init(root, body, end1, end2, Vector3.up, Vector3.up, 1, 4, 6, 0.02f, false);
            Mesh tube = body.GetComponent<MeshFilter>().sharedMesh;
            // Moving end1 and stepping a frame leaves ring 4, the end1 end of four segments, at
            // the origin. Only UpdateMesh moves it to end1's new place.
            end1.localPosition = new Vector3(0, 1, 0);
            Lab.Step();
            Lab.Near(Vector3.zero, MechanicsJobTests.RingCentre(tube, 4, 6));
            ctrl.UpdateMesh();
            Lab.Near(new Vector3(0, 1, 0), MechanicsJobTests.RingCentre(tube, 4, 6));
            ChargeJobTests.Remove(root);
        }
    }
}

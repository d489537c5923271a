/*
 * Builds ropes the way a lab scene does and checks how they attach to bodies, switch between
 * kinematic and free links, and grow or shrink. Rope hangs a rope 1 long below its object with
 * links 0.25 apart, and Body gives a unit box a Rigidbody. The test attaches an anchor and a load
 * to the rope ends, switches interaction modes, then extends the rope and sets its length,
 * stepping frames to see where the load ends up.
 */
using PicoGames.QuickRopes;
using UnityEngine;
using VLabGeneralAbility.Rope;
using Xunit;

namespace VLabGeneralAbility.Tests
{
    public partial class MechanicsJobTests
    {
        /// <summary>A rope hanging 1 down from the object at the position, links 0.25 apart, made as a lab scene makes it.</summary>
        internal static VLabRope Rope(string name, Vector3 position, string package = "pkg", string ropeMatPath = "")
        {
            var go = new GameObject(name);
            go.transform.position = position;
            var rope = go.AddComponent<VLabRope>();
            rope.SetPackageName(package);
            // A length of 1 split into 0.25 gaps gives five active links. The 0.01 sphere collider
            // setting becomes the radius of the trigger hooks placed at each end, and every
            // transform lands on the LabObject layer.
            rope.CreateRope(go, Vector3.zero, new Vector3(0, -1, 0), rope.NewSphereColliderSettings(Vector3.zero, 0.01f, (string)null),
                _linkSpacing: 0.25f, _ropeMatPath: ropeMatPath);
            return rope;
        }

        internal static Rigidbody Body(string name, Vector3 position) => ChargeJobTests.Box(name, position).AddComponent<Rigidbody>();

        [Fact]
        public void ALabRopeHoldsBodiesAtItsEndsAndChangesLength()
        {
            VLabRope r = Rope("rope", new Vector3(740, 0, 0));
            QuickRope rope = r.GetRope;
            Assert.Equal(5, rope.ActiveLinkCount);
            Assert.Equal("Rope", r.GetComponent<RopeRenderer>().material.name);
            Assert.All(r.GetComponentsInChildren<Transform>(), t => Assert.Equal(LayerMask.NameToLayer("LabObject"), t.gameObject.layer));
            SphereCollider startHook = r.firstIndexRBody.transform.Find("StartHook").GetComponent<SphereCollider>();
            SphereCollider endHook = r.lastIndexRBody.transform.Find("EndHook").GetComponent<SphereCollider>();
            Assert.True(startHook.isTrigger && endHook.isTrigger);
            Assert.Equal(0.01f, endHook.radius);
            Lab.Near(new Vector3(740, 0, 0), startHook.transform.position);
            Lab.Near(new Vector3(740, -1, 0), endHook.transform.position);

            Rigidbody anchor = Body("rope-anchor", new Vector3(740, 0.5f, 0));
            Rigidbody load = Body("rope-load", new Vector3(740, -1.5f, 0));
            // Index 0 attaches the anchor at the start and index 1 attaches the load at the end.
            // The first link's collider is a trigger after this.
            r.SetConnectBody(0, anchor, true);
            r.SetConnectBody(1, load, false);
            Assert.True(r.firstIndexRBody.GetComponent<Collider>().isTrigger);
            // BODY makes every link kinematic and ties the load to the last link with a
            // FixedJoint. NONE clears the joint's connected body, leaves the anchor kinematic,
            // leaves the load free, and keeps the end link kinematic.
            r.Interaction(VLabRope.InteractionPos.BODY);
            Assert.All(rope.Links, l => Assert.True(l.Rigidbody.isKinematic));
            Assert.Same(r.lastIndexRBody, load.GetComponent<FixedJoint>().connectedBody);

            r.Interaction(VLabRope.InteractionPos.NONE);
            Assert.Null(load.GetComponent<FixedJoint>().connectedBody);
            Assert.True(anchor.isKinematic);
            Assert.False(load.isKinematic);
            Assert.True(r.lastIndexRBody.isKinematic);
            // Seven frames at speed 2 pay out enough rope for one more 0.25 link, making six
            // links, so the load hangs 0.25 lower at -1.75.
            r.ExtendOrRetract(2);
            Assert.Equal(2f, rope.Velocity);
            Lab.Step(7);
            Assert.Equal(6, rope.ActiveLinkCount);
            Lab.Near(new Vector3(740, -1.75f, 0), load.transform.position);

            r.ExtendOrRetract(0);
            // ChangeLength sets the length to 1.5 directly. One frame later the load sits at -2,
            // which is 0.5 below where it started.
            r.ChangeLength(1.5f);
            Assert.Equal(1.5f, rope.GetLength());
            Lab.Step();
            Lab.Near(new Vector3(740, -2f, 0), load.transform.position);
            ChargeJobTests.Remove(r, anchor, load);
        }
    }
}

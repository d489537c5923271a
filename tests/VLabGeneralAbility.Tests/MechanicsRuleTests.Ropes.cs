/*
 * Checks VLabRope, a wrapper over a QuickRopes rope built by MechanicsJobTests.Rope: calls on a
 * wrapper with no rope, speed while inactive, asset loading from a package, length rounding, and
 * which end bodies become kinematic or jointed for each interaction point. Each test removes its
 * ropes and bodies at the end.
 */
using PicoGames.QuickRopes;
using UnityEngine;
using VLabGeneralAbility.Rope;
using Xunit;

namespace VLabGeneralAbility.Tests
{
    public partial class MechanicsRuleTests
    {
        [Fact]
        public void ARopeIgnoresLengthChangesBeforeItExistsAndSpeedsWhileItIsInactive()
        {
            var go = new GameObject("rope-none");
            go.transform.position = new Vector3(745, 0, 0);
            var none = go.AddComponent<VLabRope>();
            // With no rope built, the length and collider calls change nothing and GetRope stays
            // null.
            none.ExtendOrRetract(2);
            none.ChangeLength(3);
            none.ResizeColliderHeight(1);
            Assert.Null(none.GetRope);

            VLabRope r = MechanicsJobTests.Rope("rope-idle", new Vector3(750, 0, 0));
            r.gameObject.SetActive(false);
            // On an inactive rope ExtendOrRetract leaves the velocity at 0; once the rope is
            // active again, ten steps give five active links.
            r.ExtendOrRetract(2);
            Assert.Equal(0f, r.GetRope.Velocity);
            r.gameObject.SetActive(true);
            Lab.Step(10);
            Assert.Equal(5, r.GetRope.ActiveLinkCount);
            ChargeJobTests.Remove(none, r);
        }

        [Fact]
        public void RopeAssetsLoadFromThePackageAndAnEmptyPathOrPackageLoadsNothing()
        {
            // An empty package name loads neither a renderer nor a physics material, even with a
            // valid path; with a package the material loads, but an empty material path still
            // gives none.
            VLabRope noPackage = MechanicsJobTests.Rope("rope-nopkg", new Vector3(752, 0, 0), "", "Material/Hologram");
            Assert.Null(noPackage.GetComponent<RopeRenderer>().material);
            Assert.Null(noPackage.NewBoxColliderSettings(Vector3.zero, Vector3.one, "Material/Hologram").physicsMaterial);

            VLabRope packaged = MechanicsJobTests.Rope("rope-pkg", new Vector3(753, 0, 0), "GenernalResource", "Material/Hologram");
            Assert.Equal("Hologram", packaged.GetComponent<RopeRenderer>().material.name);
            Assert.Null(packaged.NewCapsuleColliderSettings(Vector3.zero, 0.1f, 1f, _physicMat: "").physicsMaterial);
            ChargeJobTests.Remove(noPackage, packaged);
        }

        [Fact]
        public void ChangingRopeLengthRoundsToWholeLinksAndStopsAtTheStartingCount()
        {
            Lab.Step();
            VLabRope r = MechanicsJobTests.Rope("rope-length", new Vector3(755, 0, 0));
            QuickRope rope = r.GetRope;
            // The asserted lengths are multiples of 0.25: 1.3 goes up to 1.5, 1.2 to 1.25, and 0.2
            // stops at 1 instead of shrinking further.
            r.ChangeLength(1.3f);
            Assert.Equal(1.5f, rope.GetLength());
            r.ChangeLength(1.2f);
            Assert.Equal(1.25f, rope.GetLength());
            r.ChangeLength(0.2f);
            Assert.Equal(1f, rope.GetLength());
            ChargeJobTests.Remove(r);
        }

        [Fact]
        public void GrabbingOneRopeEndPinsAStaticBodyAtTheOtherAndTrailsAFreeOne()
        {
            VLabRope r = MechanicsJobTests.Rope("rope-grab", new Vector3(758, 0, 0));
            Rigidbody top = MechanicsJobTests.Body("rope-top", new Vector3(758, 0.5f, 0));
            Rigidbody bottom = MechanicsJobTests.Body("rope-bottom", new Vector3(758, -1.5f, 0));
            r.SetConnectBody(0, top, true);
            r.SetConnectBody(1, bottom, true);
            // Grabbing the body leaves every link dynamic and adds no joint to the top body.
            r.Interaction(VLabRope.InteractionPos.BODY);
            Assert.DoesNotContain(r.GetRope.Links, l => l.Rigidbody.isKinematic);
            Assert.Null(top.GetComponent<FixedJoint>());

            // Grabbing the start head makes the top body kinematic and joins it by FixedJoint to
            // the first link, which stays free; the bottom body and the last link are held
            // kinematic without a joint.
            r.Interaction(VLabRope.InteractionPos.START_HEAD);
            Assert.True(top.isKinematic);
            Assert.False(r.firstIndexRBody.isKinematic);
            Assert.Same(r.firstIndexRBody, top.GetComponent<FixedJoint>().connectedBody);
            Assert.True(bottom.isKinematic && r.lastIndexRBody.isKinematic);
            Assert.Null(bottom.GetComponent<FixedJoint>());

            // After the bottom is disconnected its link's collider is no longer a trigger; with
            // the top set non-static, grabbing the end head holds only the last link, and the top
            // keeps its joint to the first link.
            r.RemoveConnectBody(1);
            Assert.False(r.lastIndexRBody.GetComponent<Collider>().isTrigger);
            r.SetConnectBody(0, top, false);
            r.Interaction(VLabRope.InteractionPos.END_HEAD);
            Assert.True(r.lastIndexRBody.isKinematic);
            Assert.False(top.isKinematic || r.firstIndexRBody.isKinematic);
            Assert.Same(r.firstIndexRBody, top.GetComponent<FixedJoint>().connectedBody);
            ChargeJobTests.Remove(r, top, bottom);
        }
    }
}

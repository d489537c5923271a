/*
 * Checks particle physics built on BulletSharp: PhysicsSystem turns a container's collider path
 * into a world, and BulletSolidParticle turns a particle's collider into a body that falls in that
 * world frame by frame. The tests cover refused set-up with its logged errors, where the floor
 * ends up under tilt and nested paths, how bodies are recovered and re-entered, and bounds under
 * scaling. Containers and particles come from MechanicsJobTests.Container and Particle, each test
 * at its own x.
 */
using BulletSharp;
using UnityEngine;
using Xunit;

namespace VLabGeneralAbility.Tests
{
    public partial class MechanicsRuleTests
    {
        [Fact]
        public void AContainerWithAMissingPathANegativeFrictionOrAnUnknownColliderTypeGetsNoWorld()
        {
            GameObject container = MechanicsJobTests.Container("bad-beaker", new Vector3(705, 0, 0), typeof(BoxCollider));
            var system = container.AddComponent<PhysicsSystem>();
            using (var log = new LogCapture())
            {
                // InitPhysicsSystem takes a path, a collider type and a friction. Each of the
                // three bad values here returns false and logs its own error.
                Assert.False(system.InitPhysicsSystem("Lid", 0, 0.5f));
                Assert.True(log.Has(LogType.Error, "InitPhysicsSystem ERROR : 无法找到路径对象 path = Lid"));
                Assert.False(system.InitPhysicsSystem("Coll", 0, -1f));
                Assert.True(log.Has(LogType.Error, "InitPhysicsSystem ERROR : 摩擦力不能小于0 Friction = -1"));
                Assert.False(system.InitPhysicsSystem("Coll", 2, 0.5f));
                Assert.True(log.Has(LogType.Error, "InitPhysicsSystem ERROR : 碰撞盒类型错误，正确参数为 0: box 1 : mesh"));
            }
            // Since no world was made, DetectClosestWorld finds none for the container.
            Assert.Null(system.GetWorld());
            Assert.Null(PhysicsSystem.DetectClosestWorld(container.transform));
            ChargeJobTests.Remove(system);
        }

        [Fact]
        public void AParticlePathWithoutASphereOrBoxColliderIsRefused()
        {
            var go = new GameObject("odd-grain");
            go.transform.position = new Vector3(707, 0, 0);
            // Stick carries only a capsule and Cube a box; the test expects a missing path and the
            // capsule path to be refused, and the box path to be accepted.
            ChargeJobTests.Child(go, "Stick").AddComponent<CapsuleCollider>();
            ChargeJobTests.Child(go, "Cube").AddComponent<BoxCollider>();
            var grain = go.AddComponent<BulletSolidParticle>();
            using (var log = new LogCapture())
            {
                Assert.False(grain.InitColliderPath("Rod"));
                Assert.True(log.Has(LogType.Error, "InitColliderPath ERROR : 无法找到路径对象 path = Rod"));
                Assert.False(grain.InitColliderPath("Stick"));
                Assert.True(log.Has(LogType.Error, "InitColliderPath ERROR : 路径上没有挂载Sphere或者Box碰撞盒 path = Stick"));
                // An empty path also fails and leaves no shape.
                Assert.False(grain.InitColliderPath(""));
                Assert.Null(grain.GetShape());
            }
            // Cube gives a BoxShape, and GetTransform returns the Cube child rather than the
            // particle's root.
            Assert.True(grain.InitColliderPath("Cube"));
            Assert.IsType<BoxShape>(grain.GetShape());
            Assert.Same(go.transform.Find("Cube"), grain.GetTransform());
            ChargeJobTests.Remove(grain);
        }

        [Fact]
        public void InATiltedContainerAParticleFallsWorldDownOntoAMeshColliderHull()
        {
            GameObject container = MechanicsJobTests.Container("tilted-beaker", new Vector3(710, 0, 0), typeof(MeshCollider));
            // The floor moves -0.45 along local x and is made 0.1 thin in x. The container's
            // quarter-turn about z maps local x to world y, so the floor's centre ends at world y
            // -0.45 with its thin side facing up.
            Transform floor = container.transform.Find("Coll/Floor");
            floor.localPosition = new Vector3(-0.45f, 0, 0);
            floor.localScale = new Vector3(0.1f, 1, 1);
            // Turned about its thin axis, the floor stays a floor only if its turn is taken relative to the container.
            floor.localRotation = Quaternion.Euler(90, 0, 0);
            container.transform.rotation = Quaternion.Euler(0, 0, 90);
            var system = container.AddComponent<PhysicsSystem>();
            // Collider type 1 builds a convex hull shape from the mesh collider.
            Assert.True(system.InitPhysicsSystem("Coll", 1, 0.5f));
            Assert.IsType<ConvexHullShape>(system.CollisionShapes[0]);

            BulletSolidParticle grain = MechanicsJobTests.Particle("tilted-grain", new Vector3(710, 0.2f, 0));
            Lab.Step(270);
            // The expected rest at y -0.35 is 0.1 above the floor's centre, with x still 710, so
            // the grain fell along world down.
            Assert.Equal(-0.35f, grain.transform.position.y, 2);
            Assert.Equal(710f, grain.transform.position.x, 2);
            ChargeJobTests.Remove(grain, system);
        }

        [Fact]
        public void AParticleThatJumpsThroughTheFloorInOneStepIsPutBack()
        {
            GameObject container = MechanicsJobTests.Container("thin-beaker", new Vector3(700, 0, 0), typeof(BoxCollider));
            var system = container.AddComponent<PhysicsSystem>();
            system.InitPhysicsSystem("Coll", 0, 0.5f);
            BulletSolidParticle grain = MechanicsJobTests.Particle("fast-grain", new Vector3(700, 0.2f, 0));
            // Three steps let the body form; its y is kept before the body is sent to y -80 in a
            // single move.
            Lab.Step(3);
            float y = grain.transform.position.y;
            BulletSharp.Math.Matrix below = grain.target.WorldTransform;
            below.Origin = new BulletSharp.Math.Vector3(0, -80, 0);
            grain.target.WorldTransform = below;
            // After one step the body still exists and the particle is back at the kept y, to
            // three places.
            Lab.Step();
            Assert.NotNull(grain.target);
            Assert.Equal(y, grain.transform.position.y, 3);
            ChargeJobTests.Remove(grain, system);
        }

        [Fact]
        public void APickedUpParticleLeavesTheWorldAndEntersAgainOnlyInsideTheContainer()
        {
            GameObject container = MechanicsJobTests.Container("pick-beaker", new Vector3(713, 0, 0), typeof(BoxCollider));
            var system = container.AddComponent<PhysicsSystem>();
            system.InitPhysicsSystem("Coll", 0, 0.5f);
            BulletSolidParticle grain = MechanicsJobTests.Particle("pick-grain", new Vector3(713, 0.2f, 0));
            int entered = 0;
            grain.SetIntoBulletAction(id => entered++);
            Lab.Step(5);

            // PickUpSoild removes the particle's body, leaving one collision object in the world.
            grain.PickUpSoild();
            Assert.Null(grain.target);
            Assert.Equal(1, system.GetWorld().NumCollisionObjects);
            // At x 716, 3 units from the container at 713, turning the system back on creates no
            // body and the particle stays at y 0.2.
            grain.transform.position = new Vector3(716, 0.2f, 0);
            grain.SetSystemStatus(true);
            Lab.Step();
            Assert.Null(grain.target);
            Assert.Equal(0.2f, grain.transform.position.y, 3);

            // Back over the container the particle re-enters: the entry callback has now run
            // twice, the world holds two objects again and the grain has fallen.
            grain.transform.position = new Vector3(713, 0.2f, 0);
            Lab.Step(20);
            Assert.Equal(2, entered);
            Assert.Equal(2, system.GetWorld().NumCollisionObjects);
            Assert.True(grain.transform.position.y < 0.2f);
            ChargeJobTests.Remove(grain, system);
        }

        [Fact]
        public void AParticleThatFallsOutOfAContainerStopsUprightAtTableHeight()
        {
            // With no collider type the world has no collision objects, so nothing holds the
            // grain.
            GameObject container = MechanicsJobTests.Container("open-beaker", new Vector3(716, 0, 0), null);
            var system = container.AddComponent<PhysicsSystem>();
            Assert.True(system.InitPhysicsSystem("Coll", 0, 0.5f));
            Assert.Equal(0, system.GetWorld().NumCollisionObjects);
            BulletSolidParticle grain = MechanicsJobTests.Particle("lost-grain", new Vector3(716, 0.2f, 0));
            grain.transform.rotation = Quaternion.Euler(0, 0, 30);
            // After 150 steps, 3 s, the particle is switched off and has no body; it sits at y 0
            // below its start, and its 30 degree tilt is reset to upright.
            Lab.Step(150);
            Assert.False(grain._switch);
            Assert.Null(grain.target);
            Assert.Equal(0, system.GetWorld().NumCollisionObjects);
            Lab.Near(new Vector3(716, 0, 0), grain.transform.position);
            Assert.Equal(Quaternion.identity, grain.transform.rotation);
            ChargeJobTests.Remove(grain, system);
        }

        [Fact]
        public void TheContainerBoundsAreRebuiltWhenTheScaleSettingChanges()
        {
            GameObject container = MechanicsJobTests.Container("scaled-beaker", new Vector3(719, 0, 0), null);
            var system = container.AddComponent<PhysicsSystem>();
            system.InitPhysicsSystem("Coll", 0, 0.5f);
            // Extents start at (0.5, 0.51, 0.5). Doubling the Coll scale and setting SuoFangBiLi
            // to 2 gives (1, 1.01, 1), which fits 0.5 × scale on each axis plus 0.01 on y.
            Lab.Near(new Vector3(0.5f, 0.51f, 0.5f), system.GetBounds().extents);
            // The old value is kept and put back in finally, because the settings store is shared
            // across tests.
            object scale = Lab.Settings.GetValue("SuoFangBiLi");
            try
            {
                container.transform.Find("Coll").localScale = Vector3.one * 2;
                Lab.Settings.SetValue("SuoFangBiLi", 2f);
                Lab.Near(new Vector3(1, 1.01f, 1), system.GetBounds().extents);
            }
            finally
            {
                Lab.Settings.SetValue("SuoFangBiLi", scale);
            }
            ChargeJobTests.Remove(system);
        }

        [Fact]
        public void ABoxFloorUnderANestedPathLiesWhereItIsInTheContainer()
        {
            GameObject container = MechanicsJobTests.Container("deep-beaker", new Vector3(722, 0, 0), typeof(BoxCollider));
            // Coll is lowered 0.2 inside the container, and the expected rest at y -0.55 follows
            // the floor down with it.
            container.transform.Find("Coll").localPosition = new Vector3(0, -0.2f, 0);
            var system = container.AddComponent<PhysicsSystem>();
            Assert.True(system.InitPhysicsSystem("Coll", 0, 0.5f));
            BulletSolidParticle grain = MechanicsJobTests.Particle("deep-grain", new Vector3(722, 0.2f, 0));
            Lab.Step(270);
            Assert.Equal(-0.55f, grain.transform.position.y, 2);
            ChargeJobTests.Remove(grain, system);
        }
    }
}

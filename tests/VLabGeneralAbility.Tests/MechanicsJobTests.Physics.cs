/*
 * Checks a container-based physics world. Container builds a "Coll" child holding a unit-cube mesh
 * as the bounds, with an optional floor collider beneath it. Particle builds an enabled particle
 * whose child "Ball" has a 0.05 sphere collider. The test creates the world from the container,
 * then steps frames: the particle joins that world by itself during the first frame, falls, and
 * comes to rest on the floor.
 */
using UnityEngine;
using Xunit;

namespace VLabGeneralAbility.Tests
{
    public partial class MechanicsJobTests
    {
        /// <summary>A container whose child "Coll" holds a unit cube mesh (its bounds) and a floor collider.</summary>
        internal static GameObject Container(string name, Vector3 position, System.Type floorCollider)
        {
            var container = new GameObject(name);
            container.transform.position = position;
            GameObject coll = ChargeJobTests.Child(container, "Coll");
            coll.AddComponent<MeshFilter>().sharedMesh = OpticsJobTests.Cube();
            // With no floor type, the container has bounds but nothing to stand on.
            if (floorCollider == null) return container;
            GameObject floor = ChargeJobTests.Child(coll, "Floor");
            // The floor slab is 0.1 thick and centred at -0.45, so its top lies at -0.4 inside the
            // container.
            floor.transform.localPosition = new Vector3(0, -0.45f, 0);
            floor.transform.localScale = new Vector3(1, 0.1f, 1);
            var collider = floor.AddComponent(floorCollider);
            // A MeshCollider has no shape until it is given a mesh, so it gets the same cube.
            if (collider is MeshCollider mesh) mesh.sharedMesh = OpticsJobTests.Cube();
            return container;
        }

        /// <summary>A particle with a ball of radius 0.05 on its child "Ball", ready to enter a world.</summary>
        internal static BulletSolidParticle Particle(string name, Vector3 position)
        {
            var go = new GameObject(name);
            go.transform.position = position;
            ChargeJobTests.Child(go, "Ball").AddComponent<SphereCollider>().radius = 0.05f;
            var particle = go.AddComponent<BulletSolidParticle>();
            Assert.True(particle.InitColliderPath("Ball"));
            particle.SetSystemStatus(true);
            return particle;
        }

        [Fact]
        public void AParticleInsideAContainerEntersItsWorldAndFallsOntoTheFloor()
        {
            GameObject container = Container("beaker", new Vector3(702, 0, 0), typeof(BoxCollider));
            var system = container.AddComponent<PhysicsSystem>();
            // The world is built from the "Coll" path, and at first it holds one collision object,
            // the floor. DetectClosestWorld then finds this system from the container's transform.
            Assert.True(system.InitPhysicsSystem("Coll", 0, 0.5f));
            system.SetSystemStatus(true);
            Assert.Equal(1, system.GetWorld().NumCollisionObjects);
            Assert.Same(system, PhysicsSystem.DetectClosestWorld(container.transform));

            BulletSolidParticle grain = Particle("grain", new Vector3(702, 0.2f, 0));
            int entered = 0;
            grain.EnterBulletSys.AddListener(() => entered++);
            // After one frame the grain has entered the world exactly once, has a target, and adds
            // a second collision object.
            Lab.Step();
            Assert.Equal(1, entered);
            Assert.NotNull(grain.target);
            Assert.Equal(2, system.GetWorld().NumCollisionObjects);
            Lab.Step(20);
            Assert.True(grain.transform.position.y < 0.2f);

            Lab.Step(250);
            // After 271 frames the ball rests with its centre at -0.35, which is the floor top of
            // -0.4 plus the 0.05 radius. It has not drifted in x and has not entered a second
            // time.
            Assert.Equal(-0.35f, grain.transform.position.y, 2);
            Assert.Equal(702f, grain.transform.position.x, 2);
            Assert.Equal(1, entered);
            Assert.Equal(0.02f, new BulletClock().Update());
            Assert.Equal(100f, BulletPhysicsConst.WORLD_SCALE);
            ChargeJobTests.Remove(grain, system);
        }
    }
}

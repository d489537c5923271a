/*
 * Drives light rays through the lab: a laser refracted by a turned glass block, with its angle
 * labels, and a single-colour lamp whose beam stops on a screen and places a spot there. Body
 * builds a block from ChargeJobTests.Box plus the unit Cube mesh and calls Init on it, Beam puts a
 * light component on a new object, and Points reads back a drawn line's positions. Each test
 * lights the source, steps once, and then reads the named line child that the light created.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using VLabGeneralAbility.LitComp;
using Xunit;

namespace VLabGeneralAbility.Tests
{
    /// <summary>One test a job of optics and light (A4), through the player loop, the lab's container and files.</summary>
    public partial class OpticsJobTests
    {
        /// <summary>A cube 1 on a side centred on its origin, as triangles.</summary>
        internal static Mesh Cube()
        {
            var mesh = new Mesh();
            // Vertex i takes x, y and z from bits 0, 1 and 2, so 5 (binary 101) is (0.5, −0.5,
            // 0.5).
            mesh.vertices = Enumerable.Range(0, 8).Select(i => new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f)).ToArray();
            // Twelve triangles, two per face, make up the 36 indices.
            mesh.triangles = new[] { 0, 2, 3, 0, 3, 1, 4, 5, 7, 4, 7, 6, 0, 4, 6, 0, 6, 2, 1, 3, 7, 1, 7, 5, 0, 1, 5, 0, 5, 4, 2, 6, 7, 2, 7, 3 };
            mesh.RecalculateBounds();
            return mesh;
        }

        /// <summary>A glass block (or polarizer) that light passes through, with its collider and mesh.</summary>
        internal static T Body<T>(string name, Vector3 position, float reflect = 0.5f, float refract = 0.5f) where T : ReLitObj
        {
            var go = ChargeJobTests.Box(name, position);
            var mesh = go.AddComponent<MeshFilter>();
            mesh.sharedMesh = Cube();
            var body = go.AddComponent<T>();
            // Init receives the reflect and refract shares together with the mesh filter; the
            // screen test passes 0 for both.
            body.Init(reflect, refract, mesh);
            return body;
        }

        internal static T Beam<T>(string name, Vector3 position) where T : BaseLit
        {
            var lit = new GameObject(name).AddComponent<T>();
            lit.transform.position = position;
            return lit;
        }

        internal static Vector3[] Points(Transform line)
        {
            var renderer = line.GetComponent<LineRenderer>();
            // Returns every position the LineRenderer holds, in its stored order.
            return Enumerable.Range(0, renderer.positionCount).Select(renderer.GetPosition).ToArray();
        }

        [Fact]
        public void ALaserBeamIsTracedThroughGlassWithItsAngles()
        {
            var eye = Lab.MainCamera();
            var glass = Body<ReLitObj>("glass", new Vector3(300, 0, 0));
            // Turned 30°, the front face meets the beam at 30° incidence, which is the first label
            // asserted below.
            glass.transform.rotation = Quaternion.Euler(0, 30, 0);
            var laser = Beam<LaserLit>("laser", new Vector3(300, 0, -2));
            laser.Init(Color.red);
            laser.SetLineWidth();
            laser.SetLitRay(Vector3.zero, Vector3.forward);
            laser.SetOnOff(true);
            Lab.Step();

            Vector3[] beam = Points(laser.transform.Find("LaserLitLine_0"));
            Lab.Near(new Vector3(300, 0, -2), beam[0]);
            // −0.577 is where the ray along x = 300 meets that face of a unit cube turned 30°: the
            // face is 0.5 from the centre, and 0.5 / cos 30° = 0.577.
            Assert.Equal(-0.577f, beam[1].z, 3);
            string[] labels = laser.GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text).ToArray();
            Assert.Contains("30°", labels);
            Assert.Contains("18°", labels);
            ChargeJobTests.Remove(eye, glass, laser);
        }

        [Fact]
        public void SingleColourLightIsDrawnAndLightsASpotOnAScreen()
        {
            var screen = Body<ReLitObj>("screen", new Vector3(320, 0, 0), 0f, 0f);
            screen.gameObject.layer = LayerMask.NameToLayer("Screen");
            var lamp = Beam<SingleColorLit>("lamp", new Vector3(320, 0, -2));
            lamp.Init(new Color(1, 0, 0, 0.8f));
            lamp.SetLitRay(Vector3.zero, Vector3.forward);
            lamp.SetOnOff(true);
            Lab.Step();

            Transform ray = lamp.transform.Find("SingleLitLine_0");
            Vector3[] points = Points(ray);
            // The beam ends at z = −0.5, the front face of the unit cube centred at z = 0.
            Lab.Near(new Vector3(320, 0, -0.5f), points[1]);
            // The line keeps the 0.8 alpha passed to Init, while the spot asserted below has 0.5.
            Assert.Equal(0.8f, ray.GetComponent<LineRenderer>().material.color.a, 4);
            // The spot is looked up by the name lampSpots and removed through its parent.
            Projector spot = GameObject.Find("lampSpots").GetComponentInChildren<Projector>();
            Assert.True(spot.gameObject.activeSelf);
            Lab.Near(points[1], spot.transform.position);
            Assert.Equal(0.5f, spot.material.color.a, 4);

            // Turning the lamp off hides the spot at once, without a step.
            lamp.SetOnOff(false);
            Assert.False(spot.gameObject.activeSelf);
            ChargeJobTests.Remove(screen, lamp, spot.transform.parent);
        }
    }
}

// Stand-in for UnityEngine.GeometryUtility: frustum planes from a camera's matrices and the box-against-planes
// test, with Unity's conventions (planes left, right, bottom, top, near, far; normals pointing inward).
namespace UnityEngine
{
    public static class GeometryUtility
    {
        public static Plane[] CalculateFrustumPlanes(Camera camera) =>
            CalculateFrustumPlanes(camera.projectionMatrix * camera.worldToCameraMatrix);

        /// <summary>The six planes of the clip volume -w ≤ x, y, z ≤ w of a world-to-clip matrix.</summary>
        static Plane[] CalculateFrustumPlanes(Matrix4x4 m)
        {
            var x = new Vector4(m.m00, m.m01, m.m02, m.m03);
            var y = new Vector4(m.m10, m.m11, m.m12, m.m13);
            var z = new Vector4(m.m20, m.m21, m.m22, m.m23);
            var w = new Vector4(m.m30, m.m31, m.m32, m.m33);
            return new[] { ToPlane(w + x), ToPlane(w - x), ToPlane(w + y), ToPlane(w - y), ToPlane(w + z), ToPlane(w - z) };
        }

        static Plane ToPlane(Vector4 p)
        {
            float length = new Vector3(p.x, p.y, p.z).magnitude;
            return new Plane { normal = new Vector3(p.x, p.y, p.z) / length, distance = p.w / length };
        }

        /// <summary>False if the box lies wholly behind any plane, else true: a box just outside near an edge may pass, as in Unity.</summary>
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            foreach (Plane plane in planes)
            {
                Vector3 n = plane.normal, e = bounds.extents;
                float reach = Mathf.Abs(n.x) * e.x + Mathf.Abs(n.y) * e.y + Mathf.Abs(n.z) * e.z;
                if (plane.GetDistanceToPoint(bounds.center) + reach < 0f) return false;
            }
            return true;
        }
    }
}

// Stand-in for IW3DUtils, the helper of the "Interactive Water 3D" asset (the lab's modified copy, with
// ResetGridPlane): it builds the water's grid mesh and its cameras and does the planar-reflection maths.
using UnityEngine;

public static class IW3DUtils
{
    /// <summary>
    /// Gives go a grid mesh of grid×grid cells spanning width (x) by height (z) on its local XZ plane, starting
    /// at offset and facing +y, and a MeshRenderer using mat.
    /// </summary>
    public static void CreateGridPlane(GameObject go, Material mat, int grid, float width, float height, Vector3 offset)
    {
        MeshFilter filter = go.GetComponent<MeshFilter>() ?? go.AddComponent<MeshFilter>();
        MeshRenderer renderer = go.GetComponent<MeshRenderer>() ?? go.AddComponent<MeshRenderer>();
        var mesh = new Mesh { name = "IW3D Grid" };
        FillGrid(mesh, grid, width, height, offset);
        filter.sharedMesh = mesh;
        renderer.sharedMaterial = mat;
    }

    /// <summary>Rebuilds the grid mesh of go's MeshFilter with a new size and offset.</summary>
    public static void ResetGridPlane(GameObject go, int grid, float width, float height, Vector3 offset)
    {
        MeshFilter filter = go.GetComponent<MeshFilter>() ?? go.AddComponent<MeshFilter>();
        if (filter.sharedMesh == null) filter.sharedMesh = new Mesh { name = "IW3D Grid" };
        FillGrid(filter.sharedMesh, grid, width, height, offset);
    }

    /// <summary>
    /// A child camera of parent, one unit above it and looking down its -y axis, that draws the cullingMask
    /// layers from there to one unit below the plane, orthographically, on transparent black.
    /// </summary>
    public static Camera CreateOrthographicCamera(Transform parent, LayerMask cullingMask, float orthographicSize)
    {
        var go = new GameObject("IW3D OrthographicCamera");
        go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(0f, 1f, 0f);
        go.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
        Camera camera = go.AddComponent<Camera>();
        camera.orthographic = true;
        camera.orthographicSize = orthographicSize;
        camera.cullingMask = cullingMask.value;
        camera.clearFlags = CameraClearFlags.SolidColor;
        camera.backgroundColor = new Color(0f, 0f, 0f, 0f);
        camera.nearClipPlane = 0.01f;
        camera.farClipPlane = 2f;
        return camera;
    }

    /// <summary>Copies the clear settings and the projection settings of src to dst (nothing if dst is null).</summary>
    public static void SyncCameraParameters(Camera src, Camera dst)
    {
        if (dst == null) return;
        dst.clearFlags = src.clearFlags;
        dst.backgroundColor = src.backgroundColor;
        dst.farClipPlane = src.farClipPlane;
        dst.nearClipPlane = src.nearClipPlane;
        dst.orthographic = src.orthographic;
        dst.fieldOfView = src.fieldOfView;
        dst.aspect = src.aspect;
        dst.orthographicSize = src.orthographicSize;
    }

    /// <summary>
    /// The reflection across the plane n·p + d = 0 given as (n.x, n.y, n.z, d) with n of unit length:
    /// p' = p − 2(n·p + d)n. For the plane z = 2 facing +z, (0, 0, 5) goes to (0, 0, −1).
    /// </summary>
    public static void CalculateReflectionMatrix(ref Matrix4x4 m, Vector4 plane)
    {
        float x = plane.x, y = plane.y, z = plane.z, d = plane.w;
        m.m00 = 1f - 2f * x * x;
        m.m01 = -2f * x * y;
        m.m02 = -2f * x * z;
        m.m03 = -2f * d * x;
        m.m10 = -2f * y * x;
        m.m11 = 1f - 2f * y * y;
        m.m12 = -2f * y * z;
        m.m13 = -2f * d * y;
        m.m20 = -2f * z * x;
        m.m21 = -2f * z * y;
        m.m22 = 1f - 2f * z * z;
        m.m23 = -2f * d * z;
        m.m30 = 0f;
        m.m31 = 0f;
        m.m32 = 0f;
        m.m33 = 1f;
    }

    /// <summary>
    /// The world plane through pos + normal·clipOffset with that normal, in cam's camera space as (n, d), the
    /// normal flipped when sideSign is negative: the clip plane that CalculateObliqueMatrix takes.
    /// </summary>
    public static Vector4 CameraSpacePlane(Camera cam, Vector3 pos, Vector3 normal, float sideSign, float clipOffset)
    {
        Matrix4x4 m = cam.worldToCameraMatrix;
        Vector3 point = m.MultiplyPoint(pos + normal * clipOffset);
        Vector3 n = m.MultiplyVector(normal).normalized * sideSign;
        return new Vector4(n.x, n.y, n.z, -Vector3.Dot(point, n));
    }

    static void FillGrid(Mesh mesh, int grid, float width, float height, Vector3 offset)
    {
        int side = grid + 1;
        var vertices = new Vector3[side * side];
        for (int j = 0; j < side; j++)
            for (int i = 0; i < side; i++)
                vertices[j * side + i] = offset + new Vector3(width * i / grid, 0f, height * j / grid);
        var triangles = new int[grid * grid * 6];
        int t = 0;
        for (int j = 0; j < grid; j++)
        {
            for (int i = 0; i < grid; i++)
            {
                int corner = j * side + i;
                // Clockwise seen from above, which is Unity's front face.
                triangles[t++] = corner;
                triangles[t++] = corner + side;
                triangles[t++] = corner + side + 1;
                triangles[t++] = corner;
                triangles[t++] = corner + side + 1;
                triangles[t++] = corner + 1;
            }
        }
        mesh.Clear();
        mesh.vertices = vertices;
        mesh.triangles = triangles;
        mesh.RecalculateBounds();
    }
}

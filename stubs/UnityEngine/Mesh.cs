// Stand-ins for UnityEngine.Mesh, MeshFilter and the renderers. A mesh keeps its vertices and triangles
// and works out its bounds; a renderer reports the world bounds of its object's mesh and keeps its
// materials. Nothing is drawn.

namespace UnityEngine
{
    public class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        int[] m_Triangles = new int[0];

        /// <summary>A copy, as in Unity: change it and assign it back.</summary>
        public Vector3[] vertices
        {
            get => (Vector3[])m_Vertices.Clone();
            set => m_Vertices = (Vector3[])(value ?? new Vector3[0]).Clone();
        }

        public int[] triangles
        {
            get => (int[])m_Triangles.Clone();
            set => m_Triangles = (int[])(value ?? new int[0]).Clone();
        }

        public int vertexCount => m_Vertices.Length;
        public Bounds bounds { get; set; }

        public void Clear()
        {
            m_Vertices = new Vector3[0];
            m_Triangles = new int[0];
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0)
            {
                bounds = new Bounds();
                return;
            }
            var b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (Vector3 v in m_Vertices) b.Encapsulate(v);
            bounds = b;
        }
    }

    public class MeshFilter : Component
    {
        Mesh m_Mesh;
        bool m_OwnsMesh;

        public Mesh sharedMesh
        {
            get => m_Mesh;
            set { m_Mesh = value; m_OwnsMesh = false; }
        }

        /// <summary>This filter's own copy of the shared mesh, made on first use, as in Unity.</summary>
        public Mesh mesh
        {
            get
            {
                if (!m_OwnsMesh && m_Mesh != null) m_Mesh = Instantiate(m_Mesh);
                m_OwnsMesh = true;
                return m_Mesh;
            }
            set { m_Mesh = value; m_OwnsMesh = true; }
        }
    }

    public class Renderer : Component
    {
        Material m_Shared;
        bool m_OwnsMaterial;

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get => m_Shared;
            set { m_Shared = value; m_OwnsMaterial = false; }
        }

        /// <summary>This renderer's own copy of the shared material, made on first use (a blank one if none).</summary>
        public Material material
        {
            get
            {
                if (!m_OwnsMaterial) m_Shared = m_Shared != null ? new Material(m_Shared) : new Material((Shader)null);
                m_OwnsMaterial = true;
                return m_Shared;
            }
            set { m_Shared = value; m_OwnsMaterial = true; }
        }

        /// <summary>The world box around the corners of the object's mesh bounds; the object's position if it has no mesh.</summary>
        public Bounds bounds
        {
            get
            {
                Mesh mesh = GetComponent<MeshFilter>()?.sharedMesh;
                if (mesh == null) return new Bounds(transform.position, Vector3.zero);
                Bounds local = mesh.bounds;
                var world = new Bounds(transform.TransformPoint(local.center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                    world.Encapsulate(transform.TransformPoint(local.center + Vector3.Scale(local.extents,
                        new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1))));
                return world;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    /// <summary>Editor drawing aids: the stand-in draws nothing.</summary>
    public static class Gizmos
    {
        public static void DrawSphere(Vector3 center, float radius)
        {
        }
    }
}

// Stand-ins for UnityEngine.Mesh, MeshFilter and the renderers. A mesh keeps its vertices and triangles
// and works out its bounds; a renderer reports the world bounds of its object's mesh and keeps its
// materials. Nothing is drawn.

namespace UnityEngine
{
    public class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        int[] m_Triangles = new int[0];
        Vector3[] m_Normals = new Vector3[0];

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

        public Vector3[] normals
        {
            get => (Vector3[])m_Normals.Clone();
            set => m_Normals = (Vector3[])(value ?? new Vector3[0]).Clone();
        }

        /// <summary>Each vertex's normal: the sum of its triangles' normals (area-weighted), normalised.</summary>
        public void RecalculateNormals()
        {
            m_Normals = new Vector3[m_Vertices.Length];
            for (int i = 0; i + 2 < m_Triangles.Length; i += 3)
            {
                int a = m_Triangles[i], b = m_Triangles[i + 1], c = m_Triangles[i + 2];
                Vector3 n = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
                m_Normals[a] += n;
                m_Normals[b] += n;
                m_Normals[c] += n;
            }
            for (int i = 0; i < m_Normals.Length; i++) m_Normals[i] = m_Normals[i].normalized;
        }
        public Bounds bounds { get; set; }

        public void Clear()
        {
            m_Vertices = new Vector3[0];
            m_Triangles = new int[0];
        }

        /// <summary>One mesh of the given meshes, each placed by its matrix; entries without a mesh are skipped.</summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true)
        {
            var vertices = new System.Collections.Generic.List<Vector3>();
            var triangles = new System.Collections.Generic.List<int>();
            foreach (CombineInstance part in combine)
            {
                if (part.mesh == null) continue;
                foreach (int index in part.mesh.m_Triangles) triangles.Add(vertices.Count + index);
                foreach (Vector3 v in part.mesh.m_Vertices) vertices.Add(part.transform.MultiplyPoint3x4(v));
            }
            m_Vertices = vertices.ToArray();
            m_Triangles = triangles.ToArray();
            RecalculateBounds();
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

    /// <summary>A mesh and where it goes, for Mesh.CombineMeshes.</summary>
    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public Matrix4x4 transform { get; set; }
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
        Material[] m_Materials = new Material[0];
        readonly MaterialPropertyBlock m_PropertyBlock = new MaterialPropertyBlock();
        bool m_OwnsMaterials;

        public bool enabled { get; set; } = true;
        public Rendering.ReflectionProbeUsage reflectionProbeUsage { get; set; } = Rendering.ReflectionProbeUsage.BlendProbes;
        public Rendering.LightProbeUsage lightProbeUsage { get; set; } = Rendering.LightProbeUsage.BlendProbes;
        public bool receiveShadows { get; set; } = true;
        public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;

        /// <summary>Per-renderer values laid over its materials'; Get copies them into the block given.</summary>
        public void GetPropertyBlock(MaterialPropertyBlock properties) => properties.CopyFrom(m_PropertyBlock);
        public void SetPropertyBlock(MaterialPropertyBlock properties) => m_PropertyBlock.CopyFrom(properties);

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get => (Material[])m_Materials.Clone();
            set { m_Materials = (Material[])value.Clone(); m_OwnsMaterials = false; }
        }

        /// <summary>
        /// This renderer's own copy of its first material, made when first read after the materials were
        /// set (a blank one if none), as in Unity.
        /// </summary>
        public Material material
        {
            get
            {
                if (m_Materials.Length == 0) m_Materials = new[] { new Material((Shader)null) };
                OwnMaterials();
                return m_Materials[0];
            }
            set
            {
                sharedMaterial = value;
                m_OwnsMaterials = false;
            }
        }

        /// <summary>This renderer's own copies of its materials, made on first use, as in Unity.</summary>
        public Material[] materials
        {
            get
            {
                OwnMaterials();
                return (Material[])m_Materials.Clone();
            }
            set { m_Materials = (Material[])value.Clone(); m_OwnsMaterials = true; }
        }

        void OwnMaterials()
        {
            if (m_OwnsMaterials) return;
            m_Materials = System.Array.ConvertAll(m_Materials, m => m != null ? new Material(m) : null);
            m_OwnsMaterials = true;
        }

        /// <summary>The world box around the corners of the object's mesh bounds; the object's position if it has no mesh.</summary>
        public Bounds bounds
        {
            get
            {
                Mesh mesh = GetComponent<MeshFilter>()?.sharedMesh;
                return mesh == null ? new Bounds(transform.position, Vector3.zero) : transform.TransformBounds(mesh.bounds);
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    /// <summary>Editor drawing aids: the stand-in draws nothing.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawWireMesh(Mesh mesh, Vector3 position, Quaternion rotation, Vector3 scale)
        {
        }

        public static void DrawSphere(Vector3 center, float radius)
        {
        }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }
    }
}

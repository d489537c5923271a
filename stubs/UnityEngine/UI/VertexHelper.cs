// Stand-in for UnityEngine.UIVertex and UnityEngine.UI.VertexHelper: the vertices and triangles a graphic
// builds before they are filled into its mesh.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct UIVertex
    {
        public Vector3 position;
    }
}

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        readonly List<UIVertex> m_Vertices = new List<UIVertex>();
        readonly List<int> m_Indices = new List<int>();

        public void Clear()
        {
            m_Vertices.Clear();
            m_Indices.Clear();
        }

        public void AddVert(UIVertex v)
        {
            m_Vertices.Add(v);
        }

        public void AddTriangle(int idx0, int idx1, int idx2)
        {
            m_Indices.Add(idx0);
            m_Indices.Add(idx1);
            m_Indices.Add(idx2);
        }

        /// <summary>Replaces the list's contents with one vertex per triangle corner, three a triangle.</summary>
        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            foreach (int index in m_Indices)
            {
                stream.Add(m_Vertices[index]);
            }
        }

        /// <summary>Adds the vertices of a stream made by GetUIVertexStream, a triangle for each three.</summary>
        public void AddUIVertexTriangleStream(List<UIVertex> verts)
        {
            int start = m_Vertices.Count;
            m_Vertices.AddRange(verts);
            for (int i = 0; i + 2 < verts.Count; i += 3)
            {
                AddTriangle(start + i, start + i + 1, start + i + 2);
            }
        }

        /// <summary>Clears the mesh and puts these vertices and triangles in it, with its bounds.</summary>
        public void FillMesh(Mesh mesh)
        {
            mesh.Clear();
            var positions = new Vector3[m_Vertices.Count];
            for (int i = 0; i < positions.Length; i++)
            {
                positions[i] = m_Vertices[i].position;
            }
            mesh.vertices = positions;
            mesh.triangles = m_Indices.ToArray();
            mesh.RecalculateBounds();
        }
    }
}

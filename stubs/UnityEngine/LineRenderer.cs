// Stand-in for UnityEngine.LineRenderer: the points of a line and how it is drawn. A new line has two
// points at the origin, as in Unity.
using System;

namespace UnityEngine
{
    public class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[2];

        public float widthMultiplier { get; set; } = 1f;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public int numCapVertices { get; set; }
        public int numCornerVertices { get; set; }
        public bool useWorldSpace { get; set; } = true;
        public bool loop { get; set; }
        public LineAlignment alignment { get; set; }
        public LineTextureMode textureMode { get; set; }
        public int sortingOrder { get; set; }

        /// <summary>Keeps the first points when it shrinks; new points are at the origin.</summary>
        public int positionCount
        {
            get => m_Positions.Length;
            set => Array.Resize(ref m_Positions, Math.Max(0, value));
        }

        [Obsolete("Use positionCount instead.")]
        public void SetVertexCount(int count) => positionCount = count;

        [Obsolete("Use startWidth and endWidth instead.")]
        public void SetWidth(float start, float end)
        {
            startWidth = start;
            endWidth = end;
        }

        public void SetPosition(int index, Vector3 position) => m_Positions[index] = position;
        public Vector3 GetPosition(int index) => m_Positions[index];

        public void SetPositions(Vector3[] positions) => Array.Copy(positions, m_Positions, Math.Min(positions.Length, m_Positions.Length));
    }

    public enum LineAlignment
    {
        View,
        TransformZ,
    }

    public enum LineTextureMode
    {
        Stretch,
        Tile,
    }
}

// Stand-in for TextMeshPro's TMP_Text, TextMeshProUGUI (canvas text) and TextMeshPro (3D text): the text
// and its settings read back, and the text mesh is laid out with simple fixed metrics.
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : MaskableGraphic
    {
        static readonly Regex s_RichTextTag = new Regex("</?[A-Za-z][^<>]*>");

        [SerializeField] string m_Text;
        [SerializeField] float m_FontSize = 36f;
        [SerializeField] TextAlignmentOptions m_Alignment;
        [SerializeField] TMP_FontAsset m_FontAsset;

        protected Mesh m_mesh = new Mesh();

        /// <summary>Setting it rebuilds the mesh (once the text has woken and while it is active).</summary>
        public string text
        {
            get => m_Text;
            set
            {
                m_Text = value;
                SetAllDirty();
            }
        }

        public float fontSize
        {
            get => m_FontSize;
            set
            {
                m_FontSize = value;
                SetAllDirty();
            }
        }

        /// <summary>Kept only: the stand-in always centres the text on the origin.</summary>
        public TextAlignmentOptions alignment
        {
            get => m_Alignment;
            set => m_Alignment = value;
        }

        public TMP_FontAsset font
        {
            get => m_FontAsset;
            set => m_FontAsset = value;
        }

        public Mesh mesh => m_mesh;

        /// <summary>TMP builds its own mesh (no VertexHelper, no IMeshModifier).</summary>
        public override void SetAllDirty()
        {
            if (CanRebuild())
            {
                GenerateTextMesh();
            }
        }

        /// <summary>
        /// Builds m_mesh for the text and hands it to the CanvasRenderer. Metrics: every character advances
        /// fontSize * 0.6 along local x, each line is fontSize tall and '\n' starts the next line down; each
        /// visible (non-white-space) character is one quad (4 vertices, 2 triangles) filling its cell, in the
        /// z = 0 plane. Each line is centred on x = 0 and the block of lines on y = 0. Rich-text tags such as
        /// &lt;sub&gt; are skipped.
        /// </summary>
        protected virtual void GenerateTextMesh()
        {
            m_mesh ??= new Mesh();
            m_mesh.Clear();
            string[] lines = s_RichTextTag.Replace(m_Text ?? "", "").Replace("\r", "").Split('\n');
            float advance = m_FontSize * 0.6f;
            int visible = 0;
            foreach (string line in lines)
            {
                foreach (char c in line)
                {
                    if (!char.IsWhiteSpace(c))
                    {
                        visible++;
                    }
                }
            }
            var vertices = new Vector3[visible * 4];
            var triangles = new int[visible * 6];
            int quad = 0;
            for (int row = 0; row < lines.Length; row++)
            {
                float top = (lines.Length * 0.5f - row) * m_FontSize;
                float bottom = top - m_FontSize;
                float left = -lines[row].Length * advance * 0.5f;
                for (int i = 0; i < lines[row].Length; i++)
                {
                    if (char.IsWhiteSpace(lines[row][i]))
                    {
                        continue;
                    }
                    float x0 = left + i * advance, x1 = x0 + advance;
                    int v = quad * 4, t = quad * 6;
                    vertices[v] = new Vector3(x0, bottom, 0f);
                    vertices[v + 1] = new Vector3(x0, top, 0f);
                    vertices[v + 2] = new Vector3(x1, top, 0f);
                    vertices[v + 3] = new Vector3(x1, bottom, 0f);
                    triangles[t] = v;
                    triangles[t + 1] = v + 1;
                    triangles[t + 2] = v + 2;
                    triangles[t + 3] = v + 2;
                    triangles[t + 4] = v + 3;
                    triangles[t + 5] = v;
                    quad++;
                }
            }
            m_mesh.vertices = vertices;
            m_mesh.triangles = triangles;
            m_mesh.RecalculateBounds();
            if (canvasRenderer)
            {
                canvasRenderer.SetMesh(m_mesh);
            }
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
    }
}

// Stand-in for the third-party HighlightingSystem's Highlighter: the outline glow on an object and its
// children. It draws nothing: it keeps whether it is on, constant or flashing, with its colours and
// frequency, and the renderers it would outline.
using System.Collections.Generic;
using UnityEngine;

namespace HighlightingSystem
{
    public class Highlighter : MonoBehaviour
    {
        readonly List<Renderer> m_Renderers = new List<Renderer>();
        bool m_Constant;
        bool m_Flashing;
        Color m_ConstantColor;
        Color m_FlashingColor1;
        Color m_FlashingColor2;
        float m_FlashingFrequency;

        public bool IsConstant => m_Constant;
        public bool IsFlashing => m_Flashing;
        public Color ConstantColor => m_ConstantColor;
        public Color FlashingColor1 => m_FlashingColor1;
        public Color FlashingColor2 => m_FlashingColor2;
        /// <summary>Flashes a second.</summary>
        public float FlashingFrequency => m_FlashingFrequency;

        /// <summary>The renderers gathered when added or by the last ReinitMaterials.</summary>
        public IReadOnlyList<Renderer> Renderers => m_Renderers;

        void Awake()
        {
            ReinitMaterials();
        }

        /// <summary>Gathers again the renderers on this object and its children, leaving out those under a NonHighlighter.</summary>
        public void ReinitMaterials()
        {
            m_Renderers.Clear();
            foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
            {
                if (!IsExcluded(r.transform)) m_Renderers.Add(r);
            }
        }

        /// <summary>Turns off both the constant and the flashing highlight; the colours are kept.</summary>
        public void Off()
        {
            m_Constant = false;
            m_Flashing = false;
        }

        public void ConstantOn(Color color)
        {
            m_ConstantColor = color;
            m_Constant = true;
            m_Flashing = false;
        }

        public void FlashingOn(Color color1, Color color2, float freq)
        {
            m_FlashingColor1 = color1;
            m_FlashingColor2 = color2;
            m_FlashingFrequency = freq;
            m_Flashing = true;
            m_Constant = false;
        }

        /// <summary>Whether t or a parent up to this object carries a NonHighlighter.</summary>
        bool IsExcluded(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                if (t.GetComponent<NonHighlighter>() != null) return true;
                if (t == transform) break;
            }
            return false;
        }
    }
}

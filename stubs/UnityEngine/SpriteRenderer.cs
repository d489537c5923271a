// Stand-ins for UnityEngine.SpriteRenderer and SkinnedMeshRenderer: what they draw is kept, not drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
    }

    public class SkinnedMeshRenderer : Renderer
    {
        readonly Dictionary<int, float> m_BlendShapeWeights = new Dictionary<int, float>();

        public void SetBlendShapeWeight(int index, float value) => m_BlendShapeWeights[index] = value;
        public float GetBlendShapeWeight(int index) => m_BlendShapeWeights.TryGetValue(index, out float value) ? value : 0f;
    }
}

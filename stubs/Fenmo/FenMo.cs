// Stand-in for the lab maker's powder surface component (namespace Fenmo): the top of a powder fill in a
// container, drawn by one of three shaders for one, two or three layers. It draws nothing: it keeps the
// container material's shader and layer boundaries, and stands at the fill height.
using UnityEngine;

namespace Fenmo
{
    /// <summary>How many powder layers the container shows.</summary>
    public enum type1
    {
        Single,
        fenmo2,
        fenmo3,
    }

    public class FenMo : MonoBehaviour
    {
        public static Shader SimpleShader;
        public static Shader TwoShader;
        public static Shader ThreeShader;

        /// <summary>The container, whose renderer draws the layers.</summary>
        public GameObject _rongqi;
        public GameObject _Parent;
        /// <summary>The boundary between the first layer and the rest, 0 to 1.</summary>
        public float Rate;
        /// <summary>The boundary between the second and the third layer, 0 to 1.</summary>
        public float Rates;
        /// <summary>Set to hand the boundaries to the container's material at the next frame.</summary>
        public bool Begin;

        private Material m_Material;
        private Bounds m_Fill;

        /// <summary>Takes the container's material and the height range of its mesh.</summary>
        public void Init()
        {
            m_Material = _rongqi.GetComponent<MeshRenderer>().material;
            Mesh mesh = _rongqi.GetComponent<MeshFilter>()?.sharedMesh;
            m_Fill = mesh != null ? mesh.bounds : new Bounds(Vector3.zero, Vector3.zero);
        }

        public void SetBlendType(type1 t)
        {
            m_Material.shader = t == type1.Single ? SimpleShader : t == type1.fenmo2 ? TwoShader : ThreeShader;
        }

        /// <summary>Puts the powder surface at the level's share of the container's height.</summary>
        public void SetLevel(float level)
        {
            m_Material.SetFloat("_Level", level);
            transform.localPosition = new Vector3(0f, m_Fill.min.y + m_Fill.size.y * level, 0f);
        }

        private void Update()
        {
            if (!Begin)
            {
                return;
            }
            m_Material.SetFloat("_Rate", Rate);
            m_Material.SetFloat("_Rates", Rates);
            Begin = false;
        }
    }
}

namespace Fenmo.WPFLib
{
    internal static class Namespace
    {
    }
}

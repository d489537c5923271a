// Stand-in for UnityEngine.Canvas and UnityEngine.CanvasRenderer: a canvas marks the root of a UI tree and
// keeps its camera; a canvas renderer keeps the mesh its graphic last built. Nothing is drawn.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
    }

    public sealed class CanvasRenderer : Component
    {
        Mesh m_Mesh;

        /// <summary>Keeps the mesh (the same instance, not a copy) as this renderer's geometry.</summary>
        public void SetMesh(Mesh mesh)
        {
            m_Mesh = mesh;
        }

        public Mesh GetMesh() => m_Mesh;
    }
}

// Stand-ins for UnityEngine.Mesh and the renderers; their members come with their callers.
namespace UnityEngine
{
    public class Mesh : Object
    {
    }

    public class Renderer : Component
    {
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

// Stand-in for UnityEngine.Projector: keeps its material and projection settings, with Unity's defaults. It
// projects nothing.
namespace UnityEngine
{
    public class Projector : Behaviour
    {
        public Material material { get; set; }
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 10f;
        public float nearClipPlane { get; set; } = 0.1f;
        public float farClipPlane { get; set; } = 100f;
        public float fieldOfView { get; set; } = 60f;
        public float aspectRatio { get; set; } = 1f;

        /// <summary>A layer mask of the objects that the projector does not paint.</summary>
        public int ignoreLayers { get; set; }
    }
}

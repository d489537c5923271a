// Stand-in for UnityEngine.Rendering.CommandBuffer and CameraEvent: a named list of draw commands that a camera
// runs at a point of its rendering. It keeps the commands and draws nothing.
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum CameraEvent
    {
        AfterForwardAlpha = 17,
        AfterEverything = 20,
    }

    public class CommandBuffer
    {
        readonly List<(Renderer renderer, Material material)> m_Draws = new List<(Renderer, Material)>();

        public string name { get; set; } = "";

        /// <summary>Stand-in only: the renderers and materials queued by DrawRenderer, in order.</summary>
        public IReadOnlyList<(Renderer renderer, Material material)> draws => m_Draws;

        public void Clear() => m_Draws.Clear();

        public void DrawRenderer(Renderer renderer, Material material) => m_Draws.Add((renderer, material));
    }
}

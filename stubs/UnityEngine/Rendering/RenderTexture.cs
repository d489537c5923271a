// Stand-in for UnityEngine.RenderTexture: a texture that cameras and Graphics.Blit draw into. It keeps its size
// and settings and holds no pixels; GetTemporary reuses released textures of the same size and format.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Default = 7,
        ARGBFloat = 11,
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1,
    }

    public class RenderTexture : Texture
    {
        static readonly List<RenderTexture> s_Released = new List<RenderTexture>();

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default)
        {
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
            this.format = format;
        }

        /// <summary>The render target that GL.Clear and Graphics.Blit work on; null is the screen.</summary>
        public static RenderTexture active { get; set; }

        public int width { get; }
        public int height { get; }
        public int depth { get; }
        public RenderTextureFormat format { get; }
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
        public bool autoGenerateMips { get; set; } = true;
        public bool isPowerOfTwo { get; set; }

        /// <summary>A released temporary texture of this size and depth if there is one, else a new one.</summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer)
        {
            RenderTexture reused = s_Released.Find(t => t && t.width == width && t.height == height && t.depth == depthBuffer
                && t.format == RenderTextureFormat.Default);
            if (reused == null) return new RenderTexture(width, height, depthBuffer);
            s_Released.Remove(reused);
            return reused;
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp && !s_Released.Contains(temp)) s_Released.Add(temp);
        }

        /// <summary>No pixels are kept, so there is nothing to discard.</summary>
        public void DiscardContents()
        {
        }
    }
}

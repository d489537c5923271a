// Stand-in for UnityEngine.Graphics: Blit draws nothing, but does what Unity documents around the draw.
namespace UnityEngine
{
    public static class Graphics
    {
        /// <summary>Sets source as the material's _MainTex and makes dest the active render target, as Unity does.</summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
            if (mat != null) mat.SetTexture("_MainTex", source);
            RenderTexture.active = dest;
        }
    }
}

// Stand-in for UnityEngine.GL: the low-level graphics state. It keeps invertCulling and draws nothing.
namespace UnityEngine
{
    public static class GL
    {
        public static bool invertCulling { get; set; }

        /// <summary>Clears the active render target; no pixels are kept, so nothing changes.</summary>
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor)
        {
        }

        /// <summary>
        /// The matrix as given: the stand-in device follows OpenGL conventions (clip z from -1 to 1, no flip when
        /// rendering into a texture), where the GPU matrix is the camera's own.
        /// </summary>
        public static Matrix4x4 GetGPUProjectionMatrix(Matrix4x4 proj, bool renderIntoTexture) => proj;
    }
}

// Stand-in for UnityEngine.GL: the low-level graphics state and immediate-mode drawing. It keeps
// invertCulling, and the lines drawn in immediate mode since the frame began rendering (OnRenderObject), in
// world space, so that the host can read what was drawn; no pixels are drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GL
    {
        public const int LINES = 1;

        static readonly Stack<Matrix4x4> s_Matrices = new Stack<Matrix4x4>();
        static readonly List<(Vector3 from, Vector3 to, Color color)> s_Lines = new List<(Vector3, Vector3, Color)>();
        static Matrix4x4 s_Matrix = Matrix4x4.identity;
        static Color s_Color = UnityEngine.Color.white;
        static Vector3? s_Open;

        public static bool invertCulling { get; set; }

        /// <summary>The host's view of the lines drawn this frame: world end points and colour.</summary>
        public static IReadOnlyList<(Vector3 from, Vector3 to, Color color)> lines => s_Lines;

        /// <summary>Clears the active render target; no pixels are kept, so nothing changes.</summary>
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor)
        {
        }

        /// <summary>
        /// The matrix as given: the stand-in device follows OpenGL conventions (clip z from -1 to 1, no flip when
        /// rendering into a texture), where the GPU matrix is the camera's own.
        /// </summary>
        public static Matrix4x4 GetGPUProjectionMatrix(Matrix4x4 proj, bool renderIntoTexture) => proj;

        public static void PushMatrix() => s_Matrices.Push(s_Matrix);
        public static void PopMatrix() => s_Matrix = s_Matrices.Count > 0 ? s_Matrices.Pop() : Matrix4x4.identity;
        public static void MultMatrix(Matrix4x4 m) => s_Matrix = m;

        public static void Begin(int mode) => s_Open = null;
        public static void End() => s_Open = null;
        public static void Color(Color c) => s_Color = c;

        /// <summary>In LINES mode every second vertex closes a line from the one before.</summary>
        public static void Vertex3(float x, float y, float z)
        {
            Vector3 point = s_Matrix.MultiplyPoint3x4(new Vector3(x, y, z));
            if (s_Open is Vector3 from)
            {
                s_Lines.Add((from, point, s_Color));
                s_Open = null;
            }
            else s_Open = point;
        }

        internal static void BeginFrame() => s_Lines.Clear();
    }
}

// Stand-in for UnityEngine.Screen: the size in pixels of the window that cameras without a target texture draw
// to. The host sets it with SetResolution; it starts at 1920x1080.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;

        /// <summary>Sets the screen size; fullscreen has no effect here.</summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }
}

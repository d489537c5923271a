// Stand-in for UnityEngine.Input: the pointer state, which the host sets as the user moves the mouse and
// presses its buttons.
namespace UnityEngine
{
    public static class Input
    {
        /// <summary>The pointer's position in pixels from the bottom left of the screen; the host's part sets it.</summary>
        public static Vector3 mousePosition { get; set; }

        static readonly int[] s_PressFrame = { -1, -1, -1 };

        /// <summary>The host's part: the user presses a mouse button (0 left, 1 right, 2 middle); it reads as pressed in the next frame.</summary>
        public static void PressMouseButton(int button) => s_PressFrame[button] = Time.frameCount + 1;

        /// <summary>True during the frame in which the button was pressed.</summary>
        public static bool GetMouseButtonDown(int button) => s_PressFrame[button] == Time.frameCount;
    }
}

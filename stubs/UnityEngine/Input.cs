// Stand-in for UnityEngine.Input: the pointer state, which the host sets as the user moves the mouse and
// presses its buttons.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly Dictionary<int, int> s_PressFrames = new Dictionary<int, int>();

        /// <summary>The host's part: the user presses a mouse button (0 left, 1 right, 2 middle) before the next frame.</summary>
        public static void PressMouseButton(int button) => s_PressFrames[button] = Time.frameCount + 1;

        /// <summary>Whether the button went down in this frame.</summary>
        public static bool GetMouseButtonDown(int button) => s_PressFrames.TryGetValue(button, out int frame) && frame == Time.frameCount;

        /// <summary>The pointer's position in pixels from the bottom left of the screen; the host's part sets it.</summary>
        public static Vector3 mousePosition { get; set; }
    }
}

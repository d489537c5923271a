// Stand-in for UnityEngine.Input: the pointer state, which the host sets as the user moves the mouse.
namespace UnityEngine
{
    public static class Input
    {
        /// <summary>The pointer's position in pixels from the bottom left of the screen; the host's part sets it.</summary>
        public static Vector3 mousePosition { get; set; }
    }
}

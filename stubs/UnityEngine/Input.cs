// Stand-in for UnityEngine.Input: the pointer's state, which the host sets.
namespace UnityEngine
{
    public static class Input
    {
        /// <summary>The mouse's position in pixels from the bottom left of the screen; the host sets it.</summary>
        public static Vector3 mousePosition { get; set; }
    }
}

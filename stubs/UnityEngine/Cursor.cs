// Stand-in for UnityEngine.Cursor: the pointer's image. Nothing is drawn; the texture, hotspot and mode last
// set read back, for the host to see which cursor shows.
namespace UnityEngine
{
    public enum CursorMode
    {
        Auto,
        ForceSoftware,
    }

    public static class Cursor
    {
        /// <summary>The image last set; null is the system's own arrow.</summary>
        public static Texture2D texture { get; private set; }
        public static Vector2 hotspot { get; private set; }
        public static CursorMode mode { get; private set; }

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            Cursor.texture = texture;
            Cursor.hotspot = hotspot;
            mode = cursorMode;
        }
    }
}

// Stand-in for TextMeshPro's font asset, alignment options and text event manager.
using System;

namespace TMPro
{
    public class TMP_FontAsset : UnityEngine.Object
    {
    }

    public enum TextAlignmentOptions
    {
        TopLeft,
        Top,
        TopRight,
        Left,
        Center,
        Right,
        BottomLeft,
        Bottom,
        BottomRight,
    }

    public static class TMPro_EventManager
    {
        /// <summary>Raised by ON_TEXT_CHANGED with the text object that changed.</summary>
        public static event Action<UnityEngine.Object> TEXT_CHANGED_EVENT;

        public static void ON_TEXT_CHANGED(UnityEngine.Object obj)
        {
            TEXT_CHANGED_EVENT?.Invoke(obj);
        }
    }
}

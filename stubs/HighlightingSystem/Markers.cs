// Stand-ins for the third-party HighlightingSystem's marker components. HighlightingRenderer sits on the
// camera that would draw the highlights, NonHighlighter keeps an object and its children out of a
// Highlighter, and HighlighterBlocker would hide highlights behind its object. They hold nothing.
using UnityEngine;

namespace HighlightingSystem
{
    public class HighlightingRenderer : MonoBehaviour
    {
    }

    public class NonHighlighter : MonoBehaviour
    {
    }

    public class HighlighterBlocker : MonoBehaviour
    {
    }
}

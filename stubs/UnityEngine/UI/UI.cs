// The UnityEngine.UI namespace of the stand-in; its components come with the files that use them.
namespace UnityEngine.UI
{
    internal static class Namespace
    {
    }
}

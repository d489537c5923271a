// Stand-in for UnityEngine.Material; its members come with their callers.
namespace UnityEngine
{
    public class Material : Object
    {
    }
}

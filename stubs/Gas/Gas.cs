// Stand-in for the third-party gas effect component (namespace Gas); its members come with their callers.
namespace Gas
{
    public class Gas : UnityEngine.MonoBehaviour
    {
    }
}

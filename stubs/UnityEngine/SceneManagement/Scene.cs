// Stand-in for UnityEngine.SceneManagement.Scene: the name of the scene an object lives in (null for assets).
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal Scene(string name) { this.name = name; }

        public string name { get; }
    }
}

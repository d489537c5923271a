// Stand-in for UnityEngine.Skybox: the per-camera sky component, only added by the callers. It draws nothing.
namespace UnityEngine
{
    public class Skybox : Behaviour
    {
    }
}

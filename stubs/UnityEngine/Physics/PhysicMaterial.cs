// Stand-in for UnityEngine.PhysicMaterial, the surface a collider hands to the physics engine. It loads
// as a blank asset and is only kept.
namespace UnityEngine
{
    public class PhysicMaterial : Object
    {
    }
}

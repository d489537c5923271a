// Stand-in for Unity's joints: a joint keeps the body it is connected to. The stand-in solves no
// dynamics, so nothing is pulled.
namespace UnityEngine
{
    public class Joint : Component
    {
        public Rigidbody connectedBody { get; set; }
    }

    public class FixedJoint : Joint
    {
    }
}

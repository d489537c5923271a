// Stand-in for Torvania's Mirror, a planar-reflection component. Its callers only add it, and the
// stand-in reflects nothing, so it holds nothing.
using UnityEngine;

namespace Torvania
{
    public class Mirror : MonoBehaviour
    {
    }
}

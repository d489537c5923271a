using UnityEngine;

namespace RalvoRo
{
    /// <summary>
    /// Marks the node of a lab object that carries its display scale; its local scale sizes what
    /// depends on the object's size, such as a conductor's induction reach.
    /// </summary>
    public class GameObjScale : MonoBehaviour
    {
    }
}

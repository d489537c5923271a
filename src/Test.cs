/*
 * Empty class with no members; it only pulls in the UnityEngine and LitJson namespaces.
 */
using UnityEngine;
using LitJson;

namespace VLabGeneralAbility
{
    class Test
    {
        
    }

}

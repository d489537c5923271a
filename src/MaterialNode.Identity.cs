/*
 * Gives a MonoBehaviour node a read-only material type, defaulting to None, an instance-based Id
 * and a settable main object.
 */
using UnityEngine;
using VLabGeneralAbility.Constant;

namespace VLabGeneralAbility
{
    public partial class MaterialNode : MonoBehaviour
    {
        public MaterialType Type => _type;
        /// <summary>
        /// Unity's instance ID, unique among loaded objects.
        /// </summary>
        public int Id => GetInstanceID();
        public GameObject MainObject { get; set; }
        protected MaterialType _type = MaterialType.None;
    }
}

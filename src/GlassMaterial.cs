/*
 * Tags a MaterialNode as MaterialType.Glass; unlike the other material types it registers with no
 * manager.
 */
using UnityEngine;
using VLabGeneralAbility.Constant;

namespace VLabGeneralAbility
{
    public class GlassMaterial : MaterialNode
    {
        public GlassMaterial() {
            _type = MaterialType.Glass;
        }

        protected virtual void Awake()
        {
       
        }

        protected virtual void OnDestroy()
        {
   
        }
    }
}

/*
 * Marks a MaterialNode as MaterialType.DaoXianTou and keeps it registered in the shared
 * MaterialNodeManeger for this type from Awake until OnDestroy; overrides must call base to keep
 * that registration.
 */
using System.Collections.Generic;
using UnityEngine;
using VLabGeneralAbility.Constant;

namespace VLabGeneralAbility
{
    public class DaoXianTouMaterial : MaterialNode
    {
        public DaoXianTouMaterial()
        {
            _type = MaterialType.DaoXianTou;
        }

        protected virtual void Awake()
        {
            Singleton<MaterialNodeManeger<DaoXianTouMaterial>>.Instance.Add(this);
        }

        protected virtual void OnDestroy()
        {
            Singleton<MaterialNodeManeger<DaoXianTouMaterial>>.Instance.Remove(this);
        }
    }
}

/*
 * Marks a MaterialNode as MaterialType.JieXianZhu and keeps it in the shared MaterialNodeManeger
 * for this type between Awake and OnDestroy.
 */
using UnityEngine;
using VLabGeneralAbility.Constant;

namespace VLabGeneralAbility
{
    public class JieXianZhuMaterial : MaterialNode
    {
        public JieXianZhuMaterial() {
            _type = MaterialType.JieXianZhu;
        }

        protected virtual void Awake()
        {
            Singleton<MaterialNodeManeger<JieXianZhuMaterial>>.Instance.Add(this);
        }

        protected virtual void OnDestroy()
        {
            Singleton<MaterialNodeManeger<JieXianZhuMaterial>>.Instance.Remove(this);
        }
    }
}

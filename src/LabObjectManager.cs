/*
 * Gives static access to the shared MaterialNodeManeger instances for JieXianZhuMaterial and
 * DaoXianTouMaterial. Each read goes through Singleton<...>.Instance, so all callers share one
 * manager per type.
 */
using Gas;
using LiquidVolumeFX;
using LY.VLab.VirtualLab;
using UnityEngine;
using VLabGeneralAbility;

namespace VLabGeneralAbility
{
    public class LabObjectManager
    {
        public static MaterialNodeManeger<JieXianZhuMaterial> jieXianZhuManager
        {
            get { return Singleton<MaterialNodeManeger<JieXianZhuMaterial>>.Instance; }
        }

        public static MaterialNodeManeger<DaoXianTouMaterial> daoXianTouManager
        {
            get { return Singleton<MaterialNodeManeger<DaoXianTouMaterial>>.Instance; }
        }
    }
}

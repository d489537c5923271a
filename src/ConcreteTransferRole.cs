/*
 * Maps an object type id to a new transfer role for a charge component. Each candidate name is
 * looked up in the LabObjTypeDict singleton and compared with objType in a fixed order. The first
 * match wins, and any type that matches none gets a SimpleChargeTransferRole.
 */
using RalvoRo.LabFramework;
using UnityEngine;

namespace VLabGeneralAbility
{
    public class ConcreteTransferRole
    {
        /// <summary>
        /// Builds a fresh role on every call; type names are resolved at call time rather than
        /// cached, and GlassStick and RubberStick share one role class.
        /// </summary>
        public static AbsChargeTransferRole GetTransferRole(BaseChargeComponent bcc, int objType)
        {
            if ( Singleton<LabObjTypeDict>.Instance.Get("GlassStick") == objType ||
                 Singleton<LabObjTypeDict>.Instance.Get("RubberStick") == objType )
            {
                return new BLB_XJB_TransferRole(bcc);
            }
            else if (Singleton<LabObjTypeDict>.Instance.Get("GanYingQiDianJi") == objType)
            {
                return new GYQJ_TransferRole(bcc);
            }
            else if (Singleton<LabObjTypeDict>.Instance.Get("ZhenXingDaoTi") == objType)
            {
                return new ZXDT_TransferRole(bcc);
            }
            else if (Singleton<LabObjTypeDict>.Instance.Get("DianHeJianZuoYongLiYanShiQi") == objType)
            {
                return new DHJZYYSQ_TransferRole(bcc);
            }
            else if (Singleton<LabObjTypeDict>.Instance.Get("JinShuWangZhao") == objType)
            {
                return new JSWZ_TransferRole(bcc);
            }
            else if (Singleton<LabObjTypeDict>.Instance.Get("PingXingBanDianRongQi") == objType)
            {
                return new PXBDRQ_TransferRole(bcc);
            }
            else if (Singleton<LabObjTypeDict>.Instance.Get("DianChangXianYanShiQi") == objType)
            {
                return new DCXYSQ_TransferRole(bcc);
            }
            else if (Singleton<LabObjTypeDict>.Instance.Get("KongXinJinShuQiu") == objType)
            {
                return new CombineTCT_TransferRole(bcc);
            }
            else
            {
                // Fallback for every id not listed above, including ids that match no registered
                // name.
                return new SimpleChargeTransferRole(bcc);
            }
        }
    }
}

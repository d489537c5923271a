/*
 * Reports whether the IVLabCommon service resolved from the Autofac container has the PSVR
 * application type.
 */
using Autofac;
using RalvoRo.LabFramework;
using RalvoRo.LabFramework.Device;
using UnityEngine;

namespace VLabGeneralAbility
{
    /// <summary>
    /// 平台适配类
    /// </summary>
    public static class PlatformUtl
    {
        public static bool IsPSVR()
        {
            return DependencyInjection.Container.Resolve<IVLabCommon>().ApplicationType == ApplicationType.PSVR;
        }
    }
}

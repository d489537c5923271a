/*
 * Turns the camera toward an element and back by resolving IVLabCommon from the dependency
 * container on each call and passing the request to its CameraControl.
 */
using Autofac;
using RalvoRo.LabFramework;
using UnityEngine;
namespace VLabGeneralAbility
{
    public class BestCameraAngle : Singleton<BestCameraAngle>
    {
        public void EnterBestAngle(Transform lookAtTrans, Transform elementTrans, float distance)
        {
            IVLabCommon _vlc = DependencyInjection.Container.Resolve<IVLabCommon>();
            _vlc.CameraControl.LookAtObject(lookAtTrans, elementTrans, distance);
        }

        public void ExitBestAngle()
        {
            IVLabCommon _vlc = DependencyInjection.Container.Resolve<IVLabCommon>();
            _vlc.CameraControl.ResetVisualAngle();
        }
    }
}

/*
 * Creates a child GameObject carrying a VirtualImageCamera whose mirror plane is this object's
 * transform. It keeps that object inactive until EnableCamera or Switch turns it on, and destroys
 * it together with this component.
 */
using UnityEngine;

namespace VLabGeneralAbility
{
    /// <summary>
    /// 挂载虚像计算组件
    /// 新建子物体挂载虚拟相机， 新建虚拟相机
    /// </summary>
    public class VirtualImageComponent : MonoBehaviour
    {
        VirtualImageCamera cam;

        private void Awake()
        {
            GameObject camObj = new GameObject();
            camObj.name = "VirtualCamera";
            camObj.transform.parent = this.transform;

            cam = camObj.AddComponent<VirtualImageCamera>();
            cam.plane = this.transform;
            // While the child is inactive, VirtualImageCamera.Start does not run, so no Camera is
            // added until the first activation.
            EnableCamera(false);
        }

        private void OnDestroy()
        {
            Destroy(cam.gameObject);
        }

        public void EnableCamera(bool flag)
        {
            cam.gameObject.SetActive(flag);
        }

        public void Switch()
        {
            cam.gameObject.SetActive(!cam.gameObject.activeSelf);
        }
    }
}

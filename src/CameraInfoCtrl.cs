/*
 * Picks a camera at Init and reports its position, orientation and field of view. On PSVR it takes
 * Camera.main. Elsewhere it takes the first enabled camera whose culling mask includes the
 * LabObject layer. When no camera was found, each getter returns a fixed fallback: a zero vector,
 * the identity rotation or -1 for the field of view.
 */
using UnityEngine;

namespace VLabGeneralAbility
{
    public class CameraInfoCtrl : MonoBehaviour
    {
        /// <summary>
        /// 相机
        /// </summary>
        private Camera mCamera;

        /// <summary>
        /// (PSVR明确该接口换成了MainCamera)
        /// 该接口主要是完成对相机的初始化，在autoref中，会通过检查层级为LabObject的相机
        /// 但是psvr的相机层级是VRObject,而绝大部分客户端很难分辨是psvr还是vr。
        /// </summary>
        public void Init()
        {
            if (PlatformUtl.IsPSVR()) mCamera = Camera.main;
            else mCamera = CheckCamera();
        }


        /// <summary>
        /// 获取相机位置坐标
        /// </summary>
        /// <returns>相机位置坐标</returns>
        public Vector3 GetCameraPosition()
        {
            if (mCamera == null)
            {
                return Vector3.zero;
            }
            return mCamera.transform.position;
        }

        /// <summary>
        /// 获取相机方向（欧拉角）
        /// </summary>
        /// <returns>相机方向（欧拉角）</returns>
        public Vector3 GetCameraEulerAngles()
        {
            if (mCamera == null)
            {
                return Vector3.zero;
            }
            return mCamera.transform.eulerAngles;
        }

        /// <summary>
        /// 获取相机方向（四元数）
        /// </summary>
        /// <returns>相机方向（四元数）</returns>
        public Quaternion GetCameraRotation()
        {
            if (mCamera == null)
            {
                return Quaternion.identity;
            }
            return mCamera.transform.rotation;
        }

        /// <summary>
        /// 获取相机视野
        /// </summary>
        /// <returns>相机视野角(fieldofview)</returns>
        public float GetCameraFieldOfView()
        {
            if (mCamera == null)
            {
                return -1.0f;
            }
            return mCamera.fieldOfView;
        }

        /// <summary>
        /// 检查当前启用的相机，选择渲染LabObject层的相机。
        /// </summary>
        /// <returns>相机</returns>
        private Camera CheckCamera()
        {
            // Camera.allCameras lists only enabled cameras, so a disabled lab camera is not
            // picked.
            var cameras = Camera.allCameras;
            //LabObject lay层，完全可以确保这是主相机。但是VRObject这个层级psvr摄像机完全是一样的配置。
            int layerMask = LayerMask.GetMask("LabObject");
            for (int i = 0; i < cameras.Length; i++)
            {
                // A camera qualifies if its culling mask overlaps the LabObject bit. If that layer
                // is not defined, the mask is 0 and no camera matches.
                if ((cameras[i].cullingMask & layerMask)>0)
                {
                    return cameras[i];
                }
            }
            Debug.LogError("Camera is null");
            return null;
        }
    }
}

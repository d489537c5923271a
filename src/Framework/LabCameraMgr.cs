using UnityEngine;
using VLabGeneralAbility;

namespace RalvoRo.LabFramework
{
    /// <summary>The lab's cameras by role.</summary>
    public enum LabCameraType
    {
        /// <summary>The camera the user looks through.</summary>
        Main,
    }

    /// <summary>One of the lab's cameras.</summary>
    public class LabCamera
    {
        public LabCamera(Camera camera)
        {
            CameraObject = camera;
        }

        public Camera CameraObject { get; private set; }
    }

    /// <summary>The lab's cameras: the main one is the scene's main camera.</summary>
    public class LabCameraMgr : Singleton<LabCameraMgr>
    {
        public LabCamera GetCamera(LabCameraType type)
        {
            return new LabCamera(Camera.main);
        }
    }
}

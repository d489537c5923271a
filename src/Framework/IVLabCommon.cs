using RalvoRo.LabFramework.Device;
using UnityEngine;

namespace RalvoRo.LabFramework
{
    /// <summary>What the running lab application tells its components.</summary>
    public interface IVLabCommon
    {
        /// <summary>True: assets come from Resources; false: from the asset bundles in LabObjStorePath.</summary>
        bool UseLocalResource { get; set; }

        /// <summary>Folder of the lab's asset bundles, ending with a separator.</summary>
        string LabObjStorePath { get; set; }

        /// <summary>Suffix of the bundle folders published for this platform.</summary>
        string PublishStandalone { get; set; }

        ApplicationType ApplicationType { get; set; }

        /// <summary>Parent of the objects the lab creates at run time.</summary>
        Transform RootTransform { get; }

        ICameraControl CameraControl { get; }
    }

    /// <summary>Moves the lab's main camera.</summary>
    public interface ICameraControl
    {
        void LookAtObject(Transform lookAt, Transform element, float distance);
        void ResetVisualAngle();
    }
}

namespace RalvoRo.LabFramework.Device
{
    public enum ApplicationType
    {
        PC,
        PSVR,
    }
}

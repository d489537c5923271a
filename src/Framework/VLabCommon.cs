using Autofac;
using RalvoRo.LabFramework.Device;
using UnityEngine;

namespace RalvoRo.LabFramework
{
    [Register(Singleton = true)]
    public class VLabCommon : IVLabCommon
    {
        private Transform _rootTransform;

        public bool UseLocalResource { get; set; } = true;

        public string LabObjStorePath { get; set; } = Application.streamingAssetsPath + "/";

        public string PublishStandalone { get; set; } = "";

        public ApplicationType ApplicationType { get; set; } = ApplicationType.PC;

        public Transform RootTransform
        {
            get
            {
                // Unity's == is also true for a destroyed object, so a new root is made if the old
                // one was destroyed.
                if (_rootTransform == null)
                {
                    _rootTransform = new GameObject("[LabRoot]").transform;
                }
                return _rootTransform;
            }
        }

        public ICameraControl CameraControl { get; } = new MainCameraControl();

        /// <summary>
        /// Places Camera.main at the given distance in front of the element, facing the point to look
        /// at, and puts it back where it was on ResetVisualAngle.
        /// </summary>
        private class MainCameraControl : ICameraControl
        {
            private bool _moved;
            private Vector3 _position;
            private Quaternion _rotation;

            public void LookAtObject(Transform lookAt, Transform element, float distance)
            {
                Transform camera = Camera.main.transform;
                // Only the first move saves the pose, so after several LookAtObject calls
                // ResetVisualAngle still returns to where the camera began.
                if (!_moved)
                {
                    _position = camera.position;
                    _rotation = camera.rotation;
                    _moved = true;
                }
                // The camera sits distance units from lookAt along element's forward: distance 2
                // puts it two units out in front.
                camera.position = lookAt.position + element.forward * distance;
                camera.LookAt(lookAt);
            }

            public void ResetVisualAngle()
            {
                if (!_moved) return;
                Transform camera = Camera.main.transform;
                camera.position = _position;
                camera.rotation = _rotation;
                _moved = false;
            }
        }
    }
}

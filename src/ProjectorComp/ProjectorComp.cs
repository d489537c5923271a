/*
 * Projects a live camera image onto a quad. Awake builds a child object holding a transparent quad
 * and a Projector whose material shows a RenderTexture. It also builds a separate camera that
 * draws only the projector layer into that texture. What the camera sees is cast by the projector
 * onto the quad, and the projector ignores every other layer. Awake must run before any setter,
 * because the setters read the projector, the quad and the camera it creates. The TouJing setter
 * mounts the camera on a given transform. The clip, layer and rotation setters then tune the
 * projector, the camera and the quad.
 */
using UnityEngine;
using HighlightingSystem;

namespace VLabGeneralAbility.ProjectorComp
{
    /// <summary>
    /// 
    /// 投影组件
    /// 
    /// 所有实验
    /// 
    ///     投影层级要创建
    /// 
    ///     Tag标识要创建
    /// 
    /// </summary>
    public class ProjectorComp : MonoBehaviour
    {
        private bool b_OnOff = false;//投影开关
        /// <summary>
        /// 投影开关
        /// </summary>
        public bool OnOff
        {
            get
            {
                return b_OnOff;
            }
            // The projector and quad are created together in Awake, so one null check covers both
            // before they are shown or hidden.
            set
            {
                b_OnOff = value;
                if (projector != null)
                {
                    projector.enabled = b_OnOff;
                    screenPlane.gameObject.SetActive(b_OnOff);
                }
            }
        }

        /// <summary>
        /// 设备内部投影材质
        /// </summary>
        private Material projectorMat = null;
        public Material ProjectorMat
        {
            get
            {
                // The material is created on first read; Awake reads it first, so the projector
                // and the RenderTexture assignment share this one instance.
                if (projectorMat == null)
                    projectorMat = new Material(ResourceHelper.LoadShader("Unlit/TransparentColor"));
                return projectorMat;
            }
        }
        /// <summary>
        /// 投景屏幕
        /// </summary>
        private Transform m_TouJing;
        public Transform TouJing
        {
            get
            {
                return m_TouJing;
            }
            // Re-parents the input camera under the new transform and resets its local pose,
            // tilted 90 degrees about X with a small fixed offset. This relies on Awake having
            // created the camera.
            set
            {
                m_TouJing = value;
                m_cam.transform.SetParent(m_TouJing);
                m_cam.transform.localEulerAngles = new Vector3(90, 0, 0);
                m_cam.transform.localPosition = new Vector3(0, -0.0031f, 0.0163f);
            }
        }
        /// <summary>
        /// 实例化相机对象，用于投影内容图片（与投影相机分离开）
        /// 所有实验，均先调用Awake方法创建投影对象
        /// </summary>
        Camera m_cam;
        //投影组件
        private Projector projector;
        //投影平面对象
        private GameObject screenPlane;
        //投影层级
        private string projectorLayer = "ProjectorObj";
        //投影源标签
        private string projectorTag = "ProjectorTag";
        private void Awake()
        {
            GameObject obj = new GameObject("ProjectorComp");

            //创建投影的proj的面片
            screenPlane = GameObject.CreatePrimitive(PrimitiveType.Quad);
            screenPlane.transform.SetParent(obj.transform);
            screenPlane.name = "ScreenPlane";
            screenPlane.layer = LayerMask.NameToLayer("Screen");
            // A local Z of 0.5 matches SetClipPlane's default: a far plane of 0.505 minus 0.005
            // gives 0.5, so the quad sits just inside the far clip.
            screenPlane.transform.localPosition = new Vector3(0, 0, 0.5f);
            screenPlane.transform.localEulerAngles = new Vector3(0, 0, 90);
            screenPlane.transform.localScale = Vector3.one * 0.365f;
            screenPlane.AddComponent<HighlighterBlocker>();

            var shader = ResourceHelper.LoadShader("Unlit/TransparentColor");
            if (shader != null)
            {
                Material mat = new Material(shader);
                // Fully transparent colour, so the quad itself stays invisible and only the
                // projected image shows on it.
                mat.color = new Color(0, 0, 0, 0);
                screenPlane.GetComponent<MeshRenderer>().material = mat;
            }

            obj.transform.SetParent(this.transform);
            // The projector object faces along the parent's -X axis, turned -90 degrees about Y
            // from the component's own transform.
            obj.transform.localEulerAngles = new Vector3(0, -90, 0);
            obj.transform.localPosition = Vector3.zero;
            projector = obj.AddComponent<Projector>();
            projector.material = ProjectorMat;
            projector.gameObject.layer = transform.gameObject.layer;
            //设置投影只对指定图层起作用
            projector.ignoreLayers = ~(1 << LayerMask.NameToLayer("Screen"));//~与<<转为按位运算符
            SetClipPlane(0.01f, 0.505f, 40);

            //投影相机
            m_cam = new GameObject("InputCam").gameObject.AddComponent<Camera>();
            m_cam.clearFlags = CameraClearFlags.Color;
            m_cam.fieldOfView = 22;
            m_cam.nearClipPlane = 0.01f;
            m_cam.farClipPlane = 0.5f;
            // The camera only renders objects on the projector layer, read at this point from
            // projectorLayer.
            m_cam.cullingMask = 1 << LayerMask.NameToLayer(projectorLayer);
            m_cam.backgroundColor = new Color(0.28f, 0.37f, 0.377f, 0);
            // m_TouJing is still unset during Awake, so the camera stays at scene root until the
            // TouJing setter re-parents it.
            m_cam.transform.SetParent(m_TouJing);
            m_cam.transform.localPosition = new Vector3(0, -0.0031f, 0.0163f);

            // The camera draws into a 256x256 texture with a 24-bit depth buffer, and the same
            // texture becomes the projector material's image.
            RenderTexture re = new RenderTexture(256, 256, 24);
            m_cam.targetTexture = re;
            ProjectorMat.mainTexture = re;
            Destroy(m_cam.GetComponent<AudioListener>());
        }
        /// <summary>
        /// 设置投影旋转角度
        /// </summary>
        public void SetProjectorRotation(Vector3 _rot)
        {
            if (projector == null) return;
            projector.transform.localEulerAngles = _rot;
        }
        /// <summary>
        /// 设置投影源
        /// </summary>
        public bool SetProjectorSource(Transform _tran)
        {
            Texture tempTex = null;
            var childs = _tran.GetComponentsInChildren<Transform>();
            foreach (var child in childs)
            {
                if (!child.CompareTag(projectorTag))
                    continue;
                var tempRend = child.GetComponent<Renderer>();
                if (tempRend == null)
                    continue;
                tempTex = tempRend.material.mainTexture;
                break;
            }
            return SetProjectorSource(tempTex);
        }
        /// <summary>
        /// 设置投影源
        /// </summary>
        private bool SetProjectorSource(Texture _tex)
        {
            //废弃方式
            return false;
        }
        /// <summary>
        /// 设置投影层级
        /// </summary>
        public void SetProjectorLayer(string _layer = "ProjectorObj", string _tag = "ProjectorTag")
        {
            // Null or empty arguments fall back to the default layer and tag names.
            projectorLayer = string.IsNullOrEmpty(_layer) ? "ProjectorObj" : _layer;
            projectorTag = string.IsNullOrEmpty(_tag) ? "ProjectorTag" : _tag;
            // The projector again ignores every layer but one, and the quad is moved onto that
            // same layer so it still receives the image.
            projector.ignoreLayers = ~(1 << LayerMask.NameToLayer(projectorLayer));
            screenPlane.layer = LayerMask.NameToLayer(projectorLayer);
        }
        /// <summary>
        /// 设置投影的相机面板
        /// </summary>
        public void SetClipPlane(float _near = 0.01f, float _far = 0.505f, float _fov = 40f)
        {
            // Sets the projector frustum, then moves the quad to 0.005 in front of the far plane.
            // For example, _far 0.6 puts the quad at local Z 0.595.
            if (projector == null) return;
            projector.nearClipPlane = _near;
            projector.farClipPlane = _far;
            projector.fieldOfView = _fov;

            if (screenPlane == null) return;
            screenPlane.transform.localPosition = new Vector3(0, 0, (_far - 0.005f));
        }
        /// <summary>
        /// 设置相机的投影面板
        /// </summary>
        public void SetCameraPlane(float _near = 0.01f, float _far = 0.505f, float _fov = 40f)
        {
            // Changes only the input camera's frustum and leaves the projector and the quad as
            // they are.
            if (m_cam == null) return;
            m_cam.nearClipPlane = _near;
            m_cam.farClipPlane = _far;

            m_cam.fieldOfView = _fov;
        }

        /// <summary>
        /// 设置投影屏幕的旋转
        /// </summary>
        public void RotChange(float _r)
        {
            // Turns the quad by _r about its Z axis and the camera by -_r. For example, _r of 10
            // takes the quad from 90 to 100 and the camera from 0 to -10, so the two rotations
            // cancel in the projected image.
            if (m_cam == null || screenPlane == null) return;
            screenPlane.transform.localEulerAngles = new Vector3(screenPlane.transform.localEulerAngles.x, screenPlane.transform.localEulerAngles.y, screenPlane.transform.localEulerAngles.z + _r);
            m_cam.transform.localEulerAngles = new Vector3(m_cam.transform.localEulerAngles.x, m_cam.transform.localEulerAngles.y, m_cam.transform.localEulerAngles.z + -_r);
        }
    }
}

/*
 * Builds a hologram display at runtime. Awake makes a screen plane from a prefab, a Projector that
 * casts a render texture onto it, and an input camera that renders only the "ProjectorObj" layer
 * into a 256x256 texture used as the projector material's main texture. Each frame, Update swings
 * that camera around this object to follow the player camera's yaw. It also fades the projector
 * colour's alpha by how far the player faces away from the object and how tilted the plane is
 * against the player's up. The public setters use screenPlane and m_cam, which are only assigned
 * in Awake.
 */
using UnityEngine;

namespace VLabGeneralAbility.Hologram
{
    public class Hologram : MonoBehaviour
    {
        private Camera m_cam;

        public Material ProjectorMat
        {
            get
            {
                // Created lazily here, but Update writes the projectorMat field directly, so it
                // relies on Awake having already called this getter.
                if (projectorMat == null)
                    projectorMat = new Material(Shader.Find("Unlit/TransparentColor"));
                return projectorMat;
            }
        }

        public Material ScreenMat
        {
            get
            {
                if (screenMat == null)
                    screenMat = ResourceHelper.Load<Material>("Material/Hologram");
                return screenMat;
            }
        }

         private void Awake()
        {
            GameObject projectorComp = new GameObject("ProjectorComp");
            // The plane is first parented here so its zero position and unit scale are relative to
            // this object; the later re-parent under projectorComp keeps its world pose.
            screenPlane = Instantiate<GameObject>(ResourceHelper.Load<GameObject>("Prefabs/HologramShowPlane"));
            screenPlane.transform.SetParent(transform);
            screenPlane.name = "ScreenPlane";
            screenPlane.layer = LayerMask.NameToLayer("Screen");
            screenPlane.transform.localPosition = Vector3.zero;
            screenPlane.transform.localScale = Vector3.one;
            screenPlane.AddComponent<HighlightingSystem.NonHighlighter>();
            gameObject.AddComponent<HighlightingSystem.NonHighlighter>();
            screenPlane.transform.SetParent(projectorComp.transform);       
            screenPlane.transform.localEulerAngles = new Vector3(0, 0, -90);
            var mat = screenPlane.GetComponent<MeshRenderer>().material;
            // 3000 is Unity's Transparent render queue, so the plane draws after opaque geometry.
            mat.renderQueue = 3000;
            projectorComp.transform.SetParent(transform.parent);
            projectorComp.transform.localEulerAngles = new Vector3(0, -90, 90);
            // projectorComp hangs off this object's parent, so the 0.19 offset is along x in the
            // parent's space.
            projectorComp.transform.localPosition = new Vector3(transform.localPosition.x + 0.19f, transform.localPosition.y, transform.localPosition.z);
            projectorComp.layer = LayerMask.NameToLayer(LabObjectLayer);
            projector = projectorComp.AddComponent<Projector>();
            projector.material = ProjectorMat;
            // This runs before Awake switches this object to projectorLayer, so the projector
            // takes the object's earlier layer.
            projector.gameObject.layer = transform.gameObject.layer;
            // Every layer except "Screen" is ignored, so the projection lands only on the screen
            // plane.
            projector.ignoreLayers = ~(1 << LayerMask.NameToLayer("Screen"));
            // With far = 0.2 the plane sits at local z = 0.2 - 0.011 = 0.189, just inside the far
            // clip.
            SetClipPlane(0.01f, 0.2f, 50f);
            m_cam = new GameObject("InputCam").gameObject.AddComponent<Camera>();
            m_cam.clearFlags = CameraClearFlags.SolidColor;
            m_cam.fieldOfView = 22;
            m_cam.nearClipPlane = 0.01f;
            m_cam.farClipPlane = 0.5f;
            // This object is moved onto this layer at the end of Awake, so the camera sees it.
            m_cam.cullingMask = (1 << LayerMask.NameToLayer(projectorLayer));
            m_cam.backgroundColor = new Color(0, 0, 0, 0);
            m_cam.transform.SetParent(screenPlane.transform);
            m_cam.transform.localPosition = Vector3.zero;
            m_cam.transform.localPosition += new Vector3(-0.129f, 0.8f, -2.85f);
            m_cam.transform.localEulerAngles = Vector3.zero;
            RenderTexture rt = new RenderTexture(256, 256, 24);
            m_cam.targetTexture = rt;
            ProjectorMat.mainTexture = rt;
            Destroy(m_cam.GetComponent<AudioListener>());
            PlayerCam = Camera.main;
            gameObject.layer = LayerMask.NameToLayer(projectorLayer);
            // Seeds the rotation baseline so the first Update does not report a change.
            OriginRotation = transform.eulerAngles;
            projectorComp.transform.SetParent(transform);
            // A zero rotation leaves the plane alone and only seeds rotateAngleY from the camera's
            // yaw.
            SetScreenPlaneRotate(Vector3.zero);
            InitScreenPlaneRealSize();
        }

        /// <summary>
        /// Makes the plane square, sized from the larger of the mesh's x or y extent times world
        /// scale. Bounds 2x1x0.1 at unit scale give (2, 2, 0.1).
        /// </summary>
        private void InitScreenPlaneRealSize()
        {
            Vector3 _localScale = Vector3.zero;
            Mesh mesh = GetComponent<MeshFilter>().mesh;
            Vector3 size = mesh.bounds.size;
            Vector3 scale = transform.lossyScale;

            float _x = size.x * scale.x;
            if (size.y > size.x)
                _x = size.y * scale.y;
            _localScale = new Vector3(_x, _x, size.z * scale.z);
            screenPlane.transform.localScale = _localScale;
        }

        private void SetClipPlane(float _near = 0.01f, float _far = 0.105f, float _fov = 50f)
        {
            if (projector == null)
                return;    
            projector.nearClipPlane = _near;
            projector.farClipPlane = _far;
            projector.fieldOfView = _fov;
            if (screenPlane == null)
                return;
            screenPlane.transform.localPosition = new Vector3(0, 0, _far - 0.011f);
        }

         void Update()
        {
            // When this object's rotation changed, the camera orbits by the yaw gap between player
            // and camera, then takes the player's yaw.
            if (JudgeTraRotateIsChange())
            {
                float AngleY = PlayerCam.transform.eulerAngles.y - m_cam.transform.eulerAngles.y;
                rotateAngleY = PlayerCam.transform.eulerAngles.y;
                m_cam.transform.RotateAround(transform.position, Vector3.up, AngleY);
                m_cam.transform.eulerAngles = new Vector3(m_cam.transform.eulerAngles.x, rotateAngleY, m_cam.transform.eulerAngles.z);
            }

            if (transform.gameObject.activeSelf)
            {
                // Player yaw change since the last frame, applied as an orbit around this object.
                float AngleY = PlayerCam.transform.eulerAngles.y - rotateAngleY;
                rotateAngleY = PlayerCam.transform.eulerAngles.y;

                var angleAndCenter = Vector3.Angle(screenPlane.transform.up, PlayerCam.transform.up);
                m_cam.transform.eulerAngles = new Vector3(m_cam.transform.eulerAngles.x, rotateAngleY, m_cam.transform.eulerAngles.z);
                m_cam.transform.RotateAround(transform.position, Vector3.up, AngleY);
                m_cam.transform.LookAt(transform.position);

                // 0 when the player's forward is exactly opposite this object's forward, that is,
                // facing it head-on.
                float angle = 180f - Vector3.Angle(transform.forward, PlayerCam.transform.forward);
                float fYAngle = limitYAngle;
                // With limit 15 and ramp 10, angles below 5 give alpha 1, an angle of 10 gives
                // (15-10)/10 = 0.5, and anything above 15 gives 0.
                float alpha = (fYAngle - angle) / alphaValue;

                float fXAngle = limitXAngle;
                // The same ramp applies to plane tilt. With limit 20, tilts below 10 are fully
                // opaque and a tilt of 15 gives 0.5.
                float alphaX = (fXAngle - angleAndCenter) / alphaValue;

                if (angle <= fYAngle)
                {
                    if (angle < fYAngle - alphaValue)
                        alpha = 1;
                }
                else
                {
                    alpha = 0;
                }

                if (angleAndCenter <= fXAngle)
                {
                    if (angleAndCenter < fXAngle - alphaValue)
                        alphaX = 1;
                }
                else
                {
                    alphaX = 0;
                }


                // The two fades multiply, so either one reaching 0 hides the projection.
                projectorMat.color = new Color(1, 1, 1, alpha * alphaX);
            }
        }
      
        /// <summary>
        /// Adds to the current local angles rather than setting them, and re-reads the camera yaw
        /// so the next Update's yaw delta starts from it.
        /// </summary>
        public bool SetScreenPlaneRotate(Vector3 Angle)
        {
            Vector3 localRotate = Angle;
            screenPlane.transform.localEulerAngles += new Vector3(localRotate.x, localRotate.y, localRotate.z);
            rotateAngleY = m_cam.transform.eulerAngles.y;
            return true;
        }

        /// <summary>
        /// Reports true only on the first frame a new rotation is seen, because it stores that
        /// rotation as the new baseline.
        /// </summary>
        private bool JudgeTraRotateIsChange()
        {
            if (OriginRotation != transform.eulerAngles)
            {
                OriginRotation = transform.eulerAngles;
                return true;
            }
            return false;
        }

        public bool SetScreenPlaneScale(float scale)
        {
            // Multiplies the current scale, so repeated calls compound.
            screenPlane.transform.localScale = screenPlane.transform.localScale * scale;
            return true;
        }

        public bool SetCamFieldOfView(int value)
        {
            // Out-of-range values become 1, not the nearest bound.
            if (value < 1 || value > 180)
                value = 1;
            m_cam.fieldOfView = value;
            return true;
        }

        public bool SetScreenPlanePos(Vector3 pos)
        {
            screenPlane.transform.localPosition = pos;
            return true;
        }

        public bool SetCamViewportRect(float x, float y)
        {
            // Width and height stay 1, so x and y only shift the viewport.
            m_cam.rect = new Rect(x, y, 1, 1);

            return true;
        }
        //视投影的可视范围y角度显示方式
        private float limitYAngle = 15f;
        /// <summary>
        /// Tilt limit in degrees between the plane's up and the player camera's up.
        /// </summary>
        private float limitXAngle = 20f;
        //这个值用来记录玩家视角左右转动时的角度变化量
        private float rotateAngleY = 0f;
        //视投影渐变，玩家摄像机与视投影的forward夹角小于L角度时，视投影最亮，渐变的α值对角度
        private float alphaValue = 10f;
        private Projector projector;
        private GameObject screenPlane;
        private Camera PlayerCam;
        private Vector3 OriginRotation;
        //产生视投影效果的Mat
        private Material projectorMat;
        private Material screenMat;
        /// <summary>
        /// NameToLayer needs these layer names defined in the project's layer settings.
        /// </summary>
        private string projectorLayer = "ProjectorObj";
        private string LabObjectLayer = "LabObject";
    }
}

/*
 * Simulates a convex lens with render-to-texture cameras and projectors placed at a child of this
 * object. Init must run first: it takes three temporary textures and builds the magnifying camera
 * pair, the front and back light cameras, and two projectors, all parented to that child. The
 * magnifying cameras fill m_rt, which is shown on the front glass. The light cameras capture the
 * LightSource layer into textures that the projectors cast onto Screen-layer objects. Update
 * re-aims the magnifying cameras and refreshes the projector directions. OnFocusLengthChanged and
 * OnPositionChanged recompute thin-lens distances for blur and virtual-image copies, and OnDestroy
 * returns the textures.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Debug = UnityEngine.Debug;

namespace VLabGeneralAbility
{
    public class ConvexLens : MonoBehaviour
    {
        public bool m_showVirtualImage = true;
        /// <summary>
        /// Only OnFocusLengthChanged reads these bounds, mapping the focal value onto the near
        /// camera's field of view.
        /// </summary>
        private float min_viewAngle = 30;    //虚像视角的范围为[min_viewAngle,max_viewAngle]，最小不为0，否则发生奇异
        private float max_viewAngle = 90;
        /// <summary>
        /// Sets the light and magnifying cameras' clip planes and feeds the thin-lens math.
        /// OnFocusLengthChanged clamps it to [0.05, 0.5], but the value present when Init runs is
        /// used as is.
        /// </summary>
        public float m_focalLength = 0.1f;  //焦距
        private string _frontGlass = "front";
        private string _backGlass = "back";
        /// <summary>
        /// targetobj and screenobj are looked up scene-wide with GameObject.Find, whereas
        /// frontGlass is searched only among this object's children.
        /// </summary>
        private string _targetobj = "front";
        private string _screenobj = "back";

        public string frontGlass
        {
            get { return _frontGlass; }
            set { _frontGlass = value; }
        }

        public string backGlass
        {
            get { return _backGlass; }
            set { _backGlass = value; }
        }

        public string targetobj
        {
            get { return _targetobj; }
            set { _targetobj = value; }
        }

        public string screenobj
        {
            get { return _screenobj; }
            set { _screenobj = value; }
        }

        //物体放大摄像机
        private GameObject m_concaveCam;//凹透镜中心点
        /// <summary>
        /// Orthographic camera that renders only the VirtualImage layer into m_rt. It stays
        /// inactive until OnPositionChanged finds a visible object inside the focal length.
        /// </summary>
        private GameObject m_concaveCamNear;
        /// <summary>
        /// Its position, reflected through the lens centre in SetLook, sets where both magnifying
        /// cameras point.
        /// </summary>
        public Camera m_MainCamera;

        //物体复制摄像机
        private GameObject m_lightCamFront;
        /// <summary>
        /// Back and front light cameras both sit at the lens centre, facing opposite ways, and
        /// render only the LightSource layer.
        /// </summary>
        private GameObject m_lightCamBack;

        //焦距变化相机

        private CameraFilterPack_Blur_Movie _blurScriptFront;						// script for filter
        /// <summary>
        /// OnPositionChanged sets these radii from how far the screen is from the computed image
        /// distance.
        /// </summary>
        private CameraFilterPack_Blur_Movie _blurScriptBack;				// script for filter

        /// <summary>
        /// m_rt is shared by both magnifying cameras and the front glass material.
        /// </summary>
        private RenderTexture m_rt;
        /// <summary>
        /// The names are crossed: m_rtFront is written by the back camera and m_rtBack by the front
        /// camera.
        /// </summary>
        private RenderTexture m_rtFront;
        private RenderTexture m_rtBack;

        //投射图像的Projector
        private GameObject m_imageProjFront;
        private GameObject m_imageProjBack;

        //虚拟镜像
        private Dictionary<GameObject, GameObject> m_mapRealVirtual;

        //凸透镜中心
        private Transform m_center;
        public GameObject m_target;
        public GameObject m_convex;
        public GameObject m_screen;
        /// <summary>
        /// Cached in CreatMagnifyCamera and used as the frustum for the visibility test in
        /// OnPositionChanged.
        /// </summary>
        Camera camNear;

        public Renderer rend;

        //凹透镜相机<->目标物体
        private void Awake()
        {
            // Awake runs before Init. If no object named LabObjectCamera exists, any camera
            // already assigned in the inspector is kept.
            GameObject objCam = GameObject.Find("LabObjectCamera");
            if (objCam != null)
            {
                m_MainCamera = objCam.GetComponent<Camera>();
            }
        }
        //Init 用于赋予型号的光滑材质，因为每次是从LabObject里面取出的物体，光滑材质是没有的
        public void Init(int type, string path, string front, string back,string target,string screen)
        {
            //临时赋值
            frontGlass = front;
            // The back argument is not stored, so backGlass keeps its previous value.
            targetobj = target;
            screenobj = screen;
            // Each texture is 256x256 with a 24-bit depth buffer from Unity's temporary pool, and
            // OnDestroy must return each one with ReleaseTemporary. They are allocated before the
            // Create calls because those calls assign them as camera targets and material
            // textures.
            int iTempSize = 256;
            m_rt = RenderTexture.GetTemporary(iTempSize, iTempSize, 24);
            m_rtFront = RenderTexture.GetTemporary(iTempSize, iTempSize, 24);
            m_rtBack = RenderTexture.GetTemporary(iTempSize, iTempSize, 24);

            m_mapRealVirtual = new Dictionary<GameObject, GameObject>();
            // m_center becomes the parent of every camera and projector created below. The path is
            // resolved relative to this transform.
            m_center = transform.FindChild(path);
            CreatMagnifyCamera(m_center);
            CreateCamera(m_center);
            CreateProjector(m_center);
        }

        private void CreatMagnifyCamera(Transform parent)
        {
            //新建凹透镜摄像机，关闭渲染
            m_concaveCamNear = new GameObject("MagnigyCamNear", typeof(Camera));
            m_concaveCamNear.transform.parent = parent;
            m_concaveCamNear.transform.localPosition = Vector3.zero;
            m_concaveCamNear.transform.rotation = parent.transform.rotation;
            m_concaveCamNear.layer = LayerMask.NameToLayer("LabObject");
            camNear = m_concaveCamNear.GetComponent<Camera>();
            // Clears only depth, so this camera's VirtualImage-layer output is drawn into m_rt
            // without erasing what is already there.
            camNear.clearFlags = CameraClearFlags.Depth;
            // The main magnifying camera excludes this layer, so virtual copies reach m_rt only
            // through this camera.
            camNear.cullingMask = (1 << LayerMask.NameToLayer("VirtualImage"));
            camNear.orthographic = true;
            // Half-height of 0.1 world units.
            camNear.orthographicSize = 0.1f;
            camNear.nearClipPlane = 0.01f;
            camNear.depth = -1f;
            camNear.targetTexture = m_rt;


            //新建凹透镜摄像机，启用渲染
            m_concaveCam = new GameObject("MagnigyCam", typeof(Camera), typeof(CameraFlip));
            m_concaveCam.transform.parent = parent;
            m_concaveCam.transform.localPosition = Vector3.zero;
            m_concaveCam.transform.rotation = parent.transform.rotation;
            m_concaveCam.layer = LayerMask.NameToLayer("LabObject");
            Camera cam = m_concaveCam.GetComponent<Camera>();
            cam.cullingMask = ~(1 << LayerMask.NameToLayer("VirtualImage"));
            // With the default focal length of 0.1, this camera draws from 0.08 to 10.
            cam.nearClipPlane = m_focalLength - 0.02f;      //放大相机渲染区域：[焦距，焦距+2],若小于焦距，渲染不到镜体，相当于摄像机看到的透镜到成像平面的区域不见了(透明)
            cam.farClipPlane = 10;
            cam.depth = -1f;
            cam.targetTexture = m_rt;
            
            CameraFlip cf = m_concaveCam.GetComponent<CameraFlip>();
            cf.upDownFlip = true;
            cf.leftRightFlip = true;
            // The front glass is looked up under this transform. Its renderer gets an instanced
            // material switched to the ConLens shader with m_rt as _MainTex. Nothing changes if
            // the child or the shader is missing.
            Transform trFront = transform.Find(frontGlass);
            if (trFront)
            {
                Renderer rendererFront = trFront.GetComponent<Renderer>();
                Shader shader = ResourceHelper.LoadShader("Custom/ConLens");
                if (shader)
                {
                    rendererFront.material.shader = shader;
                    rendererFront.material.SetTexture("_MainTex", m_rt);
                }
            }

             // OnPositionChanged activates this camera only while an object is inside the focal
             // length and visible.
             m_concaveCamNear.SetActive(false);
        }

       private IEnumerator ActiveNearMagnifyCam()
       {
           yield return new WaitForSeconds(1.5f);
           m_concaveCamNear.SetActive(true);

       }

        private void CreateCamera(Transform parent)
        {

            m_lightCamFront = new GameObject("Front Camera", typeof(Camera),typeof(CameraFlip), typeof(CameraFilterPack_Blur_Movie));
            m_lightCamFront.transform.parent = parent;
            m_lightCamFront.transform.localPosition = Vector3.zero;
            m_lightCamFront.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
            m_lightCamFront.layer = LayerMask.NameToLayer("LabObject");
            CameraFlip cfFront = m_lightCamFront.GetComponent<CameraFlip>();
            cfFront.upDownFlip = true;
            cfFront.leftRightFlip = true;

            //焦距调整变化
            _blurScriptFront = m_lightCamFront.GetComponent<CameraFilterPack_Blur_Movie>();


            Camera camFront = m_lightCamFront.GetComponent<Camera>();
            camFront.clearFlags = CameraClearFlags.SolidColor;
            camFront.backgroundColor = Color.black;
            // The black solid background means the texture holds only light-source pixels.
            camFront.cullingMask = 1 << LayerMask.NameToLayer("LightSource");
            camFront.depth = -1f;
            // Writes m_rtBack. Through the swapped materials in CreateProjector, this image ends
            // up on the front projector.
            camFront.targetTexture = m_rtBack;
            // Only light sources between one and two focal-length-plus-one units away are
            // captured; for example, a focal length of 0.1 gives the range [0.1, 1.1].
            // OnFocusLengthChanged keeps these planes in step.
            camFront.nearClipPlane = m_focalLength;
            camFront.farClipPlane = m_focalLength + 1;




            m_lightCamBack = new GameObject("Back Camera", typeof(Camera), typeof(CameraFlip), typeof(CameraFilterPack_Blur_Movie));
            m_lightCamBack.transform.parent = parent;
            m_lightCamBack.transform.localPosition = Vector3.zero;
            m_lightCamBack.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
            m_lightCamBack.layer = LayerMask.NameToLayer("LabObject");
            CameraFlip cfBack = m_lightCamBack.GetComponent<CameraFlip>();
            cfBack.upDownFlip = true;
            cfBack.leftRightFlip = true;

            //焦距调整变化
            _blurScriptBack = m_lightCamBack.GetComponent<CameraFilterPack_Blur_Movie>();


            Camera camBack = m_lightCamBack.GetComponent<Camera>();
            camBack.clearFlags = CameraClearFlags.SolidColor;
            camBack.backgroundColor = Color.black;
            camBack.cullingMask = 1 << LayerMask.NameToLayer("LightSource");
            camBack.depth = -1f;
            // Writes m_rtFront, which ends up on the back projector.
            camBack.targetTexture = m_rtFront;
            camBack.nearClipPlane = m_focalLength;
            camBack.farClipPlane = m_focalLength + 1;






        }

        //目前仅实现放映正像（和光线方向相同），未实现反像（和光线方向相反）；要实现反像，需要LightImage反射光线透射后的阴影方向投射回镜体上
        private void CreateProjector(Transform parent)
        {
            //为了避免render to texture的时候发生图像的重叠，需要realImage使用阴影方向的反方向进行投射
            m_imageProjFront = new GameObject("Front imageProj", typeof(Projector), typeof(ShadowClipper));
            m_imageProjFront.transform.parent = parent;
            // Both projectors are placed at the lens centre in world space.
            m_imageProjFront.transform.position = parent.position;
            // Copies the parent's world rotation.
            m_imageProjFront.transform.rotation = parent.rotation;
            m_imageProjFront.layer = LayerMask.NameToLayer("LabObject");

            m_imageProjBack = new GameObject("Back imageProj", typeof(Projector), typeof(ShadowClipper));
            m_imageProjBack.transform.parent = parent;
            m_imageProjBack.transform.position = parent.position;
            // This rotation is relative to the parent. The front projector instead copies the
            // parent's rotation.
            m_imageProjBack.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
            m_imageProjBack.layer = LayerMask.NameToLayer("LabObject");

            Projector proj = m_imageProjFront.GetComponent<Projector>();
            // Inverting the mask leaves only the Screen layer unignored, so projections land only
            // on screens.
            proj.ignoreLayers = ~(1 << LayerMask.NameToLayer("Screen"));

            Projector proj1 = m_imageProjBack.GetComponent<Projector>();
            proj1.ignoreLayers = ~(1 << LayerMask.NameToLayer("Screen"));

            Shader shaderRealImage = ResourceHelper.LoadShader("Projector/RealImage");
            if (shaderRealImage)
            {
                // Two separate material instances let each projector carry its own texture and
                // _ProjectorDir.
                Material realProj = new Material(shaderRealImage);
                Material realProj1 = new Material(shaderRealImage);
                realProj.SetTexture("_ShadowTex", m_rtFront);
                realProj1.SetTexture("_ShadowTex", m_rtBack);
                // This is only the starting direction; SetProjectDirection overwrites it every
                // frame.
                realProj.SetVector("_ProjectorDir", proj.transform.TransformDirection(proj.gameObject.transform.forward));
                realProj1.SetVector("_ProjectorDir", proj1.transform.TransformDirection(proj1.gameObject.transform.forward));
                // Combined with the crossed camera targets, the front projector gets m_rtBack,
                // which the front camera renders, and the back projector gets m_rtFront, which the
                // back camera renders.
                proj.material = realProj1;//和直觉恰好相反//真正的反像//投影之后会在透镜内暂时出现反向投射//结果需要调换Materail的位置
                proj1.material = realProj;//和直觉恰好相反
            }
        }

        // set camera position 这个公式目前存在疑问
        private void SetLook(Vector3 pStart, Vector3 pMiddle)
        {
            // pEnd is pStart reflected through pMiddle (2*pMiddle - pStart). For example, a start
            // of (0,0,0) and a middle of (0,0,1) give (0,0,2), so both cameras look along the line
            // from the main camera through the lens centre.
            Vector3 pEnd = new Vector3(2 * pMiddle.x - pStart.x, 2 * pMiddle.y - pStart.y, 2 * pMiddle.z - pStart.z);//为什么？
            m_concaveCam.transform.LookAt(pEnd);
            m_concaveCamNear.transform.LookAt(pEnd);
        }

        private void Update()
        {
            if (m_MainCamera != null && m_concaveCam != null)//放大镜放大区域大小指针向量必须是向量，否则光线不汇聚。
            {
                // The magnifying camera sits at the lens centre, so its position serves as
                // pMiddle. SetProjectDirection below runs every frame and relies on Init having
                // created the projectors.
                SetLook(m_MainCamera.transform.position, m_concaveCam.transform.position);
            }

            //射入“物体放大相机”的光线的方向
            SetProjectDirection();
        }

        #region 投射图像阴影交互有待改进

        //投影方向需要使用ShadowClipper的原因：
        //因流场，物体不透明度加大的其他对象使RealImage投射方向投射方向突变

        private void SetProjectDirection()
        {
            // Each frame, m_hitForward is read from each projector's ShadowClipper, transformed
            // from that projector's local space to world space, and written into the projector's
            // own material created in CreateProjector.
            Projector proj = m_imageProjFront.GetComponent<Projector>();
            Projector proj1 = m_imageProjBack.GetComponent<Projector>();
            ShadowClipper sc = m_imageProjFront.GetComponent<ShadowClipper>();
            ShadowClipper sc1 = m_imageProjBack.GetComponent<ShadowClipper>();
            proj.material.SetVector("_ProjectorDir",
                proj.transform.TransformDirection(sc.m_hitForward));

            proj1.material.SetVector("_ProjectorDir",
                proj1.transform.TransformDirection(sc1.m_hitForward));
        }
        #endregion

        private void OnDestroy()
        {
           
            // Each camera's target is cleared before its texture is released. m_rt feeds both
            // magnifying cameras, so both are detached.
            if (m_rt)
            {
                Camera cam = m_concaveCam.GetComponent<Camera>();
                Camera cam1 = m_concaveCamNear.GetComponent<Camera>();
                cam.targetTexture = null;
                cam1.targetTexture = null;

                RenderTexture.ReleaseTemporary(m_rt);
                m_rt = null;
            }

            if (m_rtFront)
            {
                // m_rtFront is the back camera's target, so that camera is detached here.
                Camera cam = m_lightCamBack.GetComponent<Camera>();
                cam.targetTexture = null;
                RenderTexture.ReleaseTemporary(m_rtFront);
                m_rtFront = null;
            }
            if (m_rtBack)
            {
                // m_rtBack is the front camera's target.
                Camera cam = m_lightCamFront.GetComponent<Camera>();
                cam.targetTexture = null;
                RenderTexture.ReleaseTemporary(m_rtBack);
                m_rtBack = null;
            }

        }
        #region 视觉交互接口合并 超出处理范围

        public void OnFocusLengthChanged(float s)
        {
            Camera camNear = m_concaveCamNear.GetComponent<Camera>();
            if (camNear)
            {
                // Uses the raw s, before the clamp below. For example, s = 0.35 gives k = 0.1 and
                // a field of view of 30 + 60*0.1 = 36, and s = 0.5 gives 45.
                float k = s - 0.25f;
                camNear.fieldOfView = min_viewAngle + (max_viewAngle - min_viewAngle) * k;
            }

            // For example, 0.6 becomes 0.5 and 0.01 becomes 0.05, in which case the magnifying
            // near plane below becomes 0.03.
            m_focalLength = Mathf.Clamp(s, 0.05f, 0.5f);
            Camera cameraFront = m_lightCamFront.GetComponent<Camera>();
            Camera cameraBack = m_lightCamBack.GetComponent<Camera>();
            Camera magnigyCam = m_concaveCam.GetComponent<Camera>();
            cameraFront.nearClipPlane = m_focalLength;
            cameraBack.nearClipPlane = m_focalLength;
            magnigyCam.nearClipPlane = m_focalLength - 0.02f;
            cameraFront.farClipPlane = m_focalLength + 1;
            cameraBack.farClipPlane = m_focalLength + 1;

            //因为凸透镜的方向跟着动态改变 所以使用ResetProjection恢复翻转 并重新计算每个分量
            cameraFront.ResetProjectionMatrix();
            cameraBack.ResetProjectionMatrix();
            CameraFlip cfFront = m_lightCamFront.GetComponent<CameraFlip>();
            CameraFlip cfBack = m_lightCamBack.GetComponent<CameraFlip>();
            cfFront.FlipCamera();
            cfBack.FlipCamera();
        }

        /// <summary>
        /// Recomputes both thin-lens cases from axial distances: a virtual image when an object is
        /// within the focal length, and blur on the light cameras when a real image forms.
        /// </summary>
        public void OnPositionChanged()
        {
            // Only performs lookups while the cached references are null.
            FindTargetScreen();
            if (m_target == null || m_screen == null)
                return;

            // u is the absolute distance of the target along the lens axis. For example, with the
            // centre at the origin facing +Z, a target at (0.1, 0, -0.3) gives u = 0.3.
            float u = Vector3.Dot(m_center.transform.forward, m_target.transform.position - m_center.transform.position);
            u = Mathf.Abs(u);

            // v is the screen's axial distance, measured the same way.
            float v = Vector3.Dot(m_center.transform.forward, m_screen.transform.position - m_center.transform.position);
            v = Mathf.Abs(v);

            //高斯公式
            float v1 = float.PositiveInfinity;
            //物体在近/凸透镜焦距内放大成像
            if (m_showVirtualImage)
            {
                // Searched by name again, independently of m_target. If it or its renderer is
                // missing, the return exits the whole method, so the blur is not updated either.
                GameObject _goLaZhu = GameObject.Find(targetobj);
                if (_goLaZhu)
                {
                    rend = _goLaZhu.GetComponentInChildren<Renderer>();
                }
                if (!_goLaZhu || !rend)
                {
                    return;
                }
                // Tests the object's bounds against camNear's frustum; a partly visible box counts
                // as visible.
                bool isVisible = IsVisibleFrom(rend,camNear);
                if(isVisible)
                {
                    float distance = Vector3.Dot(m_center.transform.forward, _goLaZhu.transform.position - m_center.transform.position);
                    distance = Mathf.Abs(distance);
                    // The 0.001 margin keeps the denominator below away from zero. For example, f
                    // = 0.1 and d = 0.05 give v1 = 0.1 * 0.05 / 0.05 = 0.1.
                    if (distance + 0.001f < m_focalLength)
                    {
                        v1 = m_focalLength * distance / (m_focalLength - distance);
                        m_concaveCamNear.SetActive(true);
                        ShowVirtualImage(_goLaZhu, distance, v1);
                    }
                    else
                    {
                        m_concaveCamNear.SetActive(false);
                        HideVirtualImage(_goLaZhu);
                    }
                }
                else
                {
                    m_concaveCamNear.SetActive(false);
                    HideVirtualImage(_goLaZhu);
                }
            }
            // Real-image case. For example, f = 0.1 and u = 0.3 give v1 = 0.03 / 0.2 = 0.15. When
            // u <= f, the blur radii keep their last values.
            if (u > m_focalLength )
            {
                v1 = m_focalLength * u / (u - m_focalLength);

                // diff is how far the screen is from the sharp image. For example, diff = 0.003
                // gives a radius of 0.3, 0.02 gives 20, and 0.1 gives 1000.
                float diff = Mathf.Abs(v1 - v);
                if (diff < 0.005)
                {
                    _blurScriptFront.Radius = 100 * diff;
                    _blurScriptBack.Radius = 100 * diff;
                }
                else if (diff < 0.05)
                {
                    _blurScriptFront.Radius = 1000 * diff;
                    _blurScriptBack.Radius = 1000 * diff;
                }
                else
                {
                    _blurScriptFront.Radius = 10000 * diff;
                    _blurScriptBack.Radius = 10000 * diff;
                }
            }

        }
        #endregion
        /// <summary>
        /// Compares the renderer's world-space axis-aligned box with the camera's six frustum
        /// planes, so any overlap of the box returns true even if the mesh itself is not in view.
        /// </summary>
        bool IsVisibleFrom(Renderer renderer, Camera camera)
        {
            Plane[] planes = GeometryUtility.CalculateFrustumPlanes(camera);
            return GeometryUtility.TestPlanesAABB(planes, renderer.bounds);
        }// 面是否在视野范围内？
        private void ShowVirtualImage(GameObject target, float u, float v)
        {
            // u is the object's axial distance and v the virtual image distance computed in
            // OnPositionChanged.
            if (m_mapRealVirtual.ContainsKey(target))
            {
                m_mapRealVirtual[target].SetActive(true);
            }
            else
            {
                //实例化
                GameObject goVirtual = GameObject.Instantiate(target, target.transform.parent);
                // The root and every child move to VirtualImage, so only the near magnifying
                // camera renders the copy.
                goVirtual.layer = LayerMask.NameToLayer("VirtualImage");
                foreach (Transform tran in goVirtual.GetComponentsInChildren<Transform>())
                {
                    tran.gameObject.layer = LayerMask.NameToLayer("VirtualImage");
                }
                m_mapRealVirtual[target] = goVirtual;


                //物体的Renderer可能启用了前向渲染的光源，所以渲染顺序不同，放大相机渲染的大小可能不同
                Renderer rendererTemp = goVirtual.GetComponent<Renderer>();

                //关闭脚本 有些物体的属性同时会被当作镜子，仍然需要光路追踪代码
                MonoBehaviour[] goMonoBehaviour = goVirtual.GetComponents<MonoBehaviour>();
                for (int i = 0; i < goMonoBehaviour.Length; i++)
                {
                    goMonoBehaviour[i].enabled = false;
                }
                //实验台蜡烛粒子特效放大效果不一样
                ParticleSystem ps = FindUtility.FindChild(goVirtual.transform, "GameObjScale/LaZhu/FirePosition/effect_fire_jiujingdeng/f1").GetComponent<ParticleSystem>();
                if (ps)
                {
                    // Hierarchy scaling makes the flame particles grow with the enlarged copy.
                    ps.scalingMode = ParticleSystemScalingMode.Hierarchy;
                }
            }
            // Magnification f/(f-u). For example, f = 0.1 and u = 0.05 give 2.
            float imageScale = m_focalLength / (m_focalLength - u);
            // As u approaches f the ratio grows without bound; for example, u = 0.099 gives 100,
            // which is clamped to 10.
            imageScale = Mathf.Clamp(imageScale, 1f, 10f);
            m_mapRealVirtual[target].transform.localScale = new Vector3(target.transform.localScale.x * imageScale,
                target.transform.localScale.y * imageScale,
                target.transform.localScale.z * imageScale);

            Vector3 dir = Vector3.Normalize(target.transform.position - m_center.position);
            float distance = Vector3.Distance(target.transform.position, m_center.position);
            // distance/u rescales the full offset to its axial part, so the copy lands on the same
            // ray from the centre with axial distance v. For example, an on-axis target at u =
            // 0.05 with v = 0.1 is placed 0.1 out on the object's side.
            float k = v * distance / u;
            Vector3 pos = m_center.position + dir * k;

            m_mapRealVirtual[target].transform.position = pos;
        }

        private void HideVirtualImage(GameObject target)
        {
            // Copies are only deactivated and kept in the map for reuse, never destroyed here.
            if (m_mapRealVirtual.ContainsKey(target))
            {
                GameObject goVirtual = m_mapRealVirtual[target];
                goVirtual.SetActive(false);
            }
        }

        //有些对象存在动态生成，所以需要没帧去寻找
        private void FindTargetScreen()
        {
           

            // Unity's null comparison also treats destroyed objects as null, so a removed target
            // or screen is searched for again on the next call.
            if (m_target == null)
            {
                m_target = GameObject.Find(targetobj);//lighter,front
            }
            if (m_screen == null)
            {
                m_screen = GameObject.Find(screenobj);//lightImage,back
            }
           
        }
	}
}

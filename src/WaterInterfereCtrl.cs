using Autofac;
using NDVLab.LabFramework;
using UnityEngine;
using UnityEngine.Events;

namespace VLabGeneralAbility
{
    /// <summary>
    /// 干涉水波纹
    /// </summary>
    public class WaterInterfereCtrl : MonoBehaviour
    {
        #region Variables
        [Header("Water Plane")]
        public Camera m_MainCamera;
        public GameObject m_WaterPlane;
        public GameObject m_WaterPlane1;
        public int m_Grid = 128;
        public float m_Width = 0.285f;
        public LayerMask m_WaterForceLayer;
        public LayerMask m_WaterForceLayerYS;
        private int m_Resolution = 128;
        private float m_ClipPlaneOffset = 0.07f;
        private float orthSize = 0.17f;

        [Header("Water Material")]
        public Material m_MatShading;
        public Material m_MatSimulation;
        public Material m_MatHeightToNormal;
        public Material m_MatShadingYS;
        public Material m_MatSimulationYS;
        public Material m_MatHeightToNormalYS;
        public Color m_Diffuse = new Color(0.0f, 0.5f, 1.0f, 1.0f);
        public Color m_Specular = Color.white;
        [Range(0, 1)]
        public float m_Damping = 0.96f;
        [Range(0.01f, 0.5f)]
        public float m_HeightScale = 0.01f;

        [Header("Internal Maps")]
        public RenderTexture[] m_RTHeightmaps = new RenderTexture[3];
        [Header("Internal MapsYS")]
        public RenderTexture[] m_RTHeightmapsYS = new RenderTexture[3];
        public RenderTexture m_RTNormal = null;
        public RenderTexture m_RTReflection = null;
        public RenderTexture m_RTRefraction = null;
        public RenderTexture m_RTNormalYS = null;

        private Camera m_CamReflection = null;
        private Camera m_CamRefraction = null;
        private Camera m_CamOrth = null;
        private Camera m_CamOrthYS = null;

        private bool yanshe_on = false;
        private bool power_on = false;

        private GameObject Ball_L;
        private GameObject Ball_R;
        private GameObject Ball_M;
        private BallAutoMove BallAutoMove_L;
        private BallAutoMove BallAutoMove_R;
        private BallAutoMove BallAutoMove_M;

        private float _ScaleValue = 1;

        public float ScaleValue
        {
            get { return _ScaleValue; }
            set { _ScaleValue = value; }
        }
        #endregion

        public void InitWater(string Water_GS, string nameL, string nameR, string Water_YS, string nameM, string mainCamera, string layer1, string layer2)
        {
            var GlobalSetting = DependencyInjection.Container.Resolve<IGlobalSetting>();
            ScaleValue = (float)GlobalSetting.GetValue("SuoFangBiLi");
            var orthsize1 = orthSize * ScaleValue;

            InitGanSheWater(Water_GS, layer1, orthsize1);
            InitYanSheWater(Water_YS, layer2, orthsize1);

            SetAutoBall(nameL, nameR, nameM);

            GetScale();
            if (mainCamera == null)
                return;
            GameObject _mainCamera = GameObject.Find(mainCamera);
            if (_mainCamera != null)
            {
                m_MainCamera = _mainCamera.GetComponent<Camera>();
                CreateInternalCameras(m_MainCamera.gameObject.transform);
            }
        }

        private void GetScale()
        {
            var GlobalSetting = DependencyInjection.Container.Resolve<IGlobalSetting>();
            GlobalSetting.AddListener("SuoFangBiLi", SZDXSystemSettingListener);//监听设置

        }
        /// <summary>
        /// 缩放比例设置监听
        /// </summary>
        /// <param name="obj"></param>
        private void SZDXSystemSettingListener(object obj)
        {
            var value = (float)obj;

            if (m_CamOrth && m_CamOrthYS)
            {
                ScaleValue = value;
                m_CamOrth.orthographicSize = orthSize * ScaleValue;
                m_CamOrthYS.orthographicSize = orthSize * ScaleValue;
            }
        }

        private void InitGanSheWater(string Water_GS, string layer, float orthsize)
        {
            if (string.IsNullOrEmpty(Water_GS))
            {
                Debug.LogError(string.Format("InitWater ERROR : 未设置水体路径"));
            }

            m_WaterPlane = FindUtility.FindChildGameObject(transform, Water_GS);
            if (m_WaterPlane == null)
            {
                Debug.LogError(string.Format("InitWater ERROR : 找不到目标路径 = {0}", Water_GS));
            }

            m_WaterForceLayer = 1 << LayerMask.NameToLayer(layer);

            GetMaterial("material");

            IW3DUtils.CreateGridPlane(m_WaterPlane, m_MatShading, m_Grid, m_Width, m_Width,
                new Vector3(-m_Width / 2, 0, -m_Width / 2));

            m_CamOrth = IW3DUtils.CreateOrthographicCamera(m_WaterPlane.transform, m_WaterForceLayer, orthsize);

            CreateInternalMaps();
            m_CamOrth.targetTexture = m_RTHeightmaps[1];
        }

        private void InitYanSheWater(string Water_YS, string layer, float orthsize)
        {
            if (string.IsNullOrEmpty(Water_YS))
            {
                Debug.LogError(string.Format("InitWater ERROR : 未设置水体路径"));
            }

            m_WaterPlane1 = FindUtility.FindChildGameObject(transform, Water_YS);
            if (m_WaterPlane1 == null)
            {
                Debug.LogError(string.Format("InitWater ERROR : 找不到目标路径 = {0}", Water_YS));
            }

            m_WaterForceLayerYS = 1 << LayerMask.NameToLayer(layer);

            IW3DUtils.CreateGridPlane(m_WaterPlane1, m_MatShadingYS, m_Grid, m_Width / 3, m_Width,
                new Vector3(-0.01f, 0, -m_Width / 2));

            m_CamOrthYS = IW3DUtils.CreateOrthographicCamera(m_WaterPlane1.transform, m_WaterForceLayerYS, orthsize);

            CreateInternalMapsYS();
            m_CamOrthYS.targetTexture = m_RTHeightmapsYS[1];
        }

        private void SetAutoBall(string nameL, string nameR, string nameM)
        {
            Ball_L = FindUtility.FindChildGameObject(transform, nameL);
            Ball_R = FindUtility.FindChildGameObject(transform, nameR);
            Ball_M = FindUtility.FindChildGameObject(transform, nameM);

            BallAutoMove_L = Ball_L.AddComponent<BallAutoMove>();
            BallAutoMove_R = Ball_R.AddComponent<BallAutoMove>();
            BallAutoMove_M = Ball_M.AddComponent<BallAutoMove>();

            Ball_L.SetActive(false);
            Ball_R.SetActive(false);
            Ball_M.SetActive(false);
        }

        private void CreateInternalMapsYS()
        {
            RenderTextureFormat format = RenderTextureFormat.ARGBFloat;

            m_MatShadingYS.EnableKeyword("IW3D_USE_FloatRenderTarget");
            m_MatSimulationYS.EnableKeyword("IW3D_USE_FloatRenderTarget");
            m_MatHeightToNormalYS.EnableKeyword("IW3D_USE_FloatRenderTarget");
            m_MatHeightToNormalYS.SetFloat("_InvRadius", 0.1f * 100);
            // Create internal maps
            m_RTHeightmapsYS[0] = new RenderTexture(m_Resolution, m_Resolution, 0, format);
            m_RTHeightmapsYS[0].wrapMode = TextureWrapMode.Clamp;
            m_RTHeightmapsYS[0].name = "Pre Frame Height YS";
            m_RTHeightmapsYS[0].autoGenerateMips = false;
            m_RTHeightmapsYS[0].isPowerOfTwo = true;

            m_RTHeightmapsYS[1] = new RenderTexture(m_Resolution, m_Resolution, 0, format);
            m_RTHeightmapsYS[1].wrapMode = TextureWrapMode.Clamp;
            m_RTHeightmapsYS[1].name = "Curr Frame Height YS";
            m_RTHeightmapsYS[1].autoGenerateMips = false;
            m_RTHeightmapsYS[1].isPowerOfTwo = true;

            m_RTHeightmapsYS[2] = new RenderTexture(m_Resolution, m_Resolution, 0, format);
            m_RTHeightmapsYS[2].wrapMode = TextureWrapMode.Clamp;
            m_RTHeightmapsYS[2].name = "Next Frame Height YS";
            m_RTHeightmapsYS[2].autoGenerateMips = false;
            m_RTHeightmapsYS[2].isPowerOfTwo = true;

            m_RTNormalYS = new RenderTexture(m_Resolution, m_Resolution, 0, RenderTextureFormat.ARGB32);
            m_RTNormalYS.wrapMode = TextureWrapMode.Clamp;
            m_RTNormalYS.name = "Normal Map YS";
            m_RTNormalYS.autoGenerateMips = false;
            m_RTNormalYS.isPowerOfTwo = true;

            // Clear install maps
            RenderTexture temp = RenderTexture.active;
            RenderTexture.active = m_RTHeightmapsYS[0];
            GL.Clear(false, true, new Color(0, 0, 0, 0));
            RenderTexture.active = m_RTHeightmapsYS[1];
            GL.Clear(false, true, new Color(0, 0, 0, 0));
            RenderTexture.active = m_RTHeightmapsYS[2];
            GL.Clear(false, true, new Color(0, 0, 0, 0));
            RenderTexture.active = temp;
        }

        private void CreateInternalMaps()
        {
            RenderTextureFormat format = RenderTextureFormat.ARGBFloat;
#if UNITY_WEBGL
        format = RenderTextureFormat.ARGB32;
#endif

            m_MatShading.EnableKeyword("IW3D_USE_FloatRenderTarget");
            m_MatSimulation.EnableKeyword("IW3D_USE_FloatRenderTarget");
            m_MatHeightToNormal.EnableKeyword("IW3D_USE_FloatRenderTarget");
            m_MatHeightToNormal.SetFloat("_InvRadius", 0.5f);
            // Create internal maps
            m_RTHeightmaps[0] = new RenderTexture(m_Resolution, m_Resolution, 0, format);
            m_RTHeightmaps[0].wrapMode = TextureWrapMode.Clamp;
            m_RTHeightmaps[0].name = "Pre Frame Height";
            m_RTHeightmaps[0].autoGenerateMips = false;
            m_RTHeightmaps[0].isPowerOfTwo = true;

            m_RTHeightmaps[1] = new RenderTexture(m_Resolution, m_Resolution, 0, format);
            m_RTHeightmaps[1].wrapMode = TextureWrapMode.Clamp;
            m_RTHeightmaps[1].name = "Curr Frame Height";
            m_RTHeightmaps[1].autoGenerateMips = false;
            m_RTHeightmaps[1].isPowerOfTwo = true;

            m_RTHeightmaps[2] = new RenderTexture(m_Resolution, m_Resolution, 0, format);
            m_RTHeightmaps[2].wrapMode = TextureWrapMode.Clamp;
            m_RTHeightmaps[2].name = "Next Frame Height";
            m_RTHeightmaps[2].autoGenerateMips = false;
            m_RTHeightmaps[2].isPowerOfTwo = true;

            m_RTNormal = new RenderTexture(m_Resolution, m_Resolution, 0, RenderTextureFormat.ARGB32);
            m_RTNormal.wrapMode = TextureWrapMode.Clamp;
            m_RTNormal.name = "Normal Map";
            m_RTNormal.autoGenerateMips = false;
            m_RTNormal.isPowerOfTwo = true;

            // Clear install maps
            RenderTexture temp = RenderTexture.active;
            RenderTexture.active = m_RTHeightmaps[0];
            GL.Clear(false, true, new Color(0, 0, 0, 0));
            RenderTexture.active = m_RTHeightmaps[1];
            GL.Clear(false, true, new Color(0, 0, 0, 0));
            RenderTexture.active = m_RTHeightmaps[2];
            GL.Clear(false, true, new Color(0, 0, 0, 0));
            RenderTexture.active = temp;


            m_RTReflection = new RenderTexture(256, 256, 16);
            m_RTReflection.name = "Reflection";
            m_RTReflection.autoGenerateMips = false;
            m_RTReflection.isPowerOfTwo = true;

            m_RTRefraction = new RenderTexture(256, 256, 16);
            m_RTRefraction.name = "Refraction";
            m_RTRefraction.autoGenerateMips = false;
            m_RTRefraction.isPowerOfTwo = true;
        }

        public void GetMaterial(string node)
        {
            Transform transMaterial = FindUtility.FindChild(transform, node);
            Material[] materials;
            MeshRenderer meshRenderer = transMaterial.GetComponent<MeshRenderer>();
            if (meshRenderer)
            {
                materials = meshRenderer.materials;
                m_MatShading = materials[0];
                m_MatSimulation = materials[1];
                m_MatHeightToNormal = materials[2];
                m_MatShadingYS = materials[3];
                m_MatSimulationYS = materials[4];
                m_MatHeightToNormalYS = materials[5];
            }
        }

        private void CreateInternalCameras(Transform parent)
        {
            // Reflect
            GameObject obj = new GameObject("Reflection", typeof(Camera), typeof(Skybox));
            obj.transform.parent = parent;
            m_CamReflection = obj.GetComponent<Camera>();
            m_CamReflection.enabled = false;
            m_CamReflection.transform.position = transform.position;
            m_CamReflection.transform.rotation = transform.rotation;
            m_CamReflection.targetTexture = m_RTReflection;
            m_CamReflection.cullingMask = ~(1 << LayerMask.NameToLayer("Water")); // Never render water layer


            // Refract
            obj = new GameObject("Refraction", typeof(Camera), typeof(Skybox));
            obj.transform.parent = parent;
            m_CamRefraction = obj.GetComponent<Camera>();
            m_CamRefraction.enabled = false;
            m_CamRefraction.transform.position = transform.position;
            m_CamRefraction.transform.rotation = transform.rotation;
            m_CamRefraction.targetTexture = m_RTRefraction;
            m_CamRefraction.cullingMask = 0; // Never render
        }

        // Main
        void Update()
        {
            if (m_MainCamera)
            {
                IW3DUtils.SyncCameraParameters(m_MainCamera, m_CamReflection);
                IW3DUtils.SyncCameraParameters(m_MainCamera, m_CamRefraction);
                RenderToReflectionMap();
                RenderToRefractionMap();
            }

            UpdateCore();
            UpdateGPUParameters();
            if (yanshe_on)
            {
                UpdateCoreYS();
                UpdateGPUParametersYS();
            }
        }

        private void RenderToReflectionMap()
        {
            Vector3 pos = m_WaterPlane.transform.position;
            Vector3 normal = m_WaterPlane.transform.up;

            float dot = -Vector3.Dot(normal, pos) - m_ClipPlaneOffset;
            Vector4 reflectPlane = new Vector4(normal.x, normal.y, normal.z, dot);

            Matrix4x4 reflectionMat = Matrix4x4.zero;
            IW3DUtils.CalculateReflectionMatrix(ref reflectionMat, reflectPlane);

            Camera cam = m_MainCamera.transform.GetComponent<Camera>();

            // Save camera pos
            var oldPos = cam.transform.position;

            Vector3 newpos = reflectionMat.MultiplyPoint(oldPos);
            m_CamReflection.worldToCameraMatrix = cam.worldToCameraMatrix * reflectionMat;

            Vector4 clipPlane = IW3DUtils.CameraSpacePlane(m_CamReflection, pos, normal, 1.0f, m_ClipPlaneOffset);
            m_CamReflection.projectionMatrix = cam.CalculateObliqueMatrix(clipPlane);

            GL.invertCulling = true;

            m_CamReflection.transform.position = newpos;
            Vector3 euler = cam.transform.eulerAngles;
            m_CamReflection.transform.eulerAngles = new Vector3(-euler.x, euler.y, euler.z);
            m_CamReflection.Render();
            m_CamReflection.transform.position = oldPos;

            GL.invertCulling = false;
        }

        private void RenderToRefractionMap()
        {
            Vector3 pos = m_WaterPlane.transform.position;
            Vector3 normal = m_WaterPlane.transform.up;

            Camera cam = m_MainCamera.transform.GetComponent<Camera>();
            m_CamRefraction.worldToCameraMatrix = cam.worldToCameraMatrix;

            Vector4 clipPlane = IW3DUtils.CameraSpacePlane(m_CamRefraction, pos, normal, -1.0f, m_ClipPlaneOffset);
            m_CamRefraction.projectionMatrix = cam.CalculateObliqueMatrix(clipPlane);

            m_CamRefraction.transform.position = cam.transform.position;
            m_CamRefraction.transform.rotation = cam.transform.rotation;
            m_CamRefraction.Render();
        }

        private Vector4 UpdateWaveEquation(float u, float c, float d, float t)
        {
            float A = c * c * t * t / (d * d);
            float B = (4.0f - 8.0f * A) / (u * t + 2.0f);
            float C = (u * t - 2.0f) / (u * t + 2.0f);
            float D = (2.0f * A) / (u * t + 2.0f);

            return new Vector4(B, C, D, 0.0f);
        }

        private void UpdateGPUParameters()
        {
            // Setup Simulation Params
            m_MatSimulation.SetTexture("_HeightPrevTex", m_RTHeightmaps[0]);
            m_MatSimulation.SetTexture("_HeightCurrTex", m_RTHeightmaps[1]);
            m_MatSimulation.SetFloat("_Damping", m_Damping);
            // This part is controlling propagation of water waves (u, c, d, and t)
            m_MatSimulation.SetVector("_Parameters", UpdateWaveEquation(0.15f, 0.15f, 1.0f / m_Resolution, 0.03f));

            // Setup Shading Params
            Matrix4x4 temp = GL.GetGPUProjectionMatrix(m_CamOrth.projectionMatrix, true);
            Matrix4x4 mat = temp * m_CamOrth.worldToCameraMatrix;
            m_MatShading.SetMatrix("_OrthCamViewProj", mat);

            m_MatShading.SetTexture("_NormalMap", m_RTNormal);
            m_MatShading.SetTexture("_HeightMap", m_RTHeightmaps[1]);

            m_MatShading.SetFloat("_HeightScale", m_HeightScale);
            m_MatShading.SetColor("_Diffuse", m_Diffuse);
            m_MatShading.SetColor("_Specular", m_Specular);

            m_MatShading.DisableKeyword("IW3D_USE_VTF");
        }

        private void UpdateCore()
        {
            // Simulation
            m_RTHeightmaps[2].DiscardContents();
            Graphics.Blit(m_RTHeightmaps[0], m_RTHeightmaps[2], m_MatSimulation);

            // Generate Normal Map
            m_RTNormal.DiscardContents();
            Graphics.Blit(m_RTHeightmaps[1], m_RTNormal, m_MatHeightToNormal);

            // Set the target back to RTHeightmaps[1]
            m_CamOrth.targetTexture = m_RTHeightmaps[1];

            // Swap internal maps
            RenderTexture temp = m_RTHeightmaps[0];
            m_RTHeightmaps[0] = m_RTHeightmaps[1];
            m_RTHeightmaps[1] = m_RTHeightmaps[2];
            m_RTHeightmaps[2] = temp;
        }

        private void UpdateCoreYS()
        {
            // Simulation
            m_RTHeightmapsYS[2].DiscardContents();
            Graphics.Blit(m_RTHeightmapsYS[0], m_RTHeightmapsYS[2], m_MatSimulationYS);

            // Generate Normal Map
            m_RTNormalYS.DiscardContents();
            Graphics.Blit(m_RTHeightmapsYS[1], m_RTNormalYS, m_MatHeightToNormalYS);

            // Set the target back to RTHeightmaps[1]
            m_CamOrthYS.targetTexture = m_RTHeightmapsYS[1];

            // Swap internal maps
            RenderTexture temp = m_RTHeightmapsYS[0];
            m_RTHeightmapsYS[0] = m_RTHeightmapsYS[1];
            m_RTHeightmapsYS[1] = m_RTHeightmapsYS[2];
            m_RTHeightmapsYS[2] = temp;
        }

        private void UpdateGPUParametersYS()
        {
            // Setup Simulation Params
            m_MatSimulationYS.SetTexture("_HeightPrevTex", m_RTHeightmapsYS[0]);
            m_MatSimulationYS.SetTexture("_HeightCurrTex", m_RTHeightmapsYS[1]);
            m_MatSimulationYS.SetFloat("_Damping", m_Damping);
            // This part is controlling propagation of water waves (u, c, d, and t)
            m_MatSimulationYS.SetVector("_Parameters", UpdateWaveEquation(0.15f, 0.15f, 1.0f / m_Resolution, 0.03f));

            // Setup Shading Params
            Matrix4x4 temp = GL.GetGPUProjectionMatrix(m_CamOrthYS.projectionMatrix, true);
            Matrix4x4 mat = temp * m_CamOrthYS.worldToCameraMatrix;
            m_MatShadingYS.SetMatrix("_OrthCamViewProj", mat);

            m_MatShadingYS.SetTexture("_NormalMap", m_RTNormalYS);
            m_MatShadingYS.SetTexture("_HeightMap", m_RTHeightmapsYS[1]);

            m_MatShadingYS.SetFloat("_HeightScale", m_HeightScale);
            m_MatShadingYS.SetColor("_Diffuse", m_Diffuse);
            m_MatShadingYS.SetColor("_Specular", m_Specular);

            m_MatShadingYS.DisableKeyword("IW3D_USE_VTF");
        }

        public void SetHzValue(float value)
        {
            BallAutoMove_L.M_VelocityY = value;
            BallAutoMove_R.M_VelocityY = value;
        }

        public void SetStatus(bool power, bool Lball, bool Rball, bool yanshe)
        {
            power_on = power;
            yanshe_on = yanshe;
            if (power_on)
            {
                if (Lball)
                {
                    Ball_L.SetActive(true);
                }
                else
                {
                    Ball_L.SetActive(false);
                }

                if (Rball)
                {
                    Ball_R.SetActive(true);
                }
                else
                {
                    Ball_R.SetActive(false);
                }

                if (yanshe_on)
                {
                    Ball_M.SetActive(true);
                    IW3DUtils.ResetGridPlane(m_WaterPlane, m_Grid, m_Width * 2 / 3, m_Width,
                        new Vector3(-m_Width / 2, 0, -m_Width / 2));
                }
                else
                {
                    Ball_M.SetActive(false);
                    IW3DUtils.ResetGridPlane(m_WaterPlane, m_Grid, m_Width, m_Width,
                        new Vector3(-m_Width / 2, 0, -m_Width / 2));
                }
            }
            else
            {
                Ball_L.SetActive(false);
                Ball_R.SetActive(false);
                Ball_M.SetActive(false);
            }
        }
    }
}

// Stand-in for UnityEngine.Camera: Camera.main is the first enabled camera of an active object tagged "MainCamera".
// It keeps its settings and does Unity's projection and view maths (OpenGL conventions, camera space looking
// down -z) for the aspect of its target texture or of the Screen. Render() draws nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        Color = 2,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4,
    }

    public enum RenderingPath
    {
        UsePlayerSettings = -1,
        Forward = 1,
    }

    public class Camera : Behaviour
    {
        float? m_Aspect;
        Matrix4x4? m_ProjectionMatrix;
        Matrix4x4? m_WorldToCameraMatrix;
        readonly Dictionary<CameraEvent, List<CommandBuffer>> m_CommandBuffers = new Dictionary<CameraEvent, List<CommandBuffer>>();

        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        /// <summary>The enabled cameras of active objects, in creation order.</summary>
        public static Camera[] allCameras => FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray();

        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        public int cullingMask { get; set; } = -1;
        public float depth { get; set; }
        public RenderingPath renderingPath { get; set; } = RenderingPath.UsePlayerSettings;
        public RenderTexture targetTexture { get; set; }

        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        /// <summary>The part of the target the camera draws into, in 0..1 of its width and height.</summary>
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        /// <summary>Width over height of the camera's rect of its target texture, or of the Screen without one, until set.</summary>
        public float aspect
        {
            get
            {
                if (m_Aspect.HasValue) return m_Aspect.Value;
                float height = PixelHeight;
                return height > 0f ? PixelWidth / height : 1f;
            }
            set => m_Aspect = value;
        }

        /// <summary>
        /// Built from fieldOfView or orthographicSize, aspect and the clip planes, as Matrix4x4.Perspective/Ortho
        /// do, until a matrix is set; ResetProjectionMatrix goes back to the built one.
        /// </summary>
        public Matrix4x4 projectionMatrix
        {
            get => m_ProjectionMatrix ?? (orthographic ? Ortho() : Perspective());
            set => m_ProjectionMatrix = value;
        }

        /// <summary>
        /// The inverse of the transform's position and rotation (scale ignored) with z negated, so that camera
        /// space looks down -z, until a matrix is set; ResetWorldToCameraMatrix goes back to the transform.
        /// </summary>
        public Matrix4x4 worldToCameraMatrix
        {
            get
            {
                if (m_WorldToCameraMatrix.HasValue) return m_WorldToCameraMatrix.Value;
                Quaternion inverse = Quaternion.Inverse(transform.rotation);
                return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * Matrix4x4.TRS(-(inverse * transform.position), inverse, Vector3.one);
            }
            set => m_WorldToCameraMatrix = value;
        }

        /// <summary>A world point in pixels from the bottom left of the camera's rect; z is its distance in front.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 view = worldToCameraMatrix.MultiplyPoint3x4(position);
            Vector4 clip = projectionMatrix * new Vector4(view.x, view.y, view.z, 1f);
            return new Vector3((clip.x / clip.w + 1f) * 0.5f * PixelWidth, (clip.y / clip.w + 1f) * 0.5f * PixelHeight, -view.z);
        }

        /// <summary>The world point at a screen point's pixels and distance in front: WorldToScreenPoint undone.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Matrix4x4 p = projectionMatrix;
            float x = position.x / PixelWidth * 2f - 1f, y = position.y / PixelHeight * 2f - 1f, depth = position.z;
            Vector3 view = orthographic
                ? new Vector3((x - p.m03) / p.m00, (y - p.m13) / p.m11, -depth)
                : new Vector3(x * depth / p.m00, y * depth / p.m11, -depth);
            return Solve(worldToCameraMatrix, new Vector4(view.x, view.y, view.z, 1f));
        }

        /// <summary>The ray from the near plane through a screen point, away from the camera.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(near, ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane + 1f)) - near);
        }

        float PixelWidth => (targetTexture != null ? targetTexture.width : Screen.width) * rect.width;
        float PixelHeight => (targetTexture != null ? targetTexture.height : Screen.height) * rect.height;

        public void ResetProjectionMatrix() => m_ProjectionMatrix = null;
        public void ResetWorldToCameraMatrix() => m_WorldToCameraMatrix = null;

        /// <summary>
        /// The projection matrix with its near plane moved onto a camera-space clip plane (Lengyel's oblique
        /// near-plane clipping): row 2 becomes c·2/(c·q) − row 3, where q is the clip-space corner
        /// (sgn c.x, sgn c.y, 1, 1) taken back through the projection. The far plane then passes through q.
        /// </summary>
        public Matrix4x4 CalculateObliqueMatrix(Vector4 clipPlane)
        {
            Matrix4x4 m = projectionMatrix;
            Vector4 q = Solve(m, new Vector4(Sgn(clipPlane.x), Sgn(clipPlane.y), 1f, 1f));
            Vector4 c = clipPlane * (2f / Vector4.Dot(clipPlane, q));
            m.m20 = c.x - m.m30;
            m.m21 = c.y - m.m31;
            m.m22 = c.z - m.m32;
            m.m23 = c.w - m.m33;
            return m;
        }

        /// <summary>Makes this camera's settings, position, rotation and layer match the other camera's.</summary>
        public void CopyFrom(Camera other)
        {
            clearFlags = other.clearFlags;
            backgroundColor = other.backgroundColor;
            cullingMask = other.cullingMask;
            depth = other.depth;
            renderingPath = other.renderingPath;
            targetTexture = other.targetTexture;
            orthographic = other.orthographic;
            orthographicSize = other.orthographicSize;
            fieldOfView = other.fieldOfView;
            nearClipPlane = other.nearClipPlane;
            farClipPlane = other.farClipPlane;
            m_Aspect = other.m_Aspect;
            m_ProjectionMatrix = other.m_ProjectionMatrix;
            m_WorldToCameraMatrix = other.m_WorldToCameraMatrix;
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
            gameObject.layer = other.gameObject.layer;
        }

        /// <summary>Draws nothing; raises OnPreRender and then OnPostRender on the camera's enabled scripts.</summary>
        public void Render()
        {
            foreach (string message in new[] { "OnPreRender", "OnPostRender" })
                foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
                    if (mb && mb.m_Awoken && mb.enabled) PlayerLoop.Send(mb, message);
        }

        public void AddCommandBuffer(CameraEvent evt, CommandBuffer buffer)
        {
            if (!m_CommandBuffers.TryGetValue(evt, out List<CommandBuffer> list))
                m_CommandBuffers[evt] = list = new List<CommandBuffer>();
            list.Add(buffer);
        }

        public CommandBuffer[] GetCommandBuffers(CameraEvent evt) =>
            m_CommandBuffers.TryGetValue(evt, out List<CommandBuffer> list) ? list.ToArray() : new CommandBuffer[0];

        Matrix4x4 Perspective()
        {
            float cot = 1f / (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);
            float n = nearClipPlane, f = farClipPlane;
            return new Matrix4x4
            {
                m00 = cot / aspect,
                m11 = cot,
                m22 = -(f + n) / (f - n),
                m23 = -2f * f * n / (f - n),
                m32 = -1f,
            };
        }

        Matrix4x4 Ortho()
        {
            float halfWidth = orthographicSize * aspect, halfHeight = orthographicSize;
            float n = nearClipPlane, f = farClipPlane;
            return new Matrix4x4
            {
                m00 = 1f / halfWidth,
                m11 = 1f / halfHeight,
                m22 = -2f / (f - n),
                m23 = -(f + n) / (f - n),
                m33 = 1f,
            };
        }

        static float Sgn(float a) => a > 0f ? 1f : a < 0f ? -1f : 0f;

        /// <summary>The x with m·x = v, by Gaussian elimination with partial pivoting.</summary>
        static Vector4 Solve(Matrix4x4 m, Vector4 v)
        {
            double[,] a =
            {
                { m.m00, m.m01, m.m02, m.m03, v.x },
                { m.m10, m.m11, m.m12, m.m13, v.y },
                { m.m20, m.m21, m.m22, m.m23, v.z },
                { m.m30, m.m31, m.m32, m.m33, v.w },
            };
            for (int col = 0; col < 4; col++)
            {
                int pivot = col;
                for (int row = col + 1; row < 4; row++)
                    if (Math.Abs(a[row, col]) > Math.Abs(a[pivot, col])) pivot = row;
                for (int k = 0; k < 5; k++)
                    (a[col, k], a[pivot, k]) = (a[pivot, k], a[col, k]);
                for (int row = 0; row < 4; row++)
                {
                    if (row == col || a[col, col] == 0.0) continue;
                    double factor = a[row, col] / a[col, col];
                    for (int k = col; k < 5; k++) a[row, k] -= factor * a[col, k];
                }
            }
            return new Vector4((float)(a[0, 4] / a[0, 0]), (float)(a[1, 4] / a[1, 1]), (float)(a[2, 4] / a[2, 2]), (float)(a[3, 4] / a[3, 3]));
        }
    }
}

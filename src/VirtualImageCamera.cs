/*
 * Adds a camera that draws the "LabObject" layer as seen in the plane's mirror, on top of the main
 * camera's image. Each frame, Update reflects the main camera's view matrix across the plane,
 * whose normal is the plane's forward axis. It then sets an oblique projection that clips away
 * everything behind the plane. Next it rebuilds two command buffers: one redraws lab-layer meshes
 * with a single opaque material, and the other redraws lab-layer particle systems with
 * per-renderer materials. Culling is inverted while this camera renders.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace VLabGeneralAbility
{
    /// <summary>
    /// 虚像相机类
    /// </summary>
    public class VirtualImageCamera : MonoBehaviour
    {
        Camera cam;
        /// <summary>
        /// 物体镜面
        /// </summary>
        public Transform plane;


        int layer;

        Shader opaqueShader;
        Shader paticleShader;

        CommandBuffer opaqueBuffer;
        CommandBuffer paticleBuffer;

        Material opaqueMat;
        List<Material> paticleMats = new List<Material>();

        void Start()
        {
            cam = gameObject.AddComponent<Camera>();
            layer = LayerMask.NameToLayer("LabObject");

            // CopyFrom overwrites the whole camera setup, so it must come before the overrides
            // below.
            cam.CopyFrom(Camera.main);
            cam.cullingMask = (1 << layer);
            // A higher depth with a depth-only clear draws this view over the main camera's image
            // without erasing it.
            cam.depth = 100;
            cam.clearFlags = CameraClearFlags.Depth;
            cam.renderingPath = RenderingPath.Forward;

            opaqueBuffer = new CommandBuffer();
            opaqueBuffer.name = "opaqueBuffer";
            paticleBuffer = new CommandBuffer();
            paticleBuffer.name = "paticleBuffer";

            // Opaque redraws run after forward transparent geometry, and particle redraws run
            // after everything else.
            cam.AddCommandBuffer(CameraEvent.AfterForwardAlpha, opaqueBuffer);
            cam.AddCommandBuffer(CameraEvent.AfterEverything, paticleBuffer);

            opaqueShader = Shader.Find("Mirror/OpaqueRender");
            if (!opaqueShader)
            {
                Debug.LogWarning("VirtualImageCamera, no found the opaqueMaterial");
            }

            paticleShader = Shader.Find("Mirror/ParticleRender");
            if (!paticleShader)
            {
                Debug.LogWarning("VirtualImageCamera, no found the paticleShader");
            }
        }

        private void Update()
        {
            if (!plane)
                return;

            Vector3 normal = plane.forward;

            // 平面方程Ax + By + Cz + D = 0 ，d为点到坐标原点距离。
            // Dot 根据俩向量的夹角的余弦值来计算出两个向量有多相似。
            float d = -Vector3.Dot(normal, plane.position);

            // Reflection across the plane n·p + d = 0, which is I − 2nnᵀ with a translation of
            // −2dn. With the plane at y = 2 facing up, m11 is −1 and m13 is 4, so a point at y = 5
            // maps to y = −1.
            Matrix4x4 reflectionMat = new Matrix4x4();
            reflectionMat.m00 = (1F - 2F * normal.x * normal.x);
            reflectionMat.m01 = (-2F * normal.x * normal.y);
            reflectionMat.m02 = (-2F * normal.x * normal.z);
            reflectionMat.m03 = (-2F * d * normal.x);

            reflectionMat.m10 = (-2F * normal.x * normal.y);
            reflectionMat.m11 = (1F - 2F * normal.y * normal.y);
            reflectionMat.m12 = (-2F * normal.y * normal.z);
            reflectionMat.m13 = (-2F * d * normal.y);

            reflectionMat.m20 = (-2F * normal.x * normal.z);
            reflectionMat.m21 = (-2F * normal.y * normal.z);
            reflectionMat.m22 = (1F - 2F * normal.z * normal.z);
            reflectionMat.m23 = (-2F * d * normal.z);

            reflectionMat.m30 = 0F;
            reflectionMat.m31 = 0F;
            reflectionMat.m32 = 0F;
            reflectionMat.m33 = 1F;

            // Applies the reflection before the main camera's view, so this camera looks at the
            // mirrored world from the main camera's position.
            cam.worldToCameraMatrix = Camera.main.worldToCameraMatrix * reflectionMat;

            // Called after worldToCameraMatrix is set, so the returned plane is in this camera's
            // reflected view space, which is what CalculateObliqueMatrix expects.
            Vector4 clipPlaneWorldSpace = CameraSpacePlane(cam, plane.position, normal, 1F);

            cam.projectionMatrix = cam.CalculateObliqueMatrix(clipPlaneWorldSpace);

            BuildOpaqueCommandBuffer();
            BuildParticleCommandBuffer();

        }


        /// <summary>
        /// 返回反射平面
        /// </summary>
        /// <param name="cam"> 相机 </param>
        /// <param name="pos"> 表示平面的位置 </param>
        /// <param name="normal"> 表示平面的法线方向 </param>
        /// <param name="sideSign"> 为将此表达式的返回值量化，0为平面背面， 1为平面正方向 </param>
        /// <returns></returns>
        private Vector4 CameraSpacePlane(Camera cam, Vector3 pos, Vector3 normal, float sideSign)
        {
            // Moves the clip plane 0.05 units along the normal to keep the near plane just off the
            // surface.
            Vector3 offsetPos = pos + normal * 0.05F;
            Matrix4x4 m = cam.worldToCameraMatrix;
            Vector3 cpos = m.MultiplyPoint(offsetPos);
            Vector3 cnormal = m.MultiplyVector(normal).normalized * sideSign;
            return new Vector4(cnormal.x, cnormal.y, cnormal.z, -Vector3.Dot(cpos, cnormal));
        }

        private static void CalculateObliqueMatrix(ref Matrix4x4 projection, Vector4 clipPlane)
        {
        }

        private void OnPreRender()
        {
            // The reflection reverses triangle winding, so culling is flipped for this camera only
            // and restored in OnPostRender.
            GL.invertCulling = true;
        }

        private void OnPostRender()
        {
            GL.invertCulling = false;
        }

        /// <summary>
        /// Rebuilt every frame: it scans every MeshRenderer in the scene and draws each one on
        /// the lab layer with one shared Material.
        /// </summary>
        void BuildOpaqueCommandBuffer()
        {
            if (!opaqueShader)
                return;

            // Cleared first so that draws do not pile up across frames.
            opaqueBuffer.Clear();

            var renders = GameObject.FindObjectsOfType<MeshRenderer>();

            foreach (var r in renders)
            {
                if (r.gameObject.layer != layer)
                    continue;

                // Created once and reused by every renderer and every frame.
                if (!opaqueMat) opaqueMat = new Material(opaqueShader);
                opaqueBuffer.DrawRenderer(r, opaqueMat);
            }

        }

        void BuildParticleCommandBuffer()
        {
            if (!paticleShader)
                return;

            paticleBuffer.Clear();
            // Materials made in the previous frame are destroyed before new ones are built, so
            // only one frame's set exists at a time.
            foreach (var m in paticleMats) Destroy(m);
            paticleMats.Clear();

            var emittors = GameObject.FindObjectsOfType<ParticleSystemRenderer>();

            foreach (var r in emittors)
            {
                if (r.gameObject.layer != layer)
                    continue;

                var mat = new Material(paticleShader);
                paticleMats.Add(mat);

                // Copies only the main texture from the renderer's shared material; renderers
                // without one are drawn with the shader's defaults.
                var texture = r.sharedMaterial.GetTexture("_MainTex");
                if (texture)
                {
                    mat.SetTexture("_MainTex", texture);
                }

                paticleBuffer.DrawRenderer(r, mat);
            }

        }

    }
}

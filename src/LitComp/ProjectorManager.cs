/*
 * Manages a set of Unity Projectors that mark where beams land on objects in the Screen layer.
 * Four parallel lists share one index per projector: the component, its last placed LineInfo, its
 * loaded texture path and a position offset. CreateProjector appends to all four together, so the
 * indexes stay aligned. SetProjectorPosition places a projector at a line's end, facing along the
 * last segment, and widens it through HandlePosition based on neighbouring projectors' lines. It
 * also sets the projector's transparency from the line alpha and swaps the texture through
 * HandleTexture according to the object the ray last met.
 */
using System.Collections.Generic;
using UnityEngine;
using VLabFactory;

namespace VLabGeneralAbility.LitComp
{
    /// <summary>
    /// 投影仪管理
    /// </summary>
    public class ProjectorManager
    {
        /// <summary>
        /// 投影仪列表
        /// </summary>
        private List<Projector> ProjectorList = new List<Projector>();
        /// <summary>
        /// 投影仪对应的线段数据列表
        /// </summary>
        private List<LitEngine.LineInfo> ProjectorData = new List<LitEngine.LineInfo>();
        /// <summary>
        /// 投影仪的对应光线加载的贴图
        /// </summary>
        private List<string> ProjectorShowTex = new List<string>();
        /// <summary>
        /// 投影仪位置移动向量
        /// </summary>
        private List<Vector3> ProjectorPositionOffect = new List<Vector3>();

        /// <summary>
        /// 默认的投影仪贴图路径
        /// </summary>
        private string DefautTexture = "Textures/Arrow&Line/LitProjectTex02";

        /// <summary>
        /// 创建投影仪
        /// </summary>
        /// <param name="parent">投影仪挂件的父节点</param>
        /// <param name="color">投影仪的颜色属性</param>
        /// <returns>返回投影仪在管理列表中的索引</returns>
        public int CreateProjector(Transform parent, Color color)
        {
            // The projector starts inactive and is shown through SetProjectorState.
            GameObject obj = new GameObject("ProjectShow" + color.ToString());
            obj.layer = parent.gameObject.layer;
            obj.transform.parent = parent;
            obj.SetActive(false);
            Material mat = new Material(ResourceHelper.LoadShader("LitComp/Show"));
            Texture2D tex = ResourceHelper.Load<Texture2D>(DefautTexture);
            mat.SetTexture("_MainTex", tex);
            Projector pc = obj.AddComponent<UnityEngine.Projector>();
            pc.material = mat;
            pc.material.color = color;
            // An orthographic projection with a size of 0.01 and a far plane of 0.01 keeps the
            // mark to a small patch at the hit point.
            pc.orthographic = true;
            pc.nearClipPlane = 0;
            pc.farClipPlane = 0.01f;
            pc.aspectRatio = 1;
            pc.orthographicSize = 0.01f;
            // Every layer except Screen is ignored, so the mark appears only on Screen objects.
            pc.ignoreLayers = ~(1 << LayerMask.NameToLayer("Screen"));
            ProjectorList.Add(pc);
            ProjectorData.Add(null);
            ProjectorPositionOffect.Add(new Vector3(0, 0, 0));
            ProjectorShowTex.Add(DefautTexture);
            // pc was just appended, so this is the last index, Count - 1.
            return ProjectorList.IndexOf(pc);
        }

        public void SetProjectorState(int index, bool state)
        {
            // Only the upper bound is checked, so the index must be non-negative.
            if (ProjectorList.Count <= index) return;
            ProjectorList[index].gameObject.SetActive(state);
        }

        public void SetProjectorPosition(int index, LitEngine.LineInfo _info)
        {
            if (ProjectorList.Count <= index) return;
            Projector pj = ProjectorList[index];
            // The line needs at least two points, and the facing direction comes from its last
            // segment.
            Vector3 direction = (_info.m_LinePoints[_info.m_LinePoints.Count - 1] - _info.m_LinePoints[_info.m_LinePoints.Count - 2]).normalized;
            pj.transform.position = _info.m_LinePoints[_info.m_LinePoints.Count - 1];
            pj.transform.forward = direction;
            // Adds a -90 degree roll about the forward axis after facing along the beam.
            pj.transform.rotation = pj.transform.rotation * Quaternion.Euler(0, 0, -90);
            // HandlePosition reads the neighbours' stored LineInfo before this projector's own
            // entry is updated below.
            HandlePosition(index, _info);
            // The per-projector offset is applied in local space after orientation is set, so it
            // follows the beam direction.
            pj.transform.position = pj.transform.TransformPoint(ProjectorPositionOffect[index]);
            pj.material.SetVector("_ProjectorDir", direction * -1);
            var c = pj.material.color;
            // The projector's alpha is half the line's alpha; for example, 0.22 gives 0.11.
            pj.material.color = new Color(c.r, c.g, c.b, 0.5f * _info.m_Alpha);
            ProjectorData[index] = _info;
            HandleTexture(index, _info);
        }

        /// <summary>
        /// 根据传入的线段信息处理投影仪的贴图
        /// </summary>
        /// <param name="index">贴图位置</param>
        /// <param name="_info">线段信息</param>
        private void HandleTexture(int index, LitEngine.LineInfo _info)
        {
            if (_info.engine != null && _info.engine.GetRaysDic.Count >= 2)
            {
                LitEngine.CustomRay ray = null;
                // Looks up the ray stored under key Count - 2. When the keys run from 0 to Count -
                // 1, that is the second-to-last ray, and its object supplies the texture path.
                if (_info.engine.GetRaysDic.TryGetValue(_info.engine.GetRaysDic.Count - 2, out ray))
                {
                    if (ray.m_relitObj != null)
                    {
                        // A texture is loaded only when the path differs from the one already
                        // shown. A failed load keeps the current texture and path.
                        if (!ProjectorShowTex[index].Equals(ray.m_relitObj.TextureProjecter))
                        {
                            Texture2D tex = ResourceHelper.Load<Texture2D>(ray.m_relitObj.TextureProjecter);
                            if (tex != null)
                            {
                                ProjectorList[index].material.SetTexture("_MainTex", tex);
                                ProjectorShowTex[index] = ray.m_relitObj.TextureProjecter;
                            }
                        }
                    }
                }
            }
            else if (_info.engine != null && _info.engine.GetRaysDic.Count < 2 && _info.engine.GetRaysDic.Count > 0)
            {
                // With exactly one ray, the default texture is restored. A null engine or an empty
                // dictionary changes nothing.
                if (!ProjectorShowTex[index].Equals(DefautTexture))
                {
                    Texture2D tex = ResourceHelper.Load<Texture2D>(DefautTexture);
                    if (tex != null)
                    {
                        ProjectorList[index].material.SetTexture("_MainTex", tex);
                        ProjectorShowTex[index] = DefautTexture;
                    }
                }
            }
        }

        /// <summary>
        /// 处理投影仪的位置信息
        /// </summary>
        /// <param name="index">投影仪位置</param>
        /// <param name="_info">投影仪对应的线段信息</param>
        private void HandlePosition(int index, LitEngine.LineInfo _info)
        {
            if (ProjectorList.Count <= index) return;
            LitEngine.LineInfo lastLine = null;
            LitEngine.LineInfo curLine = _info;
            LitEngine.LineInfo nextLine = null;
            // The neighbours are the projectors at index - 1 and index + 1, each using the
            // LineInfo stored in its last placement.
            if (index >= 1 && ProjectorData[index - 1] != null)
            {
                lastLine = ProjectorData[index - 1];
            }
            if (index <= ProjectorList.Count - 2 && ProjectorData[index + 1] != null)
            {
                nextLine = ProjectorData[index + 1];
            }
            // Default half-widths of 0.005 on each side give an aspectRatio of (0.005 + 0.005) *
            // 0.5 / 0.005 = 1.
            Vector3 leftOffect = new Vector3(-0.005f, 0, 0);
            Vector3 rightOffect = new Vector3(0.005f, 0, 0);
            if (lastLine != null && lastLine.m_LinePoints.Count >= 2 && curLine.m_LinePoints.Count >= 2)
            {
                Vector3 curLDirection = curLine.m_LinePoints[curLine.m_LinePoints.Count - 2] - curLine.m_LinePoints[curLine.m_LinePoints.Count - 1];
                float twoLineAngle = Vector3.Angle(lastLine.m_LinePoints[lastLine.m_LinePoints.Count - 2] - lastLine.m_LinePoints[lastLine.m_LinePoints.Count - 1], curLDirection);
                Vector3 leftOffectPosition = ProjectorList[index].transform.TransformPoint(leftOffect);
                float curLineAngle = Vector3.Angle(curLine.m_LinePoints[curLine.m_LinePoints.Count - 2] - leftOffectPosition, curLDirection);
                // If the edge point falls inside half the angle between the two beams, the
                // half-width grows to tan(half angle) times the last segment length. For example,
                // 10 degrees and a length of 1 give about 0.0875.
                if (curLineAngle < twoLineAngle * 0.5f)
                {
                    float distance = curLDirection.magnitude;
                    float value = Mathf.Tan(twoLineAngle * 0.5f * Mathf.Deg2Rad) * distance;
                    leftOffect = new Vector3(value * -1, 0, 0);
                }
            }
            // Mirrors the left-side check for the next projector, widening to the right.
            if (nextLine != null && nextLine.m_LinePoints.Count >= 2 && curLine.m_LinePoints.Count >= 2)
            {
                Vector3 curLDirection = curLine.m_LinePoints[curLine.m_LinePoints.Count - 2] - curLine.m_LinePoints[curLine.m_LinePoints.Count - 1];
                float twoLineAngle = Vector3.Angle(nextLine.m_LinePoints[nextLine.m_LinePoints.Count - 2] - nextLine.m_LinePoints[nextLine.m_LinePoints.Count - 1], curLDirection);
                Vector3 rightOffectPosition = ProjectorList[index].transform.TransformPoint(rightOffect);
                float curLineAngle = Vector3.Angle(curLine.m_LinePoints[curLine.m_LinePoints.Count - 2] - rightOffectPosition, curLDirection);
                if (curLineAngle < twoLineAngle * 0.5f)
                {
                    float distance = curLDirection.magnitude;
                    float value = Mathf.Tan(twoLineAngle * 0.5f * Mathf.Deg2Rad) * distance;
                    rightOffect = new Vector3(value, 0, 0);
                }
            }
            // Only the magnitudes set the width: left 0.0875 and right 0.005 give 0.0925 * 0.5 /
            // 0.005 = 9.25. The offsets widen the projection but do not move the projector.
            ProjectorList[index].aspectRatio = (Mathf.Abs(leftOffect.x) + Mathf.Abs(rightOffect.x)) * 0.5f / 0.005f;
        }
    }
}

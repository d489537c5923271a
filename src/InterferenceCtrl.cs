/*
 * Drives a Unity Projector that casts an interference or diffraction pattern onto scene objects.
 * InitInterference loads the shaders, builds one material per mode and configures the Projector
 * component on the same GameObject. The Set methods then select a material and write shader
 * properties into it. Update periodically raycasts along the projector's forward axis so the far
 * clip plane stops at the first surface hit, capped by maxDistance.
 */
using UnityEngine;


namespace VLabGeneralAbility
{
    /// <summary>
    /// 衍射与干涉效果控制 Mono
    /// </summary> 
    public class InterferenceCtrl : MonoBehaviour
    {
        /// <summary>
        /// red材质
        /// </summary>
        Material interferenceRed = null;
        /// <summary>
        /// white材质
        /// </summary>
        Material interferenceWhite = null;
        /// <summary>
        /// single材质
        /// </summary>
        Material interferenceSingle = null;
        /// <summary>
        /// 干涉模式
        /// <para>0.White, 1.Red, 2.Single</para>
        /// </summary>
        private int InterferenceMode = 0;
        /// <summary>
        /// 是否每一帧都实时更新方向
        /// 默认关闭 
        /// </summary>
        private bool isUpdate = false;

        private Projector projector = null;
        /// <summary>
        /// Stays 0 until InitInterference runs. It caps farClipPlane when the ray misses or hits
        /// beyond it.
        /// </summary>
        private float maxDistance = 0;
        /// <summary>
        /// Extra depth added past the raycast hit point so the hit surface itself falls inside the
        /// far clip plane.
        /// </summary>
        private float FarOffect = 0.008f;
        /// <summary>
        /// Value of Time.frameCount at the last refresh in Update. Starting from 0, the first
        /// refresh waits until Time.frameCount exceeds 5.
        /// </summary>
        private int frameCount = 0;

        /// <summary>
        /// 初始化干涉
        /// </summary>
        /// <param name="mode">干涉模式</param>
        /// <param name="maxdistance">最大渲染长度</param>
        /// <param name="isupdate">是否实时更新方向</param>
        public void InitInterference(int mode, float maxdistance, bool isupdate)
        {
            Shader interferenceRedShader = ResourceHelper.LoadShader("Interference/Red");
            Shader interferenceWhiteShader = ResourceHelper.LoadShader("Interference/White");
            Shader interferenceSingleShader = ResourceHelper.LoadShader("Interference/Single");

            // Only the red and white shaders are checked here. On this early return, projector
            // stays null, so every method that guards on projector does nothing.
            if (interferenceRedShader == null || interferenceWhiteShader == null)
            {
                Debug.LogError("InterferenceCtrl error ： Shader is null");
                return;
            }

            this.isUpdate = isupdate;
            this.maxDistance = maxdistance;
            interferenceRed = new Material(interferenceRedShader);
            interferenceWhite = new Material(interferenceWhiteShader);
            interferenceSingle = new Material(interferenceSingleShader);
            // Requires a Projector on this GameObject.
            projector = this.GetComponent<Projector>();
            projector.orthographic = true;
            // Inverting the single-bit mask makes the projector ignore every layer except
            // LabObject, so only LabObject objects receive the pattern.
            projector.ignoreLayers = ~(1 << LayerMask.NameToLayer("LabObject"));
            SetInterferenceMode(mode);
        }

        public void SetProjectorSwitch(bool isOpen)
        {
            if (projector != null)
            {
                projector.enabled = isOpen;
            }
        }

        public void SetProjectorSize(float size)
        {
            if (projector != null)
            {
                projector.orthographicSize = size;
            }
        }

        /// <summary>
        /// This has no projector guard, so it can be called before InitInterference. Update uses
        /// the value on its next refresh.
        /// </summary>
        public void SetFarOffect(float offect)
        {
            FarOffect = offect;
        }

        /// <summary>
        /// 设置干涉模式
        /// <para>0.White, 1.Red, 2.Single</para>
        /// </summary>
        public void SetInterferenceMode(int mode)
        {
            if (projector == null) { return; }
            switch (mode)
            {
                case 0:
                    projector.material = interferenceWhite;
                    InterferenceMode = 0;
                    break;
                case 1:
                    projector.material = interferenceRed;
                    InterferenceMode = 1;
                    break;
                case 2:
                    projector.material = interferenceSingle;
                    InterferenceMode = 2;
                    break;
                // An unknown mode keeps the previous material and InterferenceMode.
                default:
                    Debug.LogError("InterferenceCtrl error ： SetInterferenceMode error");
                    break;
            }
        }

        /// <summary>
        /// 设置干涉叠加解决
        /// </summary>
        public void SetInterferenceStrength(float strength)
        {
            if (projector == null) { return; }
            // Writes to whichever material is currently assigned. Switching mode afterwards swaps
            // in a different material that lacks this value, so set the mode first.
            projector.material.SetFloat("_Interference", strength);
        }

        /// <summary>
        /// 设置干涉叠加偏移
        /// </summary>
        public void SetInterferenceOffect(float offect)
        {
            if (projector == null) { return; }
            projector.material.SetFloat("_Offect", offect);
        }

        /// <summary>
        /// 设置干涉色彩
        /// </summary>
        public void SetInterferenceColor(Color color)
        {
            if (projector == null) { return; }
            // Only the red and single materials receive _Color. In white mode this only logs an
            // error.
            switch (InterferenceMode)
            {
                case 1:
                    projector.material.SetColor("_Color", color);
                    break;
                case 2:
                    projector.material.SetColor("_Color", color);
                    break;
                default:
                    Debug.LogError("InterferenceCtrl error ： SetInterferenceColor error");
                    break;
            }
        }

        /// <summary>
        /// 设置渲染独占值
        /// </summary>
        public void SetInterferenceRate(float rate)
        {
            if (projector == null) { return; }

            // Like the colour setter, this applies only in modes 1 and 2.
            switch (InterferenceMode)
            {
                case 1:
                    projector.material.SetFloat("_Rate", rate);
                    break;
                case 2:
                    projector.material.SetFloat("_Rate", rate);
                    break;
                default:
                    Debug.LogError("InterferenceCtrl error ： SetInterferenceColor error");
                    break;
            }
        }

        /// <summary>
        /// 设置渲染模式
        /// </summary>
        public void SetInterferenceShowMode(int mode)
        {
            if (projector == null) { return; }

            // Accepted only in modes 1 and 2, matching the colour and rate setters.
            switch (InterferenceMode)
            {
                case 1:
                    projector.material.SetInt("_ShowMode", mode);
                    break;
                case 2:
                    projector.material.SetInt("_ShowMode", mode);
                    break;
                default:
                    Debug.LogError("InterferenceCtrl error ： SetInterferenceColor error");
                    break;
            }
        }

        /// <summary>
        /// 刷新方向
        /// </summary>
        public void UpdateProjectorDirection()
        {
            if (projector == null) { return; }
            // Sends the negated forward vector, which points from the lit surface back toward the
            // projector.
            projector.material.SetVector("_ProjectorDir", -transform.forward);
        }

        /// <summary>
        /// 刷新长度（5帧刷新一次 消耗较大）
        /// </summary>
        void Update()
        {
            if (projector == null) { return; }

            // This check must come before frameCount is reset below, or it could never pass. Both
            // checks share one condition, so direction and clip plane refresh in the same frame.
            if (isUpdate && Time.frameCount - frameCount > 5)
            {
                UpdateProjectorDirection();
            }

            // The condition is strictly greater than 5, so a refresh at frame 100 is followed by
            // the next at frame 106.
            if (Time.frameCount - frameCount > 5)
            {
                frameCount = Time.frameCount;
                RaycastHit hit;
                // The ray has no length limit and uses the default layer mask, so it can hit
                // objects the projector itself ignores.
                if (Physics.Raycast(transform.position, transform.forward, out hit))
                {
                    float distance = Vector3.Distance(hit.point, transform.position);
                    if (distance <= maxDistance)
                    {
                        // For example, a hit at 3.0 with maxDistance 10 and FarOffect 0.008 gives
                        // a far plane of 3.008.
                        projector.farClipPlane = distance + FarOffect;
                    }
                    else
                    {
                        // The hit lies beyond the cap, so the far plane is clamped to maxDistance.
                        projector.farClipPlane = maxDistance;
                    }
                }
                else
                {
                    projector.farClipPlane = maxDistance;
                }
            }
        }

    }
}

/*
 * A plain microscope effect. Init swaps the two renderers' materials for new "Defaut" shader
 * materials, and AdjustBrightness sets the background color. The other adjustments only log or do
 * nothing, and RemoveDefautMotion restores the saved materials and destroys the component.
 */
using RalvoRo.LabFramework;
using UnityEngine;
using UnityEngine.Events;

namespace VLabGeneralAbility {
    public class MicroscopeDefautMotion : MonoBehaviour, IMicroscopeEffect
    {
        private Material mat;
        private Material line;

        private Material oldMat;
        private Material oldLine;

        private GameObject brownObj;
        private GameObject lineObj;

        public void InitMicroscopeDefautMotion(GameObject brownianObj, GameObject lineObj)
        {
            Shader DefautMotion = ResourceHelper.LoadShader("Defaut/Motion");
            Shader LineShder = ResourceHelper.LoadShader("Defaut/Line");

            // Returning here leaves mat null, so AdjustBrightness then does nothing.
            if (DefautMotion == null || LineShder == null)
            {
                Debug.LogError("InterferenceCtrl error ： Shader is null");
                return;
            }
            oldMat = brownianObj.GetComponent<MeshRenderer>().material;
            oldLine = lineObj.GetComponent<MeshRenderer>().material;

            brownObj = brownianObj;
            this.lineObj = lineObj;

            brownianObj.GetComponent<MeshRenderer>().material = mat = new Material(DefautMotion);
            lineObj.GetComponent<MeshRenderer>().material = line = new Material(LineShder);

            //这是为了让后期的着色器设置能一直存在，一直起作用，所以修改了其渲染层级
            mat.renderQueue = 3001;
        }

        /// <summary>
        /// Relies on the renderers and materials saved by Init; after the call this component no
        /// longer exists.
        /// </summary>
        public void RemoveDefautMotion() {
            brownObj.GetComponent<MeshRenderer>().material = oldMat;
            lineObj.GetComponent<MeshRenderer>().material = oldLine;
            DestroyImmediate(this);
        }

        public void AdjustBlurSize(int valus)
        {
            Debug.Log("Defaut no Blur");
        }

        /// <summary>
        /// Only the background color is used; the cell color is ignored.
        /// </summary>
        public void AdjustBrightness(Color BGColor, Color CellColor)
        {
            if (mat == null)
                return;
            mat.SetColor("_Color",BGColor);
        }

        public void AdjustLocusMode(int mode)
        {
            Debug.Log("Defaut no Locus");
        }

        public void AdjustLocusTime(float time)
        {
            Debug.Log("Defaut no Locus");
        }

        public void AdjustMicroscopeMultiple(float multiple)
        {
            Debug.Log("Defaut no Multiple");
        }

        public void AdjustViewOffect(Vector4 offect)
        {
            Debug.Log("Defaut no ViewOffect");
        }

        public void AdjustLocusSwitch(bool open)
        {
           
        }
    }
}

/*
 * Gives renderers a material whose shader is loaded from DaoGuanMatPath, then drives that
 * material's "_Dir" and "_Gaodu" properties. Call SetElementGameObject before Create, and call
 * Create before SetDirection or SetHeightValue, since those use DaoGuanMat. If this object has no
 * MeshRenderer, Create adds one and edits its material. Otherwise it replaces the material on
 * every renderer under the element whose material name matches this object's.
 */
using LiquidVolumeFX;
using System.Collections.Generic;
using UnityEngine;

namespace VLabGeneralAbility
{
    public class LiquidSuctionHelpper : MonoBehaviour
    {
        /// <summary>
        /// This is a resource path passed to ChemistryLoadResource to get the shader.
        /// </summary>
        public static readonly string DaoGuanMatPath = "ElementResource/YaoPin/Shader/Liquid_DaoGuan";


        private GameObject element;
        private Material DaoGuanMat = null;
        private float gaodu = 0f;

        private List<GameObject> matlists = new List<GameObject>() ;
        private bool isChange = false;
        private float targetvalue = 0;
        private float curvalue = 0;

        public void Create()
        {
            // Collects every MeshRenderer under the element, which may include the element itself.
            var tmp = element.GetComponentsInChildren<MeshRenderer>();
            MeshRenderer selfRenderer = GetComponent<MeshRenderer>();
            Material target = selfRenderer != null ? selfRenderer.material : null;
            if(target == null) {
                // Sets the direction to 0 in this branch and 1 in the other.
                DaoGuanMat = gameObject.AddComponent<MeshRenderer>().material;
                DaoGuanMat.shader = ChemistryLoadResource.GetChemistryResource<Shader>(DaoGuanMatPath);
                DaoGuanMat.SetInt("_Dir",0);
                DaoGuanMat.SetFloat("_Gaodu", gaodu);
            }else {
                foreach (var item in tmp) {
                    // Matches by material name only, so any renderer under the element with the
                    // same name is switched, wherever it sits.
                    if (item.material.name == target.name) {
                        matlists.Add(item.transform.gameObject);
                    }
                }
                // A single material is shared by all matched renderers, so later SetDirection and
                // SetHeightValue calls change every one of them at once.
                DaoGuanMat = new Material(ChemistryLoadResource.GetChemistryResource<Shader>(DaoGuanMatPath));
                DaoGuanMat.SetInt("_Dir",1);
                // An alpha of 125 out of 255 makes the color about half transparent.
                DaoGuanMat.SetColor("_Color",(Color)new Color32(255,255,255,125));
                DaoGuanMat.SetFloat("_Gaodu",gaodu);
                for (int i = 0; i < matlists.Count; i++) {
                    matlists[i].GetComponent<MeshRenderer>().material = DaoGuanMat;
                }
            }
        }

        /// <summary>
        /// 元素物体
        /// </summary>
        /// <param name="ele"></param>
        public void SetElementGameObject(GameObject ele)
        {
            element = ele;
        }

        /// <summary>
        /// 设置方向
        /// </summary>
        /// <param name="dir"></param>
        public void SetDirection(int dir)
        {
            int tmp = dir;
            // Clamps the direction to 0 or 1. For example, -3 becomes 0 and 5 becomes 1.
            tmp = tmp < 0 ? 0 : tmp;
            tmp = tmp > 1 ? 1 : tmp;
            if (tmp >= 0 || tmp == 1) {
                DaoGuanMat.SetInt("_Dir", tmp);
            }
        }
        /// <summary>
        /// 设置高度显示
        /// </summary>
        /// <param name="value"></param>
        public void SetHeightValue(float value)
        {
            // The height is clamped to the range 0 to 1 before being stored in targetvalue and
            // sent to "_Gaodu". For example, 1.4 becomes 1.
            value = Mathf.Clamp01(value);
            targetvalue = value;
            DaoGuanMat.SetFloat("_Gaodu", value);
        }
    }
}

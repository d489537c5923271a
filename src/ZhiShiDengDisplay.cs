/*
 * Drives the emission color of one mesh's material. Init must run before SetColor, so that the
 * material is set.
 */
using UnityEngine;

namespace VLabGeneralAbility
{
    public class ZhiShiDengDisplay : MonoBehaviour
    {

        private Material zhiShiDengMaterial;
        private Color color;


        public void Init(Transform ZhiShiDengTrans)
        {
            // Renderer.material gives this renderer its own material instance, so color changes
            // affect only this mesh.
            zhiShiDengMaterial = ZhiShiDengTrans.GetComponent<MeshRenderer>().material;
        }

        public void SetColor(Color _color)
        {
            color = _color;
            zhiShiDengMaterial.SetColor("_EmissionColor", color);
        }
    }
}

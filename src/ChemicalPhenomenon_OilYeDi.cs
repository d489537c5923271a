/*
 * Builds a companion object from the OilYeDi prefab that copies this object's placement and mesh.
 * It adds an OilYeDi component to that companion, driven by this object's LiquidVolume, and passes
 * power and mask-scale values on to it. InitParams must succeed before SetPowerValue or
 * SetMaskScaleValue are called, since only it sets the component they use. OnDestroy removes the
 * companion and its material.
 */
using UnityEngine;
using UnityEngine.Events;
using LiquidVolumeFX;
using Fenmo.WPFLib;
using VLabFramework;

namespace VLabGeneralAbility
{
    /// <summary>
    /// 化学现象-叶滴（搜到的资料这么写的哇）
    /// </summary>
    class ChemicalPhenomenon_OilYeDi : ChemicalPhenomenon
    {
        GameObject OilObj = null;
        Material _bubbleMat = null;
        OilYeDi _sys = null;
        protected override bool InitParams()
        {
            GameObject resource = LoadPrefabInRes("OilYeDi");
            if (null == resource)
            {
                Debug.LogWarning("ChemicalPhenomenon_OilYeDi, no found the 3d qipao model");
                return false;
            }
            // The active state is saved so it can be restored after setup, and the object stays
            // active while the copy is made and wired.
            var state = transform.gameObject.activeSelf;
            if (!state) transform.gameObject.SetActive(true);
            OilObj = GameObject.Instantiate(resource, this.transform.parent);
            OilObj.transform.localPosition = transform.localPosition;
            OilObj.transform.localScale = transform.localScale;
            OilObj.transform.localRotation = transform.localRotation;
            OilObj.GetComponent<MeshFilter>().mesh = transform.GetComponent<MeshFilter>().mesh;
            // Reading MeshRenderer.material gives the companion's renderer its own material
            // instance, which is why OnDestroy destroys _bubbleMat as well as the object.
            Material mtl = OilObj.GetComponent<MeshRenderer>().material;
            _bubbleMat = mtl;
            OilObj.GetComponent<MeshRenderer>().material = _bubbleMat;
            OilObj.layer = LayerMask.NameToLayer("LabObject");
            AddParam("OilYeDi_EmitParams", null);
            _sys = OilObj.AddComponent<OilYeDi>();
            _sys.SetLiquidVolume(transform.GetComponent<LiquidVolume>());
            if (!state) transform.gameObject.SetActive(false);
            return true;
        }
        public void SetPowerValue(float power)
        {
            _sys.SetPowerValue(power);
        }
        public void SetMaskScaleValue(float maskScale)
        {
            _sys.SetMaskScaleValue(maskScale);
        }
        public override void OnDestroy()
        {
            base.OnDestroy();
            if (null != OilObj) GameObject.Destroy(OilObj);
            if (null != _bubbleMat) GameObject.Destroy(_bubbleMat);
        }
    }
}

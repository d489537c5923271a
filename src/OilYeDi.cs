/*
 * Feeds a material on this object with a LiquidVolume's surface height and mask parameters. It
 * re-sends them only when the liquid's rotation, position or surface height, or any parameter, has
 * changed since the last send. SetLiquidVolume must be called before Start runs, because Start and
 * every Update read _Liquid.
 */
using System;
using UnityEngine;
using LiquidVolumeFX;

namespace VLabGeneralAbility {
public class OilYeDi : MonoBehaviour {
 
    [Range(0, 1)]
    public float _power = 1;
    [Range(-1, 1)]
    public float _U = 0.24f;
    [Range(-1, 1)]
    public float _V = 0.21f;
    [Range(0, 1)]
    public float _MaskScale = 1.0f;
    Material material;

    private Vector3 _LastPosition = Vector3.zero;
    private Vector3 _LastRotation = Vector3.zero;
    private float _LastTop = 0;
    private float _LastPower = 0;
    private float _LastU = 0;
    private float _LastV = 0;
    private float _LastScale = 0;
    LiquidVolume _Liquid;
    void Start() {
        material = this.GetComponent<Renderer>().material;
        CaculateTypeAndMove();
    }

    void Update() {
        // Rotation and position are never sent. Any change to them still triggers a resend so the
        // surface height stays current.
        if (_LastRotation != _Liquid.transform.eulerAngles || _LastPosition != _Liquid.transform.position || (_LastTop != _Liquid.liquidSurfaceYPosition) || _LastPower != _power || _LastU != _U || _LastV != _V || _LastScale != _MaskScale) {
            CaculateTypeAndMove();
        }


    }

     void CaculateTypeAndMove() {
        material.SetFloat("_Discard", _Liquid.liquidSurfaceYPosition);
        // Power 0..1 maps to 1..3 in the shader; for example, 0.5 gives 2.
        material.SetFloat("_Power", _power * 2 + 1);
        material.SetFloat("_U", this._U);
        material.SetFloat("_V", this._V);
        material.SetFloat("_scale", this._MaskScale);
        _LastRotation = this._Liquid.transform.eulerAngles;
        _LastPosition = this._Liquid.transform.position;
        _LastPower = _power;
        _LastU = _U;
        _LastV = _V;
        _LastScale = _MaskScale;
         _LastTop = _Liquid.liquidSurfaceYPosition;
    }

    public void SetLiquidVolume(LiquidVolume liquid ) {
        _Liquid = liquid;
    }
   
    /// <summary>
    /// Code callers are clamped to 0..1 here, because the inspector's Range attribute only limits
    /// editor input.
    /// </summary>
    public void SetPowerValue(float power)
    {
        _power = Mathf.Clamp01(power);
    }

    public void SetMaskScaleValue(float maskScale) {
        _MaskScale = Mathf.Clamp01(maskScale);
    }


}
}

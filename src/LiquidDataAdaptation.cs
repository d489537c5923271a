/*
 * Drives a LiquidVolume on this GameObject and keeps its own copy of topology, double-sided bias,
 * level, max level and ripple strength. LiquidAdaptation can then apply JSON liquid settings and
 * restore these values on top. One of the Init overloads must run first. Several setters log an
 * error when the component is missing, while GetLiquidLevel, GetLiquidSurfaceYPosition,
 * SetLiquidMaxLevel and SetLiquidRippleStrength expect it to be there.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using LiquidVolumeFX;

namespace VLabGeneralAbility
{
    public class LiquidDataAdaptation : MonoBehaviour
    {
        public Dictionary<string, float> Content { get; set; }
        private LiquidVolume liq;

        private int _iContainerType = 0;
        private float _doubleSidedBias = 0.0f;
        private float _fLevel = 0.0f;
        private float _fMaxLevel = 1.0f;
        private float _fRippleStrength = 0.0f;


        public void Init(int containerType)
        {
            _iContainerType = containerType;
            liq = gameObject.GetComponent<LiquidVolume>();
            if (liq == null) {
                liq = gameObject.AddComponent<LiquidVolume>();
                // The render queue is set only when the component is newly added here. An existing
                // component keeps its own value.
                liq.renderQueue = 2999;//渲染层级2999
            }
            // Enum.Parse accepts the number as a string, so an integer maps to the TOPOLOGY member
            // with that value.
            if (liq != null) liq.topology = (TOPOLOGY)Enum.Parse(typeof(TOPOLOGY), containerType.ToString());
        }
        /// <summary>
        /// Unlike the other overload, this one leaves the topology unchanged.
        /// </summary>
        public void Init()
        {
            liq = gameObject.GetComponent<LiquidVolume>();
            if (liq == null) {
                liq = gameObject.AddComponent<LiquidVolume>();
                liq.renderQueue = 2999;//渲染层级2999
            }
           
        }
        public void SetContainerType(int containerType)
        {
            _iContainerType = containerType;
            if (liq == null) Debug.LogError("LiquidDataAdaptation  error : liq is null ");
            else
                liq.topology = (TOPOLOGY)_iContainerType;
        }
        public void SetDoubleSidedBias(float doubleSidedBias)
        {
            _doubleSidedBias = doubleSidedBias;
            if (liq == null) Debug.LogError("LiquidDataAdaptation  error : liq is null ");
            else
                liq.doubleSidedBias = _doubleSidedBias;
        }
        public void LiquidAdaptation(JsonData data)
        {
            if (liq == null) {
                Debug.LogError("LiquidDataAdaptation  error : liq is null ");
                return;
            }
            // The JSON helper may overwrite any property. The cached values below are then written
            // back so they take priority.
            LiquidVolumeHelper.SetLiquidInfofromJson(liq, data);
            liq.topology = (TOPOLOGY)_iContainerType;
            liq.doubleSidedBias = _doubleSidedBias;
            liq.turbulence1 = _fRippleStrength;
            liq.turbulence2 = _fRippleStrength;
            liq.renderQueue = 2999;//渲染层级2999
            // Goes through SetLiquidLevel so the maximum clamp and the hide rule still apply.
            SetLiquidLevel(_fLevel);
        }
        public void Destroy()
        {
            if (liq == null) Debug.LogError("LiquidDataAdaptation  error :  liq is null ");
            else
                DestroyImmediate(liq);
        }

        public void SetLiquidLevel(float level)
        {
            // Only the upper bound is clamped. A negative level is stored as it is and hides the
            // object.
            if (level > _fMaxLevel) level = _fMaxLevel;
            if (liq == null) Debug.LogError("LiquidDataAdaptation  error :  liq is null ");
            else {
                // A level below 0.005 deactivates the LiquidVolume's GameObject, which is this
                // GameObject. For example, 0.003 hides it, and a later 0.2 shows it again.
                if (level < 0.005f && liq.gameObject.activeSelf) {
                    liq.gameObject.SetActive(false);
                } else if(level >= 0.005f && !liq.gameObject.activeSelf) {
                    liq.gameObject.SetActive(true);
                }
                liq.level = level;
                // Caches the level so LiquidAdaptation can restore it after loading JSON.
                _fLevel = level;
            }
        }
        public float GetLiquidLevel()
        {
            return liq.level;
        }

        public float GetLiquidSurfaceYPosition()
        {
            return liq.liquidSurfaceYPosition;
        }
        public void SetLiquidMaxLevel(float level)
        {
            // Keeps the maximum between 0.01 and 1. Setting 0.5 while the level is 0.8 lowers the
            // level to 0.5.
            _fMaxLevel = Mathf.Clamp(level, 0.01f, 1.0f);
            if (liq.level > _fMaxLevel) SetLiquidLevel(_fMaxLevel);
        }

        public void SetLiquidRippleStrength(float strength)
        {
            // Both turbulence channels get the same value, clamped to the range 0 to 1.
            _fRippleStrength = Mathf.Clamp01(strength);
            liq.turbulence1 = _fRippleStrength;
            liq.turbulence2 = _fRippleStrength;
        }
    }
}

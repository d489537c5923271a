/*
 * Gives this object's LiquidVolume a floc look. InitParams saves four settings and overrides them,
 * LateUpdate writes the overrides again every frame, and OnDestroy puts the saved values back
 * before the base cleanup.
 */
using UnityEngine;
using UnityEngine.Events;
using LiquidVolumeFX;
using Fenmo.WPFLib;
using VLabFramework;

namespace VLabGeneralAbility
{
    /// <summary>
    /// 化学现象-絮状物
    /// </summary>
    class ChemicalPhenomenon_XuZhuangWu : ChemicalPhenomenon
    {
        float oldscale = 0f;
        float oldMurkiness = 0f;
        float oldDeep = 0f;
        Color oldcolor1;
        Color tmpColor;
        LiquidVolume liquid;
        protected override bool InitParams()
        {
            liquid = this.gameObject.GetComponent<LiquidVolume>();
            if (liquid == null)
            {
                Debug.Log("create XuZhuangWu error : LiquidVolume is null");
                return false;
            }

            oldscale = liquid.liquidScale1;
            oldMurkiness = liquid.murkiness;
            oldcolor1 = liquid.liquidColor1;
            oldDeep = liquid.deepObscurance;


            // Keeps the liquid's original tint and only sets its alpha to 0.197, so a red liquid
            // stays red but becomes mostly transparent.
            tmpColor = new Color(oldcolor1.r, oldcolor1.g, oldcolor1.b, 0.197f);

            liquid.liquidColor1 = tmpColor;
            liquid.liquidScale1 = 0.66f;
            liquid.murkiness = 1f;
            liquid.deepObscurance = 0;

            return true;
        }

        /// <summary>
        /// Runs after every Update, so any other script that changes these four settings during the
        /// frame is overridden before rendering.
        /// </summary>
        void LateUpdate()
        {
            if (liquid != null)
            {
                liquid.liquidColor1 = tmpColor;
                liquid.liquidScale1 = 0.66f;
                liquid.murkiness = 1f;
                liquid.deepObscurance = 0;
            }
        }
        public override void OnDestroy()
        {
            // Restoring happens only if InitParams found a LiquidVolume; otherwise nothing was
            // changed.
            if (liquid != null)
            {
                liquid.liquidColor1 = oldcolor1;
                liquid.liquidScale1 = oldscale;
                liquid.murkiness = oldMurkiness;
                liquid.deepObscurance = oldDeep;
            }

            base.OnDestroy();
        }
    }
}

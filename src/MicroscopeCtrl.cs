/*
 * Forwards microscope adjustments to one IMicroscopeEffect, found on a child by its path. Each
 * call does nothing until SetMicroscopeEffect has found an effect.
 */
using UnityEngine;
using UnityEngine.UI;
using VLabGeneralAbility;

namespace VLabGeneralAbility {
    public class MicroscopeCtrl : MonoBehaviour
    {
        public void InitMicroscope() {
        }

        private IMicroscopeEffect effect=null;
        /// <summary>
        /// A child with no effect component leaves the previously chosen effect in place.
        /// </summary>
        public void SetMicroscopeEffect(string subpath) {
            IMicroscopeEffect tmpeffect =  this.transform.Find(subpath).GetComponent<IMicroscopeEffect>();
            if (tmpeffect != null)
            {
                effect = tmpeffect;
            }
        }

        /// <summary>
        /// Only drops the reference; the effect keeps its materials and component until its own
        /// remove method runs.
        /// </summary>
        public void RemoveMicroscopeEffect() {
            if (effect != null)
            {
                effect = null;
            }
        }

        /// <summary>
        /// 调整模糊
        /// </summary>
        public void AdjustBlurSize(int valus)
        {
            if (effect != null)
            {
                effect.AdjustBlurSize(valus);
            }
        }

        public void AdjustBrightness(Color bgColor, Color cellColor)
        {
            if (effect != null)
            {
                effect.AdjustBrightness(bgColor, cellColor);
            }
        }

        public void AdjustLocusMode(int mode)
        {
            if (effect != null)
            {
                effect.AdjustLocusMode(mode);
            }
        }

        public void AdjustLocusTime(float time)
        {
            if (effect != null)
            {
                effect.AdjustLocusTime(time);
            }
        }

        public void AdjustMicroscopeMultiple(float multiple)
        {
            if (effect != null)
            {
                effect.AdjustMicroscopeMultiple(multiple);
            }
        }

        public void AdjustViewOffect(Vector4 offect)
        {
            if (effect != null)
            {
                effect.AdjustViewOffect(offect);
            }
        }

        public void AdjustLocusSwitch(bool open)
        {
            if (effect != null)
            {
                effect.AdjustLocusSwitch(open);
            }
        }
    }
}

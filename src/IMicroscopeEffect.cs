/*
 * Declares the settings a microscope view effect accepts, each set through its own method call.
 */
using UnityEngine;

namespace VLabGeneralAbility
{
    /// <summary>An effect in a microscope's view, which MicroscopeCtrl adjusts.</summary>
    public interface IMicroscopeEffect
    {
        void AdjustBlurSize(int value);
        /// <summary>
        /// Brightness comes as two colours, one for the background and one for the cell.
        /// </summary>
        void AdjustBrightness(Color bgColor, Color cellColor);
        void AdjustLocusMode(int mode);
        void AdjustLocusTime(float time);
        void AdjustMicroscopeMultiple(float multiple);
        void AdjustViewOffect(Vector4 offset);
        void AdjustLocusSwitch(bool open);
    }
}

using System;

namespace VLabGeneralAbility
{
    /// <summary>A callback that BlowCtrl runs when blowing into the microphone is heard.</summary>
    public class BlowData
    {
        public Action cb;
    }
}

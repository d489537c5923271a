using UnityEngine;

namespace RalvoRo.LabFramework
{
    public static class LayerUtility
    {
        /// <summary>
        /// The index of a layer named in the project's settings, -1 if there is none. Callers shift it
        /// into a mask themselves, or assign it to GameObject.layer.
        /// </summary>
        public static int GetLayerMask(string layerName)
        {
            return LayerMask.NameToLayer(layerName);
        }
    }
}

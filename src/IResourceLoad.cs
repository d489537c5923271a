/*
 * Contract for loaders that fetch assets and shaders by path.
 */
using UnityEngine;

namespace VLabGeneralAbility
{
    public abstract class IResourceLoad
    {
        public abstract T Load<T>(string path) where T : UnityEngine.Object;

        public abstract Shader LoadShader(string path);
    }
}

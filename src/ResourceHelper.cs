/*
 * Static entry point that forwards loads to one IResourceLoad. ResourceLoadFactory.CreateDefault
 * creates it on first use and it is reused afterwards.
 */
using UnityEngine;

namespace VLabGeneralAbility
{
    public class ResourceHelper
    {
        private static IResourceLoad _ResourceLoader = null;
        private static IResourceLoad ResourceLoader
        {
            get
            {
                // The choice between local and asset-bundle loading is made once, so later changes
                // to the setting it reads are not picked up.
                if (_ResourceLoader == null)
                {
                    _ResourceLoader = _ResourceLoadFactory.CreateDefault();
                }
                return _ResourceLoader;
            }
        }


        private static ResourceLoadFactory _ResourceLoadFactory = new ResourceLoadFactory();

        public static T Load<T>(string path) where T : UnityEngine.Object
        {
            return ResourceLoader.Load<T>(path);
        }

        public static Shader LoadShader(string path)
        {
            return ResourceLoader.LoadShader(path);
        }
    }
}

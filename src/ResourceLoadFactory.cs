/*
 * Creates resource loaders. CreateDefault reads UseLocalResource from the IVLabCommon service
 * resolved from the Autofac container, returning a ResourceLoadLocal when it is true and a
 * ResourceLoadAssetBundle otherwise.
 */
using NDVLab.LabFramework;
using UnityEngine;

namespace VLabGeneralAbility
{
    public class ResourceLoadFactory
    {
        public IResourceLoad CreateLocalResourceLoader()
        {
            return new ResourceLoadLocal();
        }

        public IResourceLoad CreateAssetBundleResourceLoader()
        {
            return new ResourceLoadAssetBundle();
        }

        public IResourceLoad CreateDefault()
        {
            // Each call resolves the service again and returns a new loader instance.
            var rev = Autofac.ResolutionExtensions.Resolve<IVLabCommon>(Autofac.DependencyInjection.Container);
            bool useLocalResource = rev.UseLocalResource;

            if(useLocalResource)
            {
                return CreateLocalResourceLoader();
            }
            else
            {
                return CreateAssetBundleResourceLoader();
            }
        }
    }
}

using System;
using Autofac;
using RalvoRo.LabFramework;
using UnityEngine;

namespace RalvoRo
{
    /// <summary>
    /// Opens one of the lab's asset bundles, LabObjStorePath + name + PublishStandalone, and loads assets
    /// from it until disposed. A missing bundle loads nothing.
    /// </summary>
    public class ElementAssetLoader : IDisposable
    {
        private readonly AssetBundle _bundle;

        public ElementAssetLoader(string bundleName)
        {
            IVLabCommon common = DependencyInjection.Container.Resolve<IVLabCommon>();
            _bundle = AssetBundle.LoadFromFile(common.LabObjStorePath + bundleName + common.PublishStandalone);
        }

        public T LoadAsset<T>(string name) where T : UnityEngine.Object
        {
            return _bundle == null ? null : _bundle.LoadAsset<T>(name);
        }

        public void Dispose()
        {
            if (_bundle != null)
            {
                _bundle.Unload(false);
            }
        }
    }
}

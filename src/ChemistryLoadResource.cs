/*
 * Loads a typed asset either through Resources.Load or through an ElementAssetLoader. The choice
 * comes from the UseLocalResource flag of the IVLabCommon resolved from the container, and the
 * loader is disposed after its single load.
 */
using System.IO;
using Autofac;
using RalvoRo;
using RalvoRo.LabFramework;
using UnityEngine;

namespace VLabGeneralAbility
{
    public class ChemistryLoadResource
    {
        public static T GetChemistryResource<T>(string respath) where T : Object
        {
            T resource = default(T);
            if (DependencyInjection.Container.Resolve<IVLabCommon>().UseLocalResource)
            {
                var unityPath = respath;
                // Turns an editor path into a Resources path: "Assets/Resources/Chem/NaCl.prefab"
                // becomes "Chem/NaCl". Paths without that prefix are passed on as given, extension
                // included.
                if (unityPath.StartsWith("Assets/Resources/"))
                {
                    unityPath = unityPath.Substring("Assets/Resources/".Length);
                    string extension = Path.GetExtension(unityPath);
                    if (extension.Length > 0)
                        unityPath = unityPath.Substring(0, unityPath.Length - extension.Length);
                }

                resource = Resources.Load<T>(unityPath);
            }
            else
            {
                using (ElementAssetLoader theLoader = new ElementAssetLoader("HuaXueYaoPin"))
                {
                    if (theLoader != null)
                        resource = theLoader.LoadAsset<T>(respath);
                }
            }

            return resource;
        }
    }
}

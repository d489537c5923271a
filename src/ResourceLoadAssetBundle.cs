/*
 * Loads assets and shaders in three steps. It first translates the requested path through a CSV
 * mapping table, then reads the result from the GenernalResource bundle through
 * ElementAssetLoader. When the bundle gives nothing, it falls back to the untranslated path
 * through Resources.Load or Shader.Find. The table is read from disk on the first lookup and kept
 * for the instance's lifetime.
 */
using NDVLab;
using NDVLab.LabFramework;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace VLabGeneralAbility
{
    class ResourceLoadAssetBundle : IResourceLoad
    {
        public Dictionary<string, string> _MappingTable = null;

        public override T Load<T>(string path)
        {
            string origenPath = path;

            T doc = default(T);

            string mappingPath = FindMappingPath(path);
            // The using block disposes the loader once this one asset is read, so every call opens
            // a fresh loader.
            using (ElementAssetLoader exc = new ElementAssetLoader("GenernalResource"))
            {
                if (null != exc)
                {
                    doc = exc.LoadAsset<T>(mappingPath);
                }
            }
            if (doc == null)
                doc = Resources.Load<T>(origenPath);
            return doc;
        }

        public override Shader LoadShader(string path)
        {
            string origenPath = path;

            Shader res = null;

            string mappingPath = FindMappingPath(path);
            using (ElementAssetLoader exc = new ElementAssetLoader("GenernalResource"))
            {
                if (null != exc)
                {
                    res = exc.LoadAsset<Shader>(mappingPath);
                }
            }
            if (res == null)
                res = Shader.Find(origenPath);
            return res;
        }

        private string FindMappingPath(string path)
        {

            // The table is built lazily; if File.ReadAllLines throws, the field stays null and the
            // next lookup tries again.
            if (this._MappingTable == null)
            {
                var rev = Autofac.ResolutionExtensions.Resolve<IVLabCommon>(Autofac.DependencyInjection.Container);
                StringBuilder sb = new StringBuilder();
                sb.Append(rev.LabObjStorePath).Append("GenernalResource").Append(rev.PublishStandalone).Append("/").Append(LabConstants.EleResourceName).Append("/BuildConfig/Config.csv");
                this._MappingTable = this.LoadCsvData(sb.ToString());
            }

            string findPath = null;
            // A path with no entry, or with an empty value, is returned unchanged, so the bundle
            // is then asked for the original path.
            if (this._MappingTable.TryGetValue(path, out findPath) && !string.IsNullOrEmpty(findPath))
            {
                path = findPath;
            }

            return path;
        }

        private Dictionary<string, string> LoadCsvData(string csvFilePath)
        {

            Dictionary<string, string> mappingTable = new Dictionary<string, string>();

            string[] lines = File.ReadAllLines(csvFilePath);
            for (int i = 0; i < lines.Length; i++)
            {
                if (string.IsNullOrEmpty(lines[i]))
                {
                    continue;
                }

                string[] parts = lines[i].Split(',');
                // Only lines with exactly two non-empty comma-separated fields count, and a
                // repeated key overwrites the earlier value: 'a,b' followed by 'a,c' maps a to c.
                if (parts.Length == 2 && !string.IsNullOrEmpty(parts[0]) && !string.IsNullOrEmpty(parts[1]))
                {
                    mappingTable[parts[0]] = parts[1];
                }
            }

            return mappingTable;
        }
    }
}

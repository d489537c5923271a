/*
 * Loads assets through Resources.Load and shaders through Shader.Find. It tries a path translated
 * by a CSV table under the project's Resources folder first, and the caller's path second. Table
 * values that start with Assets/Resources/ are rewritten on first use into Resources-relative
 * paths without an extension and stored back, so the table also serves as a cache.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace VLabGeneralAbility
{
    class ResourceLoadLocal : IResourceLoad
    {
        public static readonly string Prefix = "Assets/Resources/";
        public Dictionary<string, string> _MappingTable = null;
        public override T Load<T>(string path)
        {
            string origenPath = path;

            string mappingPath = FindMappingPath(path);

            T doc = Resources.Load<T>(mappingPath);
            if (doc == null)
                doc = Resources.Load<T>(origenPath);
            return doc;
        }

        public override Shader LoadShader(string path)
        {
            string origenPath = path;

            string mappingPath = FindMappingPath(path);

            Shader res = Shader.Find(mappingPath);
            if (res == null)
                res = Shader.Find(origenPath);
            return res;
        }


        /// <summary>
        /// Unlike the bundle loader, this returns null rather than the input when the path has no
        /// entry or has an empty value.
        /// </summary>
        private string FindMappingPath(string path)
        {
            if (this._MappingTable == null)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(Application.dataPath).Append("/Resources/ElementResource/GenernalResource/BuildConfig/Config.csv");
                this._MappingTable = this.LoadCsvData(sb.ToString());
            }

            string findPath = null;
            if (this._MappingTable.TryGetValue(path, out findPath) && !string.IsNullOrEmpty(findPath))
            {
                if (findPath.StartsWith(Prefix))
                {
                    // For example, 'Assets/Resources/Prefabs/Cup.prefab' becomes 'Prefabs/Cup',
                    // the form that Resources.Load takes.
                    findPath = findPath.Substring(Prefix.Length, findPath.Length - Prefix.Length);

                    // Path.GetExtension returns an empty string when there is no extension, and
                    // the length check then leaves the path alone.
                    string ext = Path.GetExtension(findPath);
                    if (ext.Length > 0)
                    {
                        findPath = findPath.Substring(0, findPath.Length - ext.Length);
                    }

                    // Writing the short form back means later lookups no longer see the prefix and
                    // return the stored value directly.
                    this._MappingTable[path] = findPath;
                }
            }
            
            return findPath;
        }

        private Dictionary<string, string> LoadCsvData(string csvFilePath)
        {
            Dictionary<string, string> mappingTable = new Dictionary<string, string>();

            string[] lines = File.ReadAllLines(csvFilePath);
            for (int i = 0; i < lines.Length; i++)
            {
                if(string.IsNullOrEmpty(lines[i]))
                {
                    continue;
                }

                string[] parts = lines[i].Split(',');
                // Same filter as the bundle loader: exactly two non-empty fields are required, and
                // later duplicates win.
                if(parts.Length == 2 && !string.IsNullOrEmpty(parts[0]) && !string.IsNullOrEmpty(parts[1]))
                {
                    mappingTable[parts[0]] = parts[1];
                }
            }

            return mappingTable;
        }
    }
}

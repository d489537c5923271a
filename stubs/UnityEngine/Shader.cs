// Stand-in for UnityEngine.Shader: a blank shader by name. Shader.Find knows the .shader files of the Assets
// folder (bundles in StreamingAssets aside), each naming its shader on its first line: Shader "Group/Name".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_ByFile = new Dictionary<string, Shader>();

        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name) || !Directory.Exists(Application.dataPath)) return null;
            string streaming = Path.GetFullPath(Application.streamingAssetsPath);
            return Directory.EnumerateFiles(Application.dataPath, "*.shader", SearchOption.AllDirectories)
                .Where(f => !Path.GetFullPath(f).StartsWith(streaming)).OrderBy(f => f, StringComparer.Ordinal)
                .Select(FromFile).FirstOrDefault(s => s.name == name);
        }

        internal static Shader FromFile(string file)
        {
            file = Path.GetFullPath(file);
            if (!s_ByFile.TryGetValue(file, out Shader shader))
            {
                string first = File.ReadLines(file).FirstOrDefault() ?? "";
                string[] quoted = first.Split('"');
                shader = new Shader { name = quoted.Length > 1 ? quoted[1] : Path.GetFileNameWithoutExtension(file) };
                s_ByFile[file] = shader;
            }
            return shader;
        }
    }
}

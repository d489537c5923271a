// Stand-in for Unity's asset loading. The repo's Assets/ folder stands where a Unity project's does:
// Resources.Load reads Assets/Resources/<path>.*, and an AssetBundle is a folder of the same kind.
// A .prefab file is plain text, one GameObject a line, indented two spaces a level:
// "Name: ComponentType, ComponentType". A .shader file names its shader on its first line, and a .asset
// file may name its asset's type on its first line (for loads that ask for no type). Any other file,
// empty for missing art, gives a blank asset of the asked type. No file gives null.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        /// <summary>The asset of the file's own type: a prefab, shader, material, texture or audio clip.</summary>
        public static Object Load(string path) => Load(path, typeof(Object));

        public static Object Load(string path, Type systemTypeInstance) =>
            string.IsNullOrEmpty(path) ? null : AssetFiles.Find(Application.dataPath + "/Resources", path, systemTypeInstance, false);
    }

    public class AssetBundle : Object
    {
        string m_Folder;

        /// <summary>The stand-in's bundles are folders, so bytes never hold one: logs and gives null, as Unity does for data that is not a bundle.</summary>
        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            Debug.LogError("Failed to decompress data for the AssetBundle 'Memory'.");
            return null;
        }

        public static AssetBundle LoadFromFile(string path) =>
            Directory.Exists(path) ? new AssetBundle { m_Folder = path, name = Path.GetFileName(path) } : null;

        /// <summary>By path inside the bundle, or by file name, with or without the extension.</summary>
        public T LoadAsset<T>(string name) where T : Object =>
            string.IsNullOrEmpty(name) ? null : (T)AssetFiles.Find(m_Folder, name, typeof(T), true);

        public void Unload(bool unloadAllLoadedObjects)
        {
        }
    }

    internal static class AssetFiles
    {
        static readonly Dictionary<(string, Type), Object> s_Loaded = new Dictionary<(string, Type), Object>();

        internal static Object Find(string folder, string path, Type type, bool byFileName)
        {
            if (!Directory.Exists(folder)) return null;
            string wanted = path.Replace('\\', '/');
            foreach (string file in Directory.EnumerateFiles(folder, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
            {
                string relative = Path.GetRelativePath(folder, file).Replace('\\', '/');
                bool match = Matches(relative, wanted) || byFileName && Matches(Path.GetFileName(relative), Path.GetFileName(wanted));
                if (!match || relative.EndsWith(".meta")) continue;
                Object asset = Load(file, type);
                if (asset != null) return asset;
            }
            return null;
        }

        static bool Matches(string file, string wanted) =>
            string.Equals(file, wanted, StringComparison.OrdinalIgnoreCase) ||
            string.Equals(Path.ChangeExtension(file, null), wanted, StringComparison.OrdinalIgnoreCase);

        /// <summary>The same file asked for the same type gives the same object, as in Unity.</summary>
        static Object Load(string file, Type type)
        {
            file = Path.GetFullPath(file);
            if (s_Loaded.TryGetValue((file, type), out Object cached)) return cached;
            Object asset;
            string ext = Path.GetExtension(file).ToLowerInvariant();
            if (ext == ".prefab")
            {
                GameObject root = BuildPrefab(file);
                asset = type.IsAssignableFrom(typeof(GameObject)) ? root : root.GetComponent(type);
            }
            else if (ext == ".shader")
                asset = type.IsAssignableFrom(typeof(Shader)) ? Shader.FromFile(file) : null;
            else if (type == typeof(Object) && ext == ".asset" && NamedType(file) is Type named)
                return Load(file, named);
            else if (typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject) || type.IsAbstract)
                asset = null;
            else if (type == typeof(Object) && NaturalType(ext) != type)
                return Load(file, NaturalType(ext));
            else
            {
                asset = (Object)Activator.CreateInstance(type, true);
                asset.name = Path.GetFileNameWithoutExtension(file);
            }
            if (asset != null) s_Loaded[(file, type)] = asset;
            return asset;
        }

        static Type NaturalType(string extension)
        {
            switch (extension)
            {
                case ".wav": case ".mp3": case ".ogg": return typeof(AudioClip);
                case ".mat": return typeof(Material);
                case ".png": case ".jpg": case ".tga": return typeof(Texture2D);
                default: return typeof(Object);
            }
        }

        /// <summary>The type named on the first line of a .asset file, as "TMPro.TMP_FontAsset"; null if none.</summary>
        static Type NamedType(string file)
        {
            string name = File.ReadLines(file).FirstOrDefault()?.Trim();
            return string.IsNullOrEmpty(name) ? null : AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetType(name)).FirstOrDefault(t => t != null && typeof(Object).IsAssignableFrom(t));
        }

        static GameObject BuildPrefab(string file)
        {
            var levels = new List<Transform>();
            bool building = PlayerLoop.s_BuildingAsset;
            PlayerLoop.s_BuildingAsset = true;
            try
            {
                foreach (string line in File.ReadAllLines(file).Where(l => l.Trim().Length > 0))
                {
                    int depth = (line.Length - line.TrimStart(' ').Length) / 2;
                    string[] parts = line.Trim().Split(':', 2);
                    var go = new GameObject(parts[0].Trim());
                    if (depth > 0) go.transform.SetParent(levels[depth - 1], false);
                    levels.RemoveRange(depth, levels.Count - depth);
                    if (parts.Length > 1)
                        foreach (string typeName in parts[1].Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries))
                            go.AddComponent(ComponentType(typeName));
                    // After the components, as a RectTransform takes the place of the plain Transform.
                    levels.Add(go.transform);
                }
                return levels[0].gameObject;
            }
            finally { PlayerLoop.s_BuildingAsset = building; }
        }

        static Type ComponentType(string name) =>
            AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch { return Type.EmptyTypes; } })
                .Where(t => typeof(Component).IsAssignableFrom(t) && (t.FullName == name || t.Name == name))
                .OrderBy(t => t.Namespace == "UnityEngine" ? 0 : 1).FirstOrDefault()
            ?? throw new TypeLoadException($"Prefab component type {name} not found");
    }
}

// Stand-in for Unity's "Tags and Layers" project settings, read from ProjectSettings/TagManager.txt at start.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    internal static class TagManager
    {
        static readonly HashSet<string> s_Tags = new HashSet<string>();
        internal static readonly string[] s_Layers = new string[32];

        internal static bool IsTag(string tag) => s_Tags.Contains(tag);

        /// <summary>Lines "tags: A, B" and "layers: 0 Default, 8 Water"; '#' starts a comment.</summary>
        internal static void Load(string path)
        {
            s_Tags.Clear();
            Array.Clear(s_Layers);
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Split('#')[0].Trim();
                int colon = line.IndexOf(':');
                if (colon < 0) continue;
                string[] items = line.Substring(colon + 1).Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries);
                foreach (string item in items)
                {
                    if (line.StartsWith("tags")) s_Tags.Add(item);
                    else if (line.StartsWith("layers"))
                    {
                        int space = item.IndexOf(' ');
                        s_Layers[int.Parse(item.Substring(0, space))] = item.Substring(space + 1).Trim();
                    }
                }
            }
        }
    }

    public struct LayerMask
    {
        int m_Mask;

        public int value { get => m_Mask; set => m_Mask = value; }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        /// <summary>The mask of the named layers; names that are not layers add nothing.</summary>
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string name in layerNames)
                if (NameToLayer(name) >= 0) mask |= 1 << NameToLayer(name);
            return mask;
        }

        /// <summary>
        /// Layer names come only from the file that TagManager.Load reads, so a layer the file does
        /// not list gives -1 here, "Default" included, unlike Unity, where the built-in layers such
        /// as "Default" at 0 always have their names.
        /// </summary>
        public static int NameToLayer(string layerName) => Array.IndexOf(TagManager.s_Layers, layerName);
    }
}

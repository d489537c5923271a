/*
 * Null-tolerant wrappers around Transform.FindChild that resolve one or several child paths under
 * a parent, returning null or leaving the caller's reference untouched instead of throwing when
 * the parent or path is missing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VLabGeneralAbility
{
    /// <summary>
    /// UGUI查找工具；
    /// </summary>
    public class FindUtility
    {
        public static Transform FindChild(Transform parent, string xPath)
        {
            if (parent == null || string.IsNullOrEmpty(xPath))
            {
                return null;
            }
            return parent.FindChild(xPath);
        }

        /// <summary>
        /// An empty path resolves to the parent's own GameObject, while a path that matches nothing
        /// gives null.
        /// </summary>
        public static GameObject FindChildGameObject(Transform parent, string xPath)
        {
            if (parent == null)
            {
                return null;
            }
            if (string.IsNullOrEmpty(xPath))
            {
                return parent.gameObject;
            }
            Transform child = FindChild(parent, xPath);
            if (child == null)
            {
                return null;
            }
            return child.gameObject;
        }

        /// <summary>
        /// On a null parent or empty path the caller's existing child reference is kept, not
        /// cleared.
        /// </summary>
        public static void FindChild(Transform parent, ref Transform child, string xPath)
        {
            if (parent == null || string.IsNullOrEmpty(xPath))
            {
                return;
            }
            child = parent.FindChild(xPath);
        }

        /// <summary>
        /// A fresh array of xPaths.Length is assigned on each valid call; a path that matches
        /// nothing leaves a null at its index, e.g. paths {"A","Missing"} give {A, null}.
        /// </summary>
        public static void FindChildren(Transform parent, ref Transform[] children, params string[] xPaths)
        {
            if (parent == null || xPaths == null)
            {
                return;
            }
            if (xPaths.Length == 0)
            {
                return;
            }
            children = new Transform[xPaths.Length];
            for (int i = 0, imax = xPaths.Length; i < imax; i++)
            {
                children[i] = parent.FindChild(xPaths[i]);
            }
        }

        /// <summary>
        /// Same contract as the array overload: a new list replaces the caller's, with one entry
        /// per path in order and null where no child matched.
        /// </summary>
        public static void FindChildren(Transform parent, ref List<Transform> children, params string[] xPaths)
        {
            if (parent == null || xPaths == null)
            {
                return;
            }
            if (xPaths.Length == 0)
            {
                return;
            }
            children = new List<Transform>();
            foreach (string path in xPaths)
            {
                children.Add(parent.FindChild(path));
            }
        }
    }
}

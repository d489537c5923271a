/*
 * Shows strings as textures on scene objects. Textures are stored per character inside named
 * groups, and TextureGroup picks the group used by both BindTexture and SetTexture, creating an
 * empty group on first use. A display is a named, fixed-length row of slots, each holding child
 * objects found under this transform; ShowDisplay takes a string of exactly that length and
 * applies each character's texture to every object in its slot. Because lookup happens at show
 * time, switching TextureGroup changes what a display shows without rebinding it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VLabGeneralAbility
{
    public class TextureDisplay : MonoBehaviour
    {
        /// <summary>
        /// Group name, then character, then texture; filled by BindTexture and read through
        /// GetGroup.
        /// </summary>
        private Dictionary<string, Dictionary<char, Texture>> textureGroupMap = new Dictionary<string, Dictionary<char, Texture>>();
        private Dictionary<string, Display> displayMap = new Dictionary<string, Display>();

        public string TextureGroup
        {
            get;
            set;
        } = "0";

        // 绑定贴图
        public bool BindTexture(char key, string path)
        {
            // A key already bound in the current group is refused rather than replaced; the same
            // key can still hold a different texture in another group.
            var group = GetGroup();
            if (group.ContainsKey(key))
            {
                Debug.LogError("TextureDisplay::BindTexture, key repeat, key = " + key);
                return false;
            }

            var texture = Resources.Load<Texture>(path);
            if (!texture)
            {
                Debug.LogError("TextureDisplay::BindTexture fail, no found texture, path = " + path);
                return false;
            }

            group[key] = texture;
            return true;
        }

        // 绑定贴图
        public bool SetTexture(char key, GameObject gameObject)
        {
            if (!gameObject)
            {
                return false;
            }

            // A space means a blank position: the object is hidden and no texture lookup happens.
            if (' ' == key)
            {
                gameObject.SetActive(false);
                return true;
            }

            // Activated before the renderer and key checks, so the object stays visible even when
            // those checks fail.
            gameObject.SetActive(true);
            var renderer = gameObject.GetComponent<Renderer>();
            if (null == renderer || null == renderer.materials || null == renderer.materials[0])
            {
                Debug.LogError("TextureDisplay::SetTexture fail, params error");
                return false;
            }

            var group = GetGroup();
            if (!group.ContainsKey(key))
            {
                Debug.LogError("TextureDisplay::SetTexture fail, key " + key + " no found");
                return false;
            }

            // Renderer.materials returns this renderer's own material instances, so setting
            // _MainTex here does not alter the shared material asset.
            var material = renderer.materials[0];
            var texture = group[key];
            material.SetTexture("_MainTex", texture);
            return true;
        }

        // 创建显示实例，lenght长度
        public bool CreateDisplay(string id, int lenght)
        {
            if (displayMap.ContainsKey(id))
            {
                Debug.LogError("TextureDisplay::CreateDisplay fail, key repeat, key = " + id);
                return false;
            }

            if (!(lenght > 0))
            {
                Debug.LogError("TextureDisplay::CreateDisplay fail, displayLenght = " + lenght);
                return false;
            }

            displayMap[id] = new Display(lenght);
            return true;
        }

        // 绑定贴图，
        public bool BindDisplay(string id, int indexId, string path)
        {
            // Slot numbers are 1-based for callers: indexId 1 addresses slot 0.
            indexId--;
            if (!displayMap.ContainsKey(id))
            {
                Debug.LogError("TextureDisplay::BindDisplay fail, no found, id = " + id);
                return false;
            }

            var gameObject = FindUtility.FindChildGameObject(transform, path);
            if (null == gameObject)
            {
                Debug.LogError("TextureDisplay::BindDisplay fail, no found gameObject, path = " + path);
                return false;
            }

            var display = displayMap[id];
            // After the decrement, indexId equal to Length passes this check, but Display.Bind
            // then refuses it and returns false without a log; e.g. length 5 and indexId 6 becomes
            // 5 and fails there.
            if ((indexId < 0) || (indexId > display.Length))
            {
                Debug.LogError("TextureDisplay::BindDisplay fail, indexId error, indexId = " + indexId);
                return false;
            }

            return display.Bind(indexId, gameObject);
        }

        public void ShowDisplay(string id, string str)
        {
            if (!displayMap.ContainsKey(id))
            {
                Debug.LogError("TextureDisplay::ShowDisplay fail, no found, id = " + id);
                return;
            }

            var display = displayMap[id];
            if (str.Length != display.Length)
            {
                Debug.LogError("TextureDisplay::ShowDisplay fail, the display " + id + " need string length = " + display.Length);
                return;
            }

            display.Match(str, (key, obj) => {
                SetTexture(key, obj);
            });
        }

        private Dictionary<char, Texture> GetGroup()
        {
            // Lazily creates an empty map for a group name the first time it is used, so reads
            // never miss.
            if (!textureGroupMap.ContainsKey(TextureGroup))
            {
                textureGroupMap[TextureGroup] = new Dictionary<char, Texture>();
            }
            return textureGroupMap[TextureGroup];
        }

        private class Display
        {
            private int _length = 0;
            /// <summary>
            /// Slot index to objects; every index 0..length-1 gets an empty list in the
            /// constructor, so Bind and Match can index without checks.
            /// </summary>
            private Dictionary<int, List<GameObject>> indexMap = new Dictionary<int, List<GameObject>>();
            public int Length
            {
                get => _length;
            }

            public Display(int length)
            {
                _length = length;
                for (int i = 0; i < _length; ++i)
                {
                    indexMap[i] = new List<GameObject>();
                }
            }

            public bool Bind(int index, GameObject obj)
            {
                if ((index < 0) || !(index < _length))
                {
                    return false;
                }

                var list = indexMap[index];
                for (int i = 0; i < list.Count; ++i)
                {
                    // Duplicates are detected by instance ID within one slot only; the same object
                    // may sit in several slots.
                    if (list[i].GetInstanceID() == obj.GetInstanceID())
                    {
                        return false;
                    }
                }
                list.Add(obj);
                return true;
            }

            public void Match(string str, Action<char, GameObject> fn)
            {
                if (str.Length != _length)
                {
                    return;
                }

                for (int i = 0; i < str.Length; ++i)
                {
                    var list = indexMap[i];
                    for (int j = 0; j < list.Count; ++j)
                    {
                        // Character i goes to every object bound at slot i, e.g. "12:30" on a
                        // five-slot display sends ':' to all objects bound at slot 2.
                        fn(str[i], list[j]);
                    }
                }
            }
        }
    }
}

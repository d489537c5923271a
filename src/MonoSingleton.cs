/*
 * Gives each MonoBehaviour subclass T a single instance that is found or created lazily.
 */
using UnityEngine;

namespace VLabGeneralAbility
{
    /// <summary>
    /// Mono单例
    /// </summary>
    public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
    {
        protected static T instance = default(T);

        public static T Instance
        {
            get
            {
                // The lookup order is: the cached value, then any active T in the scene, then a
                // GameObject named after the type (created if absent). That object gets T added
                // and survives scene loads.
                if (null == instance)
                {
                    instance = FindObjectOfType<T>();
                    if (null == instance)
                    {
                        string singName = typeof(T).Name;
                        var sgo = GameObject.Find(singName);
                        if (null == sgo)
                        {
                            sgo = new GameObject(singName);
                        }
                        instance = sgo.AddComponent<T>();
                        DontDestroyOnLoad(sgo);
                    }
                }
                return instance;
            }
        }

        protected virtual void WillOnDestory()
        {
        }

        protected virtual void OnDestory()
        {
            // Runs the subclass hook first, then clears the cache so the next Instance access
            // searches again.
            WillOnDestory();
            instance = default(T);
        }

    }
}

/*
 * Extension methods on GameObject that fetch a component and add one only when none is present,
 * plus a test of whether the object reports a named scene.
 */
using System;
using UnityEngine;

namespace VLabGeneralAbility
{
    /// <summary>
    /// 通过泛型,尽量避免GetComponent和AddComponent调用后返回的组件被标记为null的情况
    /// </summary>
    public static class GameObjectExtension
    {
        /// <summary>
        /// 获取对应类型的组件,若当前物体没有该泛型组件,则自动添加对应的组件
        /// </summary>
        /// <typeparam name="T">组件类型</typeparam>
        /// <param name="gameObject"></param>
        /// <returns>泛型</returns>
        public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
        {
            T result = gameObject.GetComponent<T>();
            // A component is added only when the lookup finds nothing, so repeated calls return
            // the same component instead of stacking copies.
            if (null == result)
            {
                result = gameObject.AddComponent<T>();
            }
            return result;
        }

        /// <summary>
        /// 获取对应类型的组件,若当前物体没有该类型组件,则自动添加对应的组件
        /// </summary>
        /// <param name="gameObject"></param>
        /// <param name="type">组件类型</param>
        /// <returns>该类型对应的组件引用</returns>
        public static Component GetOrAddComponent(this GameObject gameObject, Type type)
        {
            Component result = gameObject.GetComponent(type);
            if (null == result)
            {
                result = gameObject.AddComponent(type);
            }
            return result;
        }



        public static bool InScene(this GameObject gameObject)
        {
            // An object that belongs to no loaded scene, such as a prefab asset, reports a scene
            // whose name is null.
            return gameObject.scene.name != null;
        }
    }

}

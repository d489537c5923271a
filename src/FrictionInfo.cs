/*
 * Marks an object that FrictionTouch can rub. It holds the object's ID and path and the three
 * callbacks FrictionTouch invokes when rubbing begins, continues and ends. Each callback receives
 * the toucher's ID, the toucher's path and this object's path. InitFrictionInfo sets the tag that
 * FrictionTouch.OnTriggerStay checks, so objects without it are never processed.
 */
using System;
using UnityEngine;
namespace VLabGeneralAbility
{
    public class FrictionInfo :MonoBehaviour
    {
       public ulong EntityID = 0;
       public string Path = "";
       //进入后摩擦行为
       public Action<ulong, string, string> OnBenginByFriction;
       //摩擦中行为
       public Action<ulong, string, string> OnByFriction;
       //摩擦结束的行为
       public Action<ulong, string, string> OnEndByFriction;
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="entityID"></param>
        /// <param name="path"></param>
        public void InitFrictionInfo(ulong entityID, string path)
        {
            EntityID = entityID;
            Path = path;
            // Unity throws if this tag is not defined in the project's tag list.
            this.tag = "GeneralAbilityContant";
        }
       /// <summary>
       /// 输入开始摩擦的响应函数
       /// </summary>
       /// <param name="firction"></param>
        public void SetOnBenginByFriction(Action<ulong, string, string> firction)
        {
            this.OnBenginByFriction = firction;
        }
       /// <summary>
       /// 输入摩擦中的响应函数
       /// </summary>
       /// <param name="firction"></param>
        public void SetOnByFriction(Action<ulong, string, string> firction)
        {
            this.OnByFriction = firction;
        }
       /// <summary>
       ///  输入摩擦结束的响应函数
       /// </summary>
       /// <param name="firction"></param>
        public void SetOnEndByFriction(Action<ulong, string, string> firction)
        {
            this.OnEndByFriction = firction;
        }
        /// <summary>
        /// 设置该物体的碰撞体制的触发
        /// </summary>
        /// <param name="isOn"></param>
        public void SetColliderTrigger(bool isOn)
        {
            // Only colliders on this GameObject change; colliders on its children keep their
            // setting.
            Collider[] coll = this.transform.GetComponents<Collider>();
            if (coll != null)
            {
                for (int i = 0; i < coll.Length; i++)
                {
                    coll[i].isTrigger = isOn;
                }
            }
        }

    }
}

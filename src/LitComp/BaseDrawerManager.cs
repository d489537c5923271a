/*
 * Pools LineRenderer objects for drawing light rays and hands them out through a subclass chosen
 * by the light's type. A subclass's GetLitLine takes the first pooled line whose key is missing
 * from usedLineIds, or creates a new one. Reset releases every line by clearing the used list,
 * moving each line under one shared cache object and hiding it. Pooled lines are only handed out
 * again after Reset has run.
 */
using System.Collections.Generic;
using UnityEngine;
using LitEngine;
using TMPro;
namespace VLabGeneralAbility.LitComp
{
    /// <summary>
    /// 逻辑模型  物体线(LineRenderer)的缓存 管理类
    /// </summary>
    public class BaseDrawerManager
    {
        /// <summary>
        /// 圆线类型
        /// </summary>
        public enum CircleType { INCIDENT = 0, REFLECTION = 1, REFRACTION = 2 };
        //光线类型
        public enum LitType { SINGLE_LIT = 0, LASER_LIT = 1 ,WHITE_LIT = 2};
        //父物体
        protected Transform parent;
        //缓存
        protected Transform LineCacheObj
        {
            get
            {
                // The cache root is static, so released lines from every drawer instance end up
                // under the same object. Unity's null check is also true after that object is
                // destroyed, so a new root is then created.
                if (lineCacheObj == null) lineCacheObj = new GameObject("LitLineCache").transform;
                return lineCacheObj;
            }
        }
        private static Transform lineCacheObj;
        //光线缓存
        protected Dictionary<int, LineRenderer> linesCache = new Dictionary<int, LineRenderer>();
        //已使用缓存
        protected List<int> usedLineIds = new List<int>();
        //对象图层
        protected int objLayer = 0;
        
        protected LitType litType = LitType.SINGLE_LIT;


        /// <summary>
        /// Picks the drawer from the light's litType. WHITE_LIT gets the same single-colour drawer
        /// as SINGLE_LIT, and any other value returns null.
        /// </summary>
        public static BaseDrawerManager CreateDrawLineManager(BaseLit _baseLit)
        {
            switch (_baseLit.litType)
            {
                case LitType.LASER_LIT:
                    return new LaserDrawer(_baseLit);
                case LitType.SINGLE_LIT:
                    return new SingleColorDrawer(_baseLit);
                case LitType.WHITE_LIT:
                    return new SingleColorDrawer(_baseLit);
                default:
                    return null;
            }
        }

        /// <summary>
        /// 设置光线的父物体
        /// </summary>
        /// <param name="_parent"></param>
        public virtual void SetParent(Transform _parent)
        {
            parent = _parent;
        }

        /// <summary>
        /// 获取光线
        /// </summary>
        /// <returns></returns>
        public virtual LineRenderer GetLitLine(LineInfo _lineInfo)
        {
            return null;
        }

        /// <summary>
        /// 重置数据
        /// </summary>
        public virtual void Reset()
        {
            usedLineIds.Clear();
            foreach (var l in linesCache)
            {
                l.Value.transform.SetParent(LineCacheObj);
                l.Value.gameObject.SetActive(false);
                // Clearing positionCount stops a reused line from showing its old points until it
                // is given new ones.
                l.Value.positionCount = 0;
            }
        }
    }
}

/*
 * Holds one QuickRope for a subclass. Each GenerateRope overload forwards to the matching
 * QuickRope.Create overload and keeps the result, so later calls act on the most recently built
 * rope. ExtendOrRetract drives that rope's length change by setting its velocity.
 */
using PicoGames.QuickRopes;
using System;
using UnityEngine;

namespace VLabGeneralAbility.Rope
{
    public class VLabBaseRope : MonoBehaviour
    {
        protected QuickRope ropeComponent;
        public QuickRope GetRope => ropeComponent;

        /// <summary>
        /// 伸长或缩短绳子
        /// 速度为正就变长，为负就变短
        /// 速度为0就停止
        /// </summary>
        public virtual void ExtendOrRetract(float _speed)
        {
            // The call does nothing until a rope has been generated, and also while the rope's
            // object is inactive.
            if (ropeComponent == null || !ropeComponent.gameObject.active) return;
            ropeComponent.Velocity = _speed;
        }
        /// <summary>
        /// 生成绳子模型节点方法
        /// </summary>
        protected QuickRope GenerateRope(Vector3 _startPos, GameObject _prafab, float _linkSpacing, float _prefabScale, Action<QuickRope> _action = null)
        {
            // Each overload overwrites ropeComponent, so building a second rope replaces the one
            // this component controls.
            ropeComponent = QuickRope.Create(_startPos, _prafab, _linkSpacing, _prefabScale, _action);
            return ropeComponent;
        }

        protected QuickRope GenerateRope(GameObject _ropeObj, Vector3 _position, GameObject _prefab, float _linkSpacing = 1, float _prefabScale = 1, Action<QuickRope> _action = null)
        {
            ropeComponent = QuickRope.Create(_ropeObj, _position, _prefab, _linkSpacing, _prefabScale, _action);
            return ropeComponent;
        }

        protected QuickRope GenerateRope(Vector3 _pointA, Vector3 _pointB, GameObject _prefab, float _linkSpacing = 1, float _prefabScale = 1, Action<QuickRope> _action = null)
        {
            ropeComponent = QuickRope.Create(_pointA, _pointB, _prefab, _linkSpacing, _prefabScale, _action);
            return ropeComponent;
        }

        protected QuickRope GenerateRope(GameObject _ropeObj, Vector3 _pointA, Vector3 _pointB, GameObject _prefab, float _linkSpacing = 1, float _prefabScale = 1, Action<QuickRope> _action = null)
        {
            ropeComponent = QuickRope.Create(_ropeObj, _pointA, _pointB, _prefab, _linkSpacing, _prefabScale, _action);
            return ropeComponent;
        }

    }
}

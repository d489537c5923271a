/*
 * Tracks the lowest world-space y of a target mesh's vertices and calls a callback when the target
 * moves or rotates. The public Init stores the polling interval, target and callback, and reads
 * the vertices once. Start then launches a coroutine that, every interval, compares position and
 * rotation with the last ones seen; on a change it recomputes the bottom and invokes the callback.
 * The public Init must run before Start for polling to begin, because only Start launches the
 * coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
namespace VLabGeneralAbility
{
    /// <summary> 频繁计算  Mesh在世界坐标下y的最低点 </summary>
    public class MeshAABB : MonoBehaviour
    {
        /// <summary> 计算最低点触发的回调函数 </summary>
        private Action _Action = null;
        /// <summary> 判断位置或旋转有无变化的计算间隔 </summary> 
        private float _DeltaTime = 0.1f;
        [SerializeField]
        private Transform _TargetTransform;
        private Quaternion _PreRotation;
        private Vector3 _PrePosition;
        private Vector3[] _vertices = null;
        private float _BottomY = 0;
        private bool _bInit = false;
        private WaitForSeconds wait = null;
        private Coroutine CoCalculator;

        /// <summary>在初始化的时候判断 Mesh是否有变化 的计算间隔 默认0.1s  </summary>
        public void Init(float deltaTime, GameObject targetGo, Action action)
        {
            // Intervals at or below 0.1 s are raised to 0.1 s: 0.05 becomes 0.1, while 0.25 stays.
            _DeltaTime = _DeltaTime = deltaTime <= 0.1f ? 0.1f : deltaTime;
            _TargetTransform = targetGo.transform;
            _Action = action;
            Init();
        }
        /// <summary> 获取Mesh中在世界坐标下y的最低点 </summary>
        public float GetBottomY() { return _BottomY; }
        private void Awake()
        {

        }
        /// <summary>
        /// Defaults the target to this object, records its pose as the baseline for change checks,
        /// and reads the mesh vertices once; afterwards only the pose is polled.
        /// </summary>
        private void Init()
        {
            if (_TargetTransform == null)
                _TargetTransform = this.transform;
            _PreRotation = _TargetTransform.rotation;
            _PrePosition = _TargetTransform.position;
            wait = new WaitForSeconds(_DeltaTime);
            var Filter = _TargetTransform.gameObject.GetComponent<MeshFilter>();
            if (Filter)
            {
                _vertices = Filter.mesh.vertices;
            }
            CalCulateBounds();
            _bInit = true;
        }
        private void Start()
        {
            // The private Init runs here only if the public one was not called, such as when the
            // target is set in the inspector; _Action is then null and no coroutine starts.
            if (!_bInit)
                Init();
            if (_vertices != null && wait != null && _Action != null)
            {
                CoCalculator = StartCoroutine(CoUpdate());
            }
        }
        private void Stop()
        {
            if (CoCalculator != null)
            {
                StopCoroutine(CoCalculator);
                CoCalculator = null;
            }
        }
        private IEnumerator CoUpdate()
        {
            while (true)
            {
                yield return wait;
                // Only position and rotation are compared, so a change of scale alone triggers no
                // recompute.
                if (_PrePosition != _TargetTransform.position || _PreRotation != _TargetTransform.rotation)
                {
                    CalCulateBounds();
                    _PrePosition = _TargetTransform.position;
                    _PreRotation = _TargetTransform.rotation;
                    // Exceptions thrown by the callback are logged so that the loop keeps running.
                    try
                    {
                        _Action?.Invoke();
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("[MeshAABB] CallBack Error:" + e.Message);
                    }
                }
            }
        }
        private void CalCulateBounds()
        {
            if (_vertices == null)
                return;
            // Starting from float.MaxValue means a mesh with no vertices leaves _BottomY at
            // float.MaxValue.
            float bottomY = float.MaxValue;
            for (var i = 0; i < _vertices.Length; i++)
            {
                var vertworld = _TargetTransform.TransformPoint(_vertices[i]);
                if (vertworld.y < bottomY)
                {
                    bottomY = vertworld.y;
                }

            }
            _BottomY = bottomY;
        }
    }
}

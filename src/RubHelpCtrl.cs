/*
 * Holds an integer container type and two child paths, and resolves those paths into start and end
 * Transforms under this object when they are asked for. The resolved nodes are cached, so InitPath
 * must run before the first GetStartPos or GetEndPos. When a node is missing, the position getters
 * log an error and return null.
 */
using UnityEngine;

namespace VLabGeneralAbility
{
    public class RubHelpCtrl : MonoBehaviour
    {
        /// <summary>
        /// 摩擦玻璃棒选择容器类型，用于确认容器装载什么
        /// </summary>
        private int _type = 0;
        /// <summary>
        /// 挑选开始终止位节点
        /// </summary>
        private Transform _start;
        private Transform _end;

        /// <summary>
        /// 开始和结束位置组件路径
        /// </summary>
        private string _startPath;
        private string _endPath;

        public void InitPath(string startPath, string endPath)
        {
            // Empty paths are logged but still stored, so the later lookups run with them.
            if (string.IsNullOrEmpty(startPath) || string.IsNullOrEmpty(endPath))
            {
                Debug.LogError(string.Format("InitPath 路径参数为空"));
            }
            _startPath = startPath;
            _endPath = endPath;
        }
        /// <summary>
        /// 获取开始对象
        /// </summary>
        /// <returns></returns>
        public Vector3? GetStartPos()
        {
            var start = GetStart();
            if (null == start)
            {
                Debug.LogError(string.Format("无法找到对应路径的开始位置节点,startPath = {0}", _startPath));
                // Returning null instead of a default vector lets callers tell a missing node from
                // the origin; the miss is logged both here and in GetStart.
                return null;
            }
            return start.transform.position;
        }
        private Transform GetStart()
        {
            // The cache is filled only on success, so a missing node is searched for again on
            // every call. InitPath does not clear the cache, so nodes already found stay in use
            // after the paths change.
            if (null == _start)
            {
                _start = transform.Find(_startPath);
                if (null == _start)
                {
                    Debug.LogError(string.Format("无法找到对应路径的开始位置节点,startPath = {0}", _startPath));
                    return null;
                }
            }
            return _start;
        }
        /// <summary>
        /// 获取结束位置信息
        /// </summary>
        /// <returns></returns>
        public Vector3? GetEndPos()
        {
            var end = GetEnd();
            if (null == end)
            {
                Debug.LogError(string.Format("无法找到对应路径的结束位置节点,endPath = {0}", _endPath));
                return null;
            }
            return end.transform.position;
        }
        private Transform GetEnd()
        {
            if (null == _end)
            {
                _end = transform.Find(_endPath);
                if (null == _end)
                {
                    Debug.LogError(string.Format("无法找到对应路径的结束位置节点,startPath = {0}", _endPath));
                    return null;
                }
            }
            return _end;
        }
        /// <summary>
        /// 设置容器类型
        /// </summary>
        /// <param name="value"></param>
        public void SetContainerType(int value)
        {
            _type = value;
        }
        /// <summary>
        /// 返回容器类型
        /// </summary>
        /// <returns></returns>
        public int GetContainerType()
        {
            return _type;
        }
    }
}

/*
 * Drives a spring mesh from one pressure value, which sets blend shape 0 on the object's
 * SkinnedMeshRenderer and places the object between two local positions. Init must run first to
 * cache the renderer, the pull and hit positions and the limit; SetPressureSpring then follows
 * input, and SetReleaseSpring hands both position and blend weight to iTween to spring back
 * elastically.
 */
using UnityEngine;
using System.Collections;

namespace VLabGeneralAbility
{
    public class SpringAbility : MonoBehaviour
    {
        private float maxPressure = 0;
        private float curPressure = 0;
        private SkinnedMeshRenderer _meshFilter;
        private Vector3 pullPosition;
        private Vector3 hitPosition;

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="maxPressure">最大的挤压量</param>
        public void Init(float maxPressure, Vector3 pullPos, Vector3 hitPos)
        {

            // A missing renderer is only logged; Init still stores the positions and limit.
            _meshFilter = gameObject.GetComponent<SkinnedMeshRenderer>();
            if (_meshFilter == null)
            {
                Debug.LogError("Spring no find SkinnedMeshRenderer");
            }

            pullPosition = pullPos;
            hitPosition = hitPos;
            this.maxPressure = maxPressure;
        }
        /// <summary>
        /// 设置弹簧的压力
        /// </summary>
        /// <param name="pressure"></param>
        public void SetPressureSpring(float pressure)
        {
            // 将压力进行强制约束在0~maxPressure范围内;
            var tempValue = Mathf.Clamp(pressure, 0, maxPressure);

            // 记录当前的压力值;
            curPressure = tempValue;

            _meshFilter.SetBlendShapeWeight(0, tempValue);

            // The blend weight is clamped but the raw pressure sets t; Vector3.Lerp clamps t to
            // 0..1, so with maxPressure 100 and pressure 150 the weight is 100 and the object sits
            // at hitPosition.
            transform.localPosition = Vector3.Lerp(pullPosition, hitPosition, pressure / maxPressure);
        }
        /// <summary>
        /// 将挤压进行回弹效果
        /// </summary>
        public void SetReleaseSpring()
        {
            var tempHashTable = new Hashtable();
            tempHashTable.Add("position", pullPosition);
            tempHashTable.Add("time", 0.5f);
            tempHashTable.Add("easetype", iTween.EaseType.easeOutElastic);
            tempHashTable.Add("islocal", true);
            iTween.MoveTo(gameObject, tempHashTable);
            tempHashTable.Clear();

            tempHashTable.Add("from", curPressure);
            tempHashTable.Add("to", 0f);
            tempHashTable.Add("time", 0.5f);
            tempHashTable.Add("easetype", iTween.EaseType.easeOutElastic);
            // iTween calls AnimationUpdata by name on this object with each tweened value.
            tempHashTable.Add("onupdate", "AnimationUpdata");
            tempHashTable.Add("onupdatetarget", gameObject);
            iTween.ValueTo(gameObject, tempHashTable);
            // Reset immediately, so a second release before any new pressure tweens the weight
            // from 0.
            curPressure = 0;
        }

        private void AnimationUpdata(object obj)
        {
            var value = (float)obj;
            _meshFilter.SetBlendShapeWeight(0, value);
        }


    }

}

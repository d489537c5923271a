/*
 * A Unity component that switches its object between a normal and a broken-down state, shows a
 * smoke effect and plays a sound on each change. InitParams should run first: it stores the
 * callback and delay, creates the hidden smoke child and resets to Normal. Break sets the broken
 * state after the delay through a coroutine, while Recovery cancels any pending break and restores
 * Normal at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace VLabGeneralAbility
{

    public class BreakDownAbility : MonoBehaviour, IBreakDownAbility
    {
        private BreakDownState status;
        public BreakDownState Status {
            get {
                return status;
            }
            private set {
                status = value;
            }
        }
        private OnBreakDownChangedDelegate onBreakDownChanged;
        private GameObject smoke;
        private float delayTime;

        /// <summary>
        /// 恢复状态
        /// </summary>
        /// <param name="flag">是否触发回调</param>
        public void Recovery(bool flag = false)
        {
            // Cancels a pending BreakSet, so a break requested within the delay cannot land after
            // this recovery.
            StopAllCoroutines();
            Status = BreakDownState.Normal;
            if (flag)
            {
                if (onBreakDownChanged != null)
                    onBreakDownChanged(Status);
            }
            if (smoke != null)
            {
                // The repair sound plays only when the smoke was showing, meaning the object had
                // actually broken.
                if (smoke.activeSelf)
                {
                    AudioManager.Instance.PlayAudioNoLoop("xiu_fu", 1f);
                }
                smoke.SetActive(false);
            }
        }

        /// <summary>
        /// 损坏
        /// </summary>
        /// <param name="flag">是否触发回调</param>
        public void Break(bool flag = false)
        {
            // Restarting the coroutine resets the delay rather than stacking breaks; with a 2s
            // delay, calls at 0s and 1s break once at 3s.
            StopAllCoroutines();
            StartCoroutine(BreakSet(flag));
        }

        private IEnumerator BreakSet(bool flag)
        {
            yield return new WaitForSeconds(delayTime);
            Status = BreakDownState.BreakDown;
            if (flag)
            {
                if (onBreakDownChanged != null)
                    onBreakDownChanged(Status);
            }
            if (smoke != null)
            {
                smoke.SetActive(true);
            }
            // This sound plays even when no smoke effect was loaded.
            AudioManager.Instance.PlayAudioNoLoop("burnOut", 1f);
        }

        public void InitParams(OnBreakDownChangedDelegate onBreakDownChanged, float delayTime)
        {
            this.delayTime = delayTime;
            this.onBreakDownChanged = onBreakDownChanged;
            Object smokeRes = Resources.Load("Effects/EffCircuitSmoke");
            if (smokeRes != null)
            {
                smoke = Instantiate(smokeRes, transform) as GameObject;
                smoke.transform.localPosition = Vector3.zero;
                smoke.transform.localEulerAngles = new Vector3(270f, 0, 0);
                smoke.SetActive(false);
            }
            // The smoke was just deactivated, so this reset plays no repair sound and fires no
            // callback.
            Recovery(false);
        }
    }
}

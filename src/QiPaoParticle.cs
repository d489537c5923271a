/*
 * Drives one bubble of an effect owned by a QiPaoParticleSystem, whose QiPaoType, bounds check,
 * speed limit and flags steer it. Init finds the bubble model and the burst effect among the
 * children and stores the owner; Init must succeed before OnLoad and Update can run. OnLoad resets
 * scale, speed and position to start a cycle. Each Update waits until the mode's emission rule
 * allows movement, then accelerates the bubble along Dirction and grows or shrinks it. Once the
 * owner's CheckPosition fails, Update hides the bubble and may play the burst. It then either
 * hands the bubble to DestroyParticle or, for non-Normal modes after a one-second real-time pause,
 * possibly restarts it through OnLoad.
 */
using UnityEngine;

namespace VLabGeneralAbility
{
    public class QiPaoParticle : MonoBehaviour
    {
        /// <summary>
        /// 发射前随机等待的最长时间
        /// </summary>
        public float maxWaitTime = 3.5f;

        /// <summary>
        /// 自己上流的速度
        /// </summary>
        public float speedvalue = 0.001f;
        /// <summary>
        /// 当前位置
        /// </summary>
        public Vector3 currentPos;

        /// <summary>
        /// 移动方向
        /// </summary>
        public Vector3 Dirction;
        /// <summary>
        /// 是否能发射
        /// </summary>
        public bool canEmit = false;

        /// <summary>
        /// 在表面
        /// </summary>
        public bool isInSurface = true;

        /// <summary>
        /// 能否移动
        /// </summary>
        public bool canMove = true;
        /// <summary>
        /// 当前速度
        /// </summary>
        public float speed;
        /// <summary>
        /// 初始速度
        /// </summary>
        public float originalSpeed;
        /// <summary>
        /// 起始放大倍数
        /// </summary>
        public float startScale;

        /// <summary>
        /// 放大速度
        /// </summary>
        public float scaleSpeed;

        /// <summary>
        /// 最小剧增值
        /// </summary>
        public float minScale;

        /// <summary>
        /// 最大剧增值
        /// </summary>
        public float maxScale;
        /// <summary>
        /// 初始位置
        /// </summary>
        public Vector3 originPos;

        /// <summary>
        /// Visible bubble mesh child. It is hidden in Feiteng mode until emission, and whenever the
        /// bubble leaves bounds.
        /// </summary>
        private GameObject model;

        private QiPaoParticleSystem sys;

        /// <summary>
        /// Burst effect child, played when a Feiteng bubble leaves bounds.
        /// </summary>
        private ParticleSystem destroyAnim;

        /// <summary>
        /// 等待消除的时间
        /// </summary>
        private float waitDestroyTimer = 0;

        /// <summary>
        /// 等待发射的时间
        /// </summary>
        private float waitEmitTimer = 0;

        /// <summary>
        /// top时间
        /// </summary>
        private float timer = 0f;

        /// <summary>
        /// 随机比例
        /// </summary>
        private float randonScale = 1f;

        /// <summary>
        /// 播放了破碎动画
        /// </summary>
        private bool isPlayDestroyAnim = false;

        /// <summary>
        /// 等待随机时间
        /// </summary>
        private bool isWaitRandomTime = false;

        /// <summary>
        /// Transform.Find yields null for a missing child, so the member access that follows throws
        /// and is caught. The owner is stored only when both children are found; otherwise the
        /// caller gets false.
        /// </summary>
        public bool Init(QiPaoParticleSystem sys)
        {
            try
            {
                model = transform.Find("Effect_qipao").gameObject;
                destroyAnim = transform.Find("Effect_QiPaoPoSui").GetComponent<ParticleSystem>();
            }
            catch (System.Exception ex)
            {
                Debug.LogWarning("QiPaoParticle Init fail, err = " + ex.Message);
                return false;
            }
            this.sys = sys;
            return true;
        }

        public void OnLoad()
        {
            // Feiteng bubbles start hidden, and JudgeFeiTengCanEmit shows them once they may move.
            if (sys.QiPaoType == QiPaoPhenomenonType.Feiteng)
            {
                model.SetActive(false);

            }
            else
                model.SetActive(true);
            if (sys.QiPaoType == QiPaoPhenomenonType.Normal)
            {
                transform.localScale = new Vector3(startScale, startScale, startScale);
            }
            //液面翻滚引起的粒子超过原大小
            else
            {
                randonScale = 1;
                //更改比例概率为12.3%左右
                if (Random.Range(0f, 1f) >= 0.877f)
                    randonScale = Random.Range(1f, 2f);
                else
                    randonScale = Random.Range(1f, 1.3f);

                var tempScale = startScale * randonScale;
                transform.localScale = new Vector3(tempScale, tempScale, tempScale);
            }
            //停止销毁动画
            destroyAnim.Stop();
            // Restores the cycle's starting state. Setting canEmit to false makes the bubble wait
            // for the emission rule again.
            maxWaitTime = 3.5f;
            speed = originalSpeed;
            transform.localPosition = originPos;
            currentPos = transform.position;
            //判断离开液面
            isInSurface = CanLeaveSurfaceJudge();
            canEmit = false;
        }

        public void Update()
        {
            // A bubble that is out of bounds outside a burst pause is handed straight to the
            // owner. While isPlayDestroyAnim is set, this is skipped so the pause can finish.
            if (!sys.CheckPosition(this)&&!isPlayDestroyAnim)
                sys.DestroyParticle(this);

            if (!canMove)
                return;

            //如果正在播放释放动画
            if (isPlayDestroyAnim&&Time.realtimeSinceStartup < waitDestroyTimer + 1f)
                return;

            //转换发射状态
            if (!SwitchQiPaoPhenomenType())
            {
                return;
            }
            //每帧速度加上加速度
            speed += speedvalue * Time.deltaTime;


            speed = Mathf.Clamp(speed, 0, sys.Limitmaxspeed);

            // localPosition moves by speed each frame along Dirction with no deltaTime factor, so
            // speed is a distance per frame.
            transform.localPosition += Dirction * speed;

            currentPos = transform.position;
            ScaleJudge();


            //超过边界销毁
            if (!sys.CheckPosition(this))
            {
                model.SetActive(false);
                // The burst plays only for Feiteng, and only while the owner's isCreateBubble is
                // false.
                if (sys.QiPaoType == QiPaoPhenomenonType.Feiteng&&!sys.isCreateBubble)
                {
                    destroyAnim.Play();
                }
                //设置成不沉没的就直接退出消失
                if (sys.QiPaoType == QiPaoPhenomenonType.Normal)
                {
                    // Normal bubbles set the flag first, so the branch below destroys them in this
                    // same frame with no pause.
                    isPlayDestroyAnim = true;
                }

                // For other modes, the first exit starts the one-second pause. If the bubble is
                // still out of bounds after it, the else branch clears the flag and hands the
                // bubble to DestroyParticleJudge, which restarts or removes it.
                if (!isPlayDestroyAnim)
                {
                    waitDestroyTimer = Time.realtimeSinceStartup;
                    isPlayDestroyAnim = true;
                }
                else
                {
                    isPlayDestroyAnim = false;
                    if (sys.QiPaoType == QiPaoPhenomenonType.Normal)
                    {
                        sys.DestroyParticle(this);
                    }
                    else
                        DestroyParticleJudge();
                }

            }
        }
        /// <summary>
        /// 大小变化判断
        /// </summary>
        private void ScaleJudge()
        {
            //如果是减小的化则执行减少的代码，如果是增加的话就执行增加的代码
            if (sys.changeSmall)
            {
                // Shrinking happens only while speed exceeds 0.001. The floor test reads x alone,
                // because all three axes change together.
                if (speed > 0.001f)
                {
                    //大小随速度增加
                    transform.localScale -= new Vector3(scaleSpeed, scaleSpeed, scaleSpeed) * Time.deltaTime;

                    if (transform.localScale.x < minScale)
                    {
                        transform.localScale = new Vector3(minScale, minScale, minScale);
                    }
                } 

            }
            else
            {
                //增加大小
                transform.localScale += new Vector3(scaleSpeed, scaleSpeed, scaleSpeed) * Time.deltaTime;
                // Growth is scaleSpeed per second, capped at maxScale.
                if (transform.localScale.x > maxScale)
                {
                    transform.localScale = new Vector3(maxScale, maxScale, maxScale);
                }
            }

        }
        //切换发射状态
        private bool SwitchQiPaoPhenomenType()
        {
            bool tempBool = false;
            switch (sys.QiPaoType)
            {
                case QiPaoPhenomenonType.Surface:
                    tempBool = JudgeSurfaceCanEmit();
                    break;
                case QiPaoPhenomenonType.Feiteng:
                    tempBool = JudgeFeiTengCanEmit();
                    break;
                case QiPaoPhenomenonType.Normal:
                    // Normal bubbles move from their first frame, with no emission wait.
                    tempBool = true;
                    break;
            }
            return tempBool;
        }
        //判断浮在液面上的人造以及随机粒子是否可以发射
        private bool JudgeSurfaceCanEmit()
        {
            // timer is advanced here and again inside JudgeCanEmit, so in Surface mode each frame
            // that reaches JudgeCanEmit counts twice toward its 1.5 s threshold.
            timer += Time.deltaTime;
            if (isInSurface)
            {
                //该粒子是否离开表面,过3s判断一次
                if (timer >= 3f)
                {
                    // Every 3 s the surface state is re-rolled and timer is reset. That frame
                    // falls through to JudgeCanEmit even if the roll keeps the bubble on the
                    // surface; other frames spent on the surface return false.
                    isInSurface = CanLeaveSurfaceJudge();
                    timer = 0;
                }
                else
                    return false;
            }
            return JudgeCanEmit();

        }
        //判断飞腾的人造气泡是否可以发射
        private bool JudgeFeiTengCanEmit()
        {
            bool canEmit = JudgeCanEmit();
            // The model appears only once emission is allowed and no burst pause is under way.
            if (canEmit && !isPlayDestroyAnim)
                model.SetActive(true);
            return canEmit;
        }

        //通用发射状态判断
        private bool JudgeCanEmit()
        {
            timer += Time.deltaTime;

            //根据等待时间判断可不可以发射，这是决定气泡产生速度
            if (timer >= 1.5f && !canEmit)
            {

                //随机0-3.5秒，随机应该生成不同的气泡
                if (!isWaitRandomTime)
                {
                    // A random delay of up to maxWaitTime is drawn once per wait and measured in
                    // real time; isWaitRandomTime stops later frames from drawing again. For
                    // example, the 1.5 s threshold plus a draw of 2.0 lets the bubble move about
                    // 3.5 s after timer started.
                    float tempTime = Random.Range(0f, maxWaitTime);
                    waitEmitTimer = Time.realtimeSinceStartup + tempTime;
                    isWaitRandomTime = true;
                }

                //未到等待时间
                if (Time.realtimeSinceStartup < waitEmitTimer)
                    return false;
                //到达等待时间
                canEmit = true;
                isWaitRandomTime = false;
                timer = 0f;
            }
            // canEmit stays true until OnLoad clears it, so after the first release every frame
            // returns true.
            if (!canEmit)
                return false;
            return true;
        }
        //判断是否可以离开液面
        private bool CanLeaveSurfaceJudge()
        {

            // A roll above 2 happens about two times in three and returns false, so the method
            // returns true about one time in three.
            if (Random.Range(0f, 6f) > 2)
                //留在表面
                return false;
            return true;
        }
        /// <summary>
        /// 销毁重置判断
        /// </summary>
        private void DestroyParticleJudge()
        {
            // When the owner has not set isDestroy, the bubble is recycled in place from originPos
            // instead of being removed.
            if (!sys.isDestroy)
            {
                OnLoad();
            }
            else
                sys.DestroyParticle(this);
        }
    }
}

/*
 * Controls one ParticleSystem in a lab scene, either on Unity's own clock or on a virtual clock
 * owned by the running-state control resolved from the dependency container. Init must run first.
 * It caches the system, registers VirtualUpdate with that clock, and scales the object by the
 * global "SuoFangBiLi" setting, then follows later changes through a listener. In virtual mode,
 * Play and Stop only raise or lower PlayFlag or reset the simulation, and VirtualUpdate advances
 * the system by each step it is given; otherwise they call the system directly.
 */
namespace VLabGeneralAbility {
using Autofac;
using RalvoRo.LabFramework;
using UnityEngine;

/// <summary>
/// 粒子控制
/// </summary>
public class ParticleSystemController : MonoBehaviour {
    private float _ScaleValue = 1;
    public float ScaleValue {
        get { return _ScaleValue; }
        set { _ScaleValue = value; }
    }
    /// <summary>
    /// 是否使用虚拟时间。虚拟时间随实验暂停而暂停，随实验播放加速而加速。
    /// </summary>
    private bool _useVirtualTime = false;
    public bool UseVirtualTime {
        get { return _useVirtualTime; }
        set { _useVirtualTime = value; }
    }
    private bool _playFlag = false;
    public bool PlayFlag {
        get { return _playFlag; }
        set { _playFlag = value; }
    }
    ParticleSystem m_particleSystem;
    IRunningStateControl runningStateControl;
    public void Init(GameObject particleObj) {
        m_particleSystem = particleObj.GetComponent<ParticleSystem>();

        TimeRunningDelegate timeRunDele = new TimeRunningDelegate(VirtualUpdate);
        runningStateControl = Autofac.DependencyInjection.Container.Resolve<IRunningStateControl>();
        runningStateControl.RegisterUpdateFunc(timeRunDele);

        IGlobalSetting setting = Autofac.DependencyInjection.Container.Resolve<IGlobalSetting>();
        // The unboxing cast needs the setting to hold a boxed float; any other stored type throws
        // InvalidCastException.
        ScaleValue = (float)setting.GetValue("SuoFangBiLi");
        GetScale();

        // The original scale is captured before scaling so that each later change multiplies this
        // base rather than the current value. A base of (1,1,1) with 2 gives (2,2,2), and a later
        // 0.5 gives (0.5,0.5,0.5), not (1,1,1).
        _Parscale = m_particleSystem.transform.localScale;

        m_particleSystem.transform.localScale = _Parscale * ScaleValue;
    }

    Vector3 _Parscale; // 记录原始scale，用于scale变化时，进行计算

    void OnDestroy()
    {
        // The settings keep their listener, which skips a destroyed particle system.
        if (runningStateControl != null)
            runningStateControl.RemoveUpdateFunc(VirtualUpdate);
    }

    void GetScale()
    {
        IGlobalSetting setting = Autofac.DependencyInjection.Container.Resolve<IGlobalSetting>();
        setting.AddListener("SuoFangBiLi", SZDXSystemSettingListener);
    }
    void SZDXSystemSettingListener(object obj)
    {
        float o = (float)obj;
        // The new value is applied only while the system is alive, so a change that arrives after
        // it is destroyed leaves ScaleValue untouched as well.
        if (m_particleSystem)
        {
            ScaleValue = o;
            m_particleSystem.transform.localScale = _Parscale * ScaleValue;
        }
    }

    #region  Update

    /// <summary>
    /// 设置是否循环播放粒子
    /// </summary>
    public void SetLoop(bool isLoop)
    {
        if (m_particleSystem)
        {
            m_particleSystem.loop = isLoop;
        }
    }

    /// <summary>
    /// 设置是否一开始就开始自动播放
    /// </summary>
    public void SetPlayOnAwake(bool isPlayOnAwake)
    {
        if (m_particleSystem)
        {
            m_particleSystem.playOnAwake = isPlayOnAwake;
        }
    }
    /// <summary>
    /// 获取暂停标志
    /// </summary>
    public bool GetIsPaused()
    {
        return m_particleSystem ? m_particleSystem.isPaused : false;
    }

    /// <summary>
    /// 获取播放标志
    /// </summary>
    public bool GetIsPlaying()
    {
        return m_particleSystem ? m_particleSystem.isPlaying : false;
    }

    /// <summary>
    /// 获取停止标志
    /// </summary>
    public bool GetIsStopped()
    {
        return m_particleSystem ? m_particleSystem.isStopped : false;
    }

    /// <summary>
    /// 设定粒子颜色
    /// </summary>
    public void SetStartColor(Color color)
    {
        if (m_particleSystem)
        {
            m_particleSystem.startColor = color;
        }
    }

    /// <summary>
    /// 设定粒子大小
    /// </summary>
    public void SetStartSize(float size)
    {
        if (m_particleSystem)
        {
            // The system is stopped and played again around the size change, so it emits
            // afterwards even if it was not playing before.
            m_particleSystem.Stop();
            m_particleSystem.startSize = size;
            m_particleSystem.Play();
        }
    }

    /// <summary>
    /// 设定粒子的隐藏与否
    /// </summary>
    public void SetParticleActive(bool isActive)
    {
        if (m_particleSystem)
        {
            m_particleSystem.gameObject.SetActive(isActive);
        }
    }

    /// <summary>
    /// 设定粒子存在的时间
    /// </summary>
    public void SetStartLiftTime(float time)
    {
        if (m_particleSystem)
        {
            ParticleSystem.MainModule main = m_particleSystem.main;
            main.startLifetime = time;
        }
    }

    /// <summary>
    /// 设定粒子暂停
    /// </summary>
    public void Pause()
    {
        if (m_particleSystem)
        {
            m_particleSystem.Pause();
        }
    }

    /// <summary>
    /// 设定粒子停止
    /// </summary>
    public void Stop()
    {
        if (m_particleSystem)
        {
            PlayFlag = false;
            // On Unity's clock the system is stopped and its live particles are cleared. In
            // virtual mode, Simulate with restart set to true rewinds it to time zero instead.
            if (!UseVirtualTime)
            {
                m_particleSystem.Stop();
                m_particleSystem.Clear();
            }
            else
            {
                m_particleSystem.Simulate(0, true, true);
            }
        }
    }

    /// <summary>
    /// 设定粒子播放
    /// </summary>
    public void Play()
    {
        if (m_particleSystem)
        {
            PlayFlag = true;
            // In virtual mode nothing starts here; the raised flag lets VirtualUpdate step the
            // system on the next tick.
            if (!UseVirtualTime)
            {
                m_particleSystem.Play();
            }
        }
    }

    /// <summary>
    /// Runs only while virtual time is on and the flag is raised. The step is the deltaTime passed
    /// in by the running-state control.
    /// </summary>
    public void VirtualUpdate(float deltaTime)
    {
        if (UseVirtualTime && PlayFlag)
        {
            // Passing false for restart keeps the time already simulated, so each call adds its
            // step to the elapsed time.
            m_particleSystem.Simulate(deltaTime, true, false);
        }
    }

    /// <summary>
    /// Switching modes does not touch PlayFlag or the system's state, so a system started on one
    /// clock keeps its flag when moved to the other.
    /// </summary>
    public void SetUseVirtualtime(bool value)
    {
        UseVirtualTime = value;
    }
    #endregion
}
}

/*
 * Wraps one ParticleSystem taken from the object given to Init, letting callers change its start
 * colour and size and show or hide it. Every method checks the cached system first, so calls made
 * before Init, or after the system is destroyed, do nothing.
 */
namespace VLabGeneralAbility {

using UnityEngine;
using VLab;

/// <summary>
/// 仿真实验中旋转照亮的粒子控制
/// </summary>
public class LightParticleController : MonoBehaviour
{
    ParticleSystem m_particleSystem;

    public void Init(GameObject lightEffect)
    {
        m_particleSystem = lightEffect.GetComponent<ParticleSystem>();
    }

    public void ChangeParticleColor(Color color)
    {
        if(m_particleSystem)
        {
            m_particleSystem.startColor = color;
        }
    }

    public void ChangeParticleSize(float size)
    {
        if(m_particleSystem)
        {
            m_particleSystem.Stop();
            m_particleSystem.startSize = size;
            m_particleSystem.Play();
        }
    }

    public void SetParticleActive(bool isActive)
    {
        if (m_particleSystem)
        {
            m_particleSystem.gameObject.SetActive(isActive);
        }
    }
}

}

// Stand-in for BallAutoMove, the wave-source driver that ships with the "Interactive Water 3D" asset: it bobs
// its object up and down about where it started, M_VelocityY times a second.
using UnityEngine;

public class BallAutoMove : MonoBehaviour
{
    /// <summary>Bobs a second; the lab sets it from the source's frequency.</summary>
    public float M_VelocityY = 1f;

    /// <summary>Half the height of the bob, in local units.</summary>
    [SerializeField]
    float m_Amplitude = 0.005f;

    float m_BaseY;
    float m_Phase;

    void Start()
    {
        m_BaseY = transform.localPosition.y;
    }

    /// <summary>local y = start + amplitude·sin(phase), the phase advancing 2π·M_VelocityY a second.</summary>
    void Update()
    {
        m_Phase = (m_Phase + 2f * Mathf.PI * M_VelocityY * Time.deltaTime) % (2f * Mathf.PI);
        Vector3 p = transform.localPosition;
        transform.localPosition = new Vector3(p.x, m_BaseY + m_Amplitude * Mathf.Sin(m_Phase), p.z);
    }
}

/*
 * Stores when a water particle started and how long it lasts; ExpiredTime is their sum.
 */
using DG.Tweening;
using LiquidVolumeFX;
using UnityEngine;

namespace VLabGeneralAbility
{
public class WaterParticle : MonoBehaviour
{
    public float startTime;
    public float duration;

    public float ExpiredTime
    {
        get { return startTime + duration; }
    }
}
}

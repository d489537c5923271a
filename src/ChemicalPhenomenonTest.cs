/*
 * Test driver that creates a phenomenon of the inspector-chosen type in Start and exposes public
 * methods that each wrap one string into a single-entry dictionary for UpdateParams. EmitQiPao
 * also sends the emitter's world position.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VLabGeneralAbility
{
public class ChemicalPhenomenonTest : MonoBehaviour
{
    public int type = 1;


    //----------------粒子
    ChemicalPhenomenon cp;

    public Transform emitorTrans;
    public void Start()
    {
        // Every other method uses cp, so they work only after Start has run.
        cp = Singleton<ChemicalPhenomenonManager>.Instance.CreateComponent(gameObject, type);

        // Type 5 receives a FloatageBlock parameter as soon as it is created.
        if (5 == type)
        {
            Debug.Log("!!!! ChemicalPhenomenonTest  5");
            Dictionary<string, string> paramData = new Dictionary<string, string>()
            {
                {"FloatageBlock", "Block"}
            };

            cp.UpdateParams(paramData);
        }

    }

    public void ParticleSizeScaleParams(string desc)
    {
        Dictionary<string, string> paramData = new Dictionary<string, string>()
        {
            {"ParticleSizeScaleParams", desc}
        };
        cp.UpdateParams(paramData);
    }

    public void ParticleEmitRateParams(string desc)
    {
        Dictionary<string, string> paramData = new Dictionary<string, string>()
        {
            {"ParticleEmitRateParams", desc}
        };
        cp.UpdateParams(paramData);
    }

    public void ParticleLifeTimeParams(string desc)
    {
        Dictionary<string, string> paramData = new Dictionary<string, string>()
        {
            {"ParticleLifeTimeParams", desc}
        };
        cp.UpdateParams(paramData);
    }

    public void SmokeAmount(string desc)
    {
        Dictionary<string, string> paramData = new Dictionary<string, string>()
        {
            {"SmokeAmountParams", desc}
        };
        cp.UpdateParams(paramData);
    }

    public void StartColor(string desc)
    {
        Dictionary<string, string> paramData = new Dictionary<string, string>()
        {
            {"ParticleColorParams", desc}
        };
        cp.UpdateParams(paramData);
    }

    /// <summary>
    /// The key must match the spelling passed to AddParam, as in ChemicalPhenomenon_Custom;
    /// UpdateParams ignores keys with no registered handler.
    /// </summary>
    public void CustomResourse(string desc)
    {
        Dictionary<string, string> paramData = new Dictionary<string, string>()
        {
            {"CustomResouceParams", desc}
        };
        cp.UpdateParams(paramData);
    }

    public void CustomSoundResourse(string desc)
    {
        Dictionary<string, string> paramData = new Dictionary<string, string>()
        {
            {"CustomSoundResouceParams", desc}
        };
        cp.UpdateParams(paramData);
    }

    public void SoundVolumeParams(string desc)
    {
        Dictionary<string, string> paramData = new Dictionary<string, string>()
        {
            {"SoundVolumeParams", desc}
        };
        cp.UpdateParams(paramData);
    }

    //------------------------------------------气泡
    public void EmitQiPao()
    {
        Debug.Log("EmitQiPao");
        Vector3 pos = emitorTrans.position;
        // All four entries travel in one dictionary, so the QiPaoEmitParams handler can read the
        // coordinates from the dictionary passed to Process.
        Dictionary<string, string> paramData = new Dictionary<string, string>()
        {
            {"QiPaoEmitParams", "1"},//系数
            {"positionX", pos.x.ToString()},//发射点世界位置
            {"positionY", pos.y.ToString()},//发射点世界位置
            {"positionZ", pos.z.ToString()}//发射点世界位置
        };
        cp.UpdateParams(paramData);
    }


}
}

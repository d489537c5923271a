/*
 * Swaps one generated effect object on each ChangePhenomenon event. InitParams subscribes the
 * handler, OnChangePhenomenon replaces the current instance with the resource named by the event
 * argument, and OnDestroy removes whatever instance is current.
 */
using UnityEngine;
using UnityEngine.Events;
using Fenmo.WPFLib;
using VLabFramework;

namespace VLabGeneralAbility
{
    /// <summary>
    /// 化学现象-雾
    /// </summary>

    class ChemicalPhenomenon_Fog : ChemicalPhenomenon
    {
        GameObject psGo;
        protected override bool InitParams()
        {
            _event.RegisterEvent("ChangePhenomenon", OnChangePhenomenon);
            AddParam("FogParams", gameObject);
            return true;
        }
        public void OnChangePhenomenon(object desc)
        {
            // Only one instance exists at a time, and the old one is destroyed at once, before its
            // replacement is generated.
            if (psGo != null)
            {
                GameObject.DestroyImmediate(psGo);
            }
            psGo = GenerateResource((string)desc);
            // "Fog" is a particle effect that is started. Any other name is treated as a gas whose
            // Gas component, if present, gets fixed starting values.
            switch ((string)desc)
            {
                case "Fog":
                    psGo.GetComponent<ParticleSystem>().Play();
                    break;
                default:
                    Gas.Gas gas = psGo.GetComponent<Gas.Gas>();
                    if (gas != null)
                    {
                        gas.gaodu = 1f;
                        gas.Top = 0f;
                        gas.Speed = 0.05f;
                    }
                    break;
            }
        }
        public override void OnDestroy()
        {
            base.OnDestroy();
            if (psGo)
            {
                Destroy(psGo);
            }
        }
    }
}

/*
 * Smoke phenomenon that registers amount and colour handlers. Each ChangePhenomenon event replaces
 * the particle object with the prefab named by the event data, copies this object's layer to it
 * and starts its ParticleSystem.
 */
using UnityEngine;

namespace VLabGeneralAbility
{
    class ChemicalPhenomenon_YanWu : ChemicalPhenomenon
    {
        private GameObject psGo;
        protected override bool InitParams()
        {
            _event.RegisterEvent("ChangePhenomenon", OnChangePhenomenon);

            AddParam("SmokeAmountParams");
            AddParam("ParticleColorParams");

            return true;
        }

        public void OnChangePhenomenon(object desc)
        {
            if (psGo != null)
            {
                // DestroyImmediate removes the old object at once, before the replacement is
                // created.
                GameObject.DestroyImmediate(psGo);
            }

            psGo = GenerateResource((string)desc);
            if (psGo != null)
            {
                psGo.layer = gameObject.layer;
                psGo.GetComponent<ParticleSystem>().Play();
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            if (psGo)
            {
                GameObject.Destroy(psGo);
            }
        }
    }
}

/*
 * Spawns the FaGuang resource, starts its particle system and registers a particle size scale
 * parameter. Setup fails when the resource is missing, and the spawned object is destroyed along
 * with this phenomenon.
 */
using UnityEngine;

namespace VLabGeneralAbility
{
    class ChemicalPhenomenon_FaGuang : ChemicalPhenomenon
    {
        GameObject psGo;
        protected override bool InitParams()
        {
            psGo = GenerateResource("FaGuang");
            if (!psGo)
            {
                return false;
            }
            psGo.GetComponent<ParticleSystem>().Play();
            AddParam("ParticleSizeScaleParams", null);

            return true;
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

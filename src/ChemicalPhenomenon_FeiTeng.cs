/*
 * Spawns the FeiTeng resource and registers a particle size scale parameter, failing setup if the
 * resource is missing. The spawned object is destroyed along with this phenomenon.
 */
using UnityEngine;

namespace VLabGeneralAbility
{
    class ChemicalPhenomenon_FeiTeng : ChemicalPhenomenon
    {

        GameObject psGo;
        protected override bool InitParams()
        {
            psGo = GenerateResource("FeiTeng");
            if (!psGo)
            {
                return false;
            }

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

/*
 * Ensures a looping AudioSource on this object and registers the custom sound and volume parameter
 * names without values, then reports success.
 */
using UnityEngine;

namespace VLabGeneralAbility
{
    class ChemicalPhenomenon_CustomSound : ChemicalPhenomenon
    {
        protected override bool InitParams()
        {
            var audio = gameObject.GetOrAddComponent<AudioSource>();
            audio.loop = true;

            AddParam("CustomSoundResouceParams", null);
            AddParam("SoundVolumeParams", null);

            return true;
        }
    }
}

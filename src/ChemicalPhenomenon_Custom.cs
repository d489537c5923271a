/*
 * Phenomenon whose only handler, CustomResouceParams, is attached to its own GameObject.
 */
using UnityEngine;

namespace VLabGeneralAbility
{
    class ChemicalPhenomenon_Custom : ChemicalPhenomenon
    {
        protected override bool InitParams()
        {
            AddParam("CustomResouceParams");
            return true;
        }
    }
}

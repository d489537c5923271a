/*
 * Flame phenomenon that registers scale and change handlers on its own object. Each
 * ChangePhenomenon event destroys the current flame object and instantiates a new one.
 */
using UnityEngine;

namespace VLabGeneralAbility
{
    class ChemicalPhenomenon_HuoYan : ChemicalPhenomenon
    {
        public GameObject huoGo = null;

        protected override bool InitParams()
        {
            _event.RegisterEvent("ChangePhenomenon", OnChangePhenomenon);

            //前门火焰大小取决于整体的 大小
            AddParam("HuoYanScaleParams", this.gameObject);
            AddParam("HuoYanChangeParams", this.gameObject);

            return true;
        }

        public void OnChangePhenomenon(object desc)
        {
            if (huoGo != null)
            {
                GameObject.DestroyObject(huoGo);
            }

            // The event data must be a string prefab name; a failed load leaves huoGo null.
            huoGo = GenerateResource((string)desc);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            if (huoGo != null)
            {
                GameObject.DestroyObject(huoGo);
            }
        }
    }
}

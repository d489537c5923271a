/*
 * Moves this object with a liquid surface. A WaterLevelMoveEffectEx is added at setup and bound to
 * the liquid when a LiquidVolume event arrives. Each position it reports is applied in LateUpdate,
 * after the frame's regular updates.
 */
using UnityEngine;

namespace VLabGeneralAbility
{
    class ChemicalPhenomenon_Movement : ChemicalPhenomenon
    {
        WaterLevelMoveEffectEx moveEffect;
        /// <summary>
        /// Stays null until the effect first reports a position, so the object does not move before
        /// then.
        /// </summary>
        Vector3? movePos;
        protected override bool InitParams()
        {
            moveEffect =  gameObject.AddComponent<WaterLevelMoveEffectEx>();

            _event.RegisterEvent("LiquidVolume", (obj) =>
            {
                var lq = obj as LiquidVolumeFX.LiquidVolume;
                if (null == lq)
                {
                    Debug.LogWarning("ChemicalPhenomenon_Movement, ContainerLiquidVolume event, null = lq");
                    return;
                }

                moveEffect.liquid = lq;
                moveEffect.Build();
            });

            moveEffect.onChangePos.AddListener((pos) =>
            {
                movePos = pos;
            });

            return true;
        }


        private void LateUpdate()
        {
            if (movePos.HasValue)
            {
                transform.position = movePos.Value;
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            GameObject.Destroy(moveEffect);
        }
    }
}

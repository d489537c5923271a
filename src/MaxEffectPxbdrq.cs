/*
 * Value type recording two leap indices, an id and two quantities, where -1 marks an unset index
 * or id.
 */
namespace VLabGeneralAbility
{
    public struct MaxEffectPxbdrq
    {
        public int jdjLeapIndex;
        public int id;
        public int pxbdrqLeapIndex;

        // 平行板电容器上ctc的电荷量
        public float voltage;
        // 静电计上ctc的电荷量
        public float chargeQuantity;

        /// <summary>
        /// The defaults match Reset only when this constructor is called with at least one
        /// argument; plain new MaxEffectPxbdrq() yields all zeros instead.
        /// </summary>
        public MaxEffectPxbdrq(int jdjLeapIndex = -1, int id = -1, int pxbdrqLeapIndex = -1, float chargeQuantity = 0, float voltage = 0)
        {
            this = default(MaxEffectPxbdrq);
            this.jdjLeapIndex = jdjLeapIndex;
            this.id = id;
            this.pxbdrqLeapIndex = pxbdrqLeapIndex;
            this.chargeQuantity = chargeQuantity;
            this.voltage = voltage;
        }

        public void Reset()
        {
            jdjLeapIndex = -1;
            id = -1;
            pxbdrqLeapIndex = -1;
            chargeQuantity = 0;
            voltage = 0;
        }
    }
}

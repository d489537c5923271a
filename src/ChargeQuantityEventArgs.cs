/*
 * Holds one charge value per CTC, in the owner's list order.
 */
using System;

namespace VLabGeneralAbility
{
    public class ChargeQuantityEventArgs : EventArgs
    {
        public float[] chargeQuantities;
    }
}

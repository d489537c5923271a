/*
 * Pairs a source ChargeTriggerComponent with a list of interaction items.
 */
using System.Collections.Generic;

namespace VLabGeneralAbility
{
    public class TriggerableInteractionInfo
    {
        public ChargeTriggerComponent srcCharge;
        public List<TriggerableInteractionItem> chargeItems;
    }
}

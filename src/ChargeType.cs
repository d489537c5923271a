namespace VLabGeneralAbility
{
    /// <summary>
    /// Which charge a contact area may hold. The numbers are the sign of the charge that rubbing gives,
    /// since ChargeTriggerComponent.OnRub multiplies the rub amount by (int)chargeType.
    /// </summary>
    public enum ChargeType
    {
        Negative = -1,
        PositiveAndNegative = 0,
        Positive = 1,
    }
}

namespace VLabGeneralAbility
{
    /// <summary>
    /// An electrostatic (静电) lab component. BaseChargeComponent implements it; its public members in the
    /// "JingDianComponent" region are the component's surface, and nothing calls through the interface.
    /// </summary>
    public interface JingDianComponent
    {
    }
}

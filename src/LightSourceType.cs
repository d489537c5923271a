namespace VLabGeneralAbility
{
    /// <summary>How a lamp's light reaches the light meter.</summary>
    public enum LightSourceType
    {
        PointLight,
        SpotLight,
        DirectionLight,
    }
}

namespace VLabGeneralAbility
{
    /// <summary>Picks objects with a ray. RaycastInspection implements it; nothing calls through the interface.</summary>
    public interface IRaycastInspectionInterface
    {
    }
}

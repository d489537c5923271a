namespace VLabGeneralAbility
{
    /// <summary>A line drawn through points. LineRenderComp implements it; nothing calls through the interface.</summary>
    public interface ILineRenderComp
    {
    }
}

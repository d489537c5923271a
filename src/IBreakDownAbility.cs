namespace VLabGeneralAbility
{
    /// <summary>Whether a circuit part works or has broken down.</summary>
    public enum BreakDownState
    {
        Normal,
        BreakDown
    }

    /// <summary>Told the new state when a part breaks down or is repaired.</summary>
    public delegate void OnBreakDownChangedDelegate(BreakDownState state);

    /// <summary>A part that can break down. BreakDownAbility implements it; nothing calls through the interface.</summary>
    public interface IBreakDownAbility
    {
    }
}

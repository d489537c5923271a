namespace VLabGeneralAbility
{
    /// <summary>
    /// States of the lab's run clock; a new clock is in Start, and Pause stops its updates.
    /// </summary>
    public enum RunningState
    {
        Start,
        Pause,
        Edit,
        Simulation,
        RUNNING_STATE_SUSPENDED,
    }
}

namespace VlabMechanicEngine
{
    /// <summary>
    /// The mechanic engine's names for the same run states, so that both name one type.
    /// </summary>
    public static class RunningState
    {
        public const VLabGeneralAbility.RunningState Edit = VLabGeneralAbility.RunningState.Edit;
        public const VLabGeneralAbility.RunningState Simulation = VLabGeneralAbility.RunningState.Simulation;
    }
}

using UnityEngine.Events;

namespace VLabGeneralAbility
{
    /// <summary>
    /// Called once per lab update with the frame's delta time.
    /// </summary>
    public delegate void TimeRunningDelegate(float deltaTime);

    /// <summary>
    /// The lab's virtual run clock: its state, its speed, and the functions it updates.
    /// </summary>
    public interface IRunningStateControl
    {
        RunningState RunState { get; set; }
        int SpeedRate { get; set; }
        void AddListenerOnChangeRunState(UnityAction<int> listener);
        void RemoveListenerOnChangeRunState(UnityAction<int> listener);
        void AddListenerOnChangeSpeedRate(UnityAction<int> listener);
        void RemoveListenerOnChangeSpeedRate(UnityAction<int> listener);
        void RegisterUpdateFunc(TimeRunningDelegate func);
        void RemoveUpdateFunc(TimeRunningDelegate func);
    }
}

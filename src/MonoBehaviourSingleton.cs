namespace VLabGeneralAbility
{
    /// <summary>
    /// The one component of type T in the scene, found or created on first use, as MonoSingleton does.
    /// </summary>
    public abstract class MonoBehaviourSingleton<T> : MonoSingleton<T> where T : MonoBehaviourSingleton<T>
    {
    }
}

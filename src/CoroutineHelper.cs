namespace VLabGeneralAbility
{
    /// <summary>A scene object that runs coroutines for classes that are not components.</summary>
    public class CoroutineHelper : MonoSingleton<CoroutineHelper>
    {
    }
}

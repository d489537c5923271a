namespace VLabGeneralAbility
{
    /// <summary>
    /// A lab part that the user turns through the SR input (InteractiveRotate).
    /// </summary>
    public interface IInteractiveRotate
    {
    }
}

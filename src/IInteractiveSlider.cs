namespace VLabGeneralAbility
{
    /// <summary>
    /// A lab part that the user slides through the SR input (InteractiveSlider).
    /// </summary>
    public interface IInteractiveSlider
    {
    }
}

namespace VLabGeneralAbility
{
    /// <summary>
    /// The ring that shows how far a part is turned (CircleRotateDisplay).
    /// </summary>
    public interface ICircleRotateDisplay
    {
    }
}

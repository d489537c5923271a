namespace VLabGeneralAbility
{
    /// <summary>
    /// The pop-up slider that turns a part (ScrollBarRotateDisPlay).
    /// </summary>
    public interface IScrollBarRotateDisPlay
    {
    }
}

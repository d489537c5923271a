namespace VLabGeneralAbility
{
    /// <summary>
    /// The pop-up slider that moves a sliding part (ScrollBarSliderDisPlay).
    /// </summary>
    public interface IScrollBarSliderDisPlay
    {
    }
}

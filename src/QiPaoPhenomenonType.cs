namespace VLabGeneralAbility
{
    /// <summary>
    /// How a bubble system makes its bubbles: emitted one by one, clinging to a solid's surface, or
    /// boiling up from the bottom.
    /// </summary>
    public enum QiPaoPhenomenonType
    {
        Normal,
        Surface,
        Feiteng,
    }
}

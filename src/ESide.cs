namespace VLabGeneralAbility
{
    /// <summary>
    /// The face of an object a contact area acts on; areas on different faces never share charge.
    /// </summary>
    public enum ESide
    {
        OutSide,
        InSide,
    }
}

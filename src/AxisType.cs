namespace VLabGeneralAbility.Constant
{
    /// <summary>
    /// An object's own axis: X right, Y up, Z forward.
    /// </summary>
    public enum AxisType
    {
        X,
        Y,
        Z,
    }
}

namespace VLabGeneralAbility.Constant
{
    /// <summary>
    /// Kind of a MaterialNode: terminal post, wire end or glass.
    /// </summary>
    public enum MaterialType
    {
        None,
        JieXianZhu,
        DaoXianTou,
        Glass,
    }
}

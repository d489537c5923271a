namespace VLabGeneralAbility
{
    /// <summary>Where a powder heap lies: in a dish (FenDui) or on a spatula (YaoChi).</summary>
    public enum PowderHeapperType
    {
        FenDui,
        YaoChi,
    }
}

namespace VLabGeneralAbility
{
    /// <summary>
    /// Material of a charge component: a conductor passes charge on through what it touches, a
    /// nonconductor keeps it.
    /// </summary>
    public enum EObjectMaterial
    {
        Conductor,
        Nonconductor,
    }
}

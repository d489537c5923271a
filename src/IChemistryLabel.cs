namespace VLabGeneralAbility
{
    /// <summary>
    /// A chemical bottle label. ChemistryLabel implements it; nothing calls through the interface.
    /// </summary>
    public interface IChemistryLabel
    {
    }
}

namespace VLabGeneralAbility
{
    /// <summary>Reads the sound rows of a phenomenon from the sound database.</summary>
    public interface IChemicalPhenomenonSoundDataRead
    {
        ChemicalSoundData[] GetSoundData(string soundname, string typename);
    }

    /// <summary>Writes a phenomenon's sound row to the sound database.</summary>
    public interface IChemicalPhenomenonSoundDataSave
    {
        void WriteChemicalSoundData(ChemicalSoundData soundData, string ResID, string typename);
    }
}

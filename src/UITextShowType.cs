namespace VLabGeneralAbility
{
    /// <summary>
    /// What a slider readout shows: 0 an angle, 1 a percent, 2 a calibration (resistance).
    /// </summary>
    public enum UITextShowType
    {
        Angle,
        Percent,
        Calibration,
    }
}

namespace VLabGeneralAbility.PhoneScreenComp
{
    /// <summary>How a ClickSwitch reacts: toggles on press, is on while held, or toggles on a full click.</summary>
    public enum ClickSwitchType
    {
        NormalSwitch,
        HoldSwitch,
        ClickSwitch,
    }
}

namespace VLabGeneralAbility
{
    /// <summary>
    /// What a terminal post shows about a wire end: nothing, that it can be linked (hover), the snap
    /// region (guide), just linked, has wires, being unlinked, or that it cannot be linked.
    /// </summary>
    public enum LeapFeedbackState
    {
        None,
        CanLink,
        GuideLink,
        JustLink,
        HaveLink,
        RemoveLink,
        CanNotLink,
    }

    /// <summary>How a terminal post looks: plain, or with a crocodile clip (Eyujia).</summary>
    public enum LeapShowState
    {
        Normal = 0,
        Eyujia = 1,
    }
}

namespace VLabGeneralAbility
{
    /// <summary>Highlights a lab object. Highlighter implements it; nothing calls through the interface.</summary>
    public interface IHighlighter
    {
    }
}

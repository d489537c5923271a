// Stand-in for UnityEngine.UI.Text: a graphic that keeps the string it shows.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
    }
}

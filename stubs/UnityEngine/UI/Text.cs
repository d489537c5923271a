// Stand-in for UnityEngine.UI.Text: the string it shows reads back (the stand-in lays out no glyphs).
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
    }
}

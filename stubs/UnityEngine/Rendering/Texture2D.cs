// Stand-in for UnityEngine.Texture2D: an image asset, loaded blank through Resources or a bundle. No pixels are kept.
namespace UnityEngine
{
    public class Texture2D : Texture
    {
        Texture2D()
        {
        }
    }
}

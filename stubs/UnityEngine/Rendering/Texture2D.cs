// Stand-in for UnityEngine.Texture2D: an image asset, loaded blank through Resources or a bundle, or made blank
// at a size. No pixels are kept.
namespace UnityEngine
{
    public class Texture2D : Texture
    {
        Texture2D()
        {
        }

        public Texture2D(int width, int height)
        {
        }
    }
}

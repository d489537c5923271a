// Stand-in for UnityEngine.Sprite: a blank 2D image asset; an Image keeps the one it shows.
namespace UnityEngine
{
    public class Sprite : Object
    {
    }
}

// Stand-in for the third-party gas effect component (namespace Gas): a gas that rises to a height. It
// keeps its settings; nothing is drawn.
namespace Gas
{
    public class Gas : UnityEngine.MonoBehaviour
    {
        /// <summary>The height the gas rises to.</summary>
        public float gaodu;
        /// <summary>How far the gas has reached the top, 0 to 1.</summary>
        public float Top;
        /// <summary>How fast the gas rises.</summary>
        public float Speed;
    }
}

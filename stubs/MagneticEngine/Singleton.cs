// Stand-in for the lab maker's magnetic field engine (VLMagneticEngine): its singleton base.
namespace VLMagneticEngine.Common
{
    /// <summary>One instance of T, made on first use.</summary>
    public class Singleton<T> where T : class, new()
    {
        static T s_Instance;

        public static T Instance => s_Instance ?? (s_Instance = new T());
    }
}

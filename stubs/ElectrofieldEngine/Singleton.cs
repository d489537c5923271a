// Stand-in for the lab maker's electric field engine (Nd.Vlab.ElectrofieldEngine): its singleton base.
namespace Nd.Vlab.ElectrofieldEngine
{
    /// <summary>One instance of T, made on first use.</summary>
    public class Singleton<T> where T : class, new()
    {
        static T s_Instance;

        public static T Instance => s_Instance ?? (s_Instance = new T());
    }
}

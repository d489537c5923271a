// Stand-in for the third-party LiquidVolumeFX liquid component; its members come with their callers.
namespace LiquidVolumeFX
{
    public class LiquidVolume : UnityEngine.MonoBehaviour
    {
    }
}

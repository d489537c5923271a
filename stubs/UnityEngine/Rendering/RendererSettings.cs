// Stand-in for the UnityEngine.Rendering enums that renderers take: probe usage and shadow casting.
namespace UnityEngine.Rendering
{
    public enum ReflectionProbeUsage
    {
        Off = 0,
        BlendProbes = 1,
    }

    public enum LightProbeUsage
    {
        Off = 0,
        BlendProbes = 1,
    }

    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1,
    }
}

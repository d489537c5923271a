// Stand-in for the UnityEngine.Rendering enums that renderers and materials take: probe usage, shadow
// casting, blending and culling.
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

    public enum BlendMode
    {
        Zero = 0,
        One = 1,
        SrcAlpha = 5,
        OneMinusSrcAlpha = 10,
    }

    public enum CullMode
    {
        Off = 0,
        Front = 1,
        Back = 2,
    }
}

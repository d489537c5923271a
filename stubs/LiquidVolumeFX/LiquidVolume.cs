// Stand-in for the third-party LiquidVolumeFX liquid component. It draws nothing: it keeps its settings,
// works out where its liquid surface is from the level and the container's bounds, and where the liquid
// spills over the container's opening.
using UnityEngine;

namespace LiquidVolumeFX
{
    public enum TOPOLOGY
    {
        Sphere,
        Cylinder,
        Cube,
        Irregular,
    }

    public enum DETAIL
    {
        Simple,
        Default,
        Reflections,
    }

    public class LiquidVolume : MonoBehaviour
    {
        public TOPOLOGY topology { get; set; }
        public DETAIL detail { get; set; }
        public float level { get; set; } = 0.5f;
        public Color liquidColor1 { get; set; } = new Color(1f, 1f, 1f, 1f);
        public float liquidScale1 { get; set; } = 1f;
        public Color liquidColor2 { get; set; } = new Color(1f, 1f, 1f, 1f);
        public float liquidScale2 { get; set; } = 1f;
        public float alpha { get; set; } = 1f;
        public Color emissionColor { get; set; }
        public bool ditherShadows { get; set; }
        public float emissionBrightness { get; set; }
        public float murkiness { get; set; }
        public float turbulence1 { get; set; }
        public float turbulence2 { get; set; }
        public float frecuency { get; set; } = 1f;
        public float speed { get; set; } = 1f;
        public Color foamColor { get; set; } = new Color(1f, 1f, 1f, 1f);
        public float foamScale { get; set; } = 1f;
        public float foamThickness { get; set; }
        public float foamDensity { get; set; }
        public float foamWeight { get; set; }
        public float foamTurbulence { get; set; }
        public bool foamVisibleFromBottom { get; set; }
        public bool smokeEnabled { get; set; }
        public Color smokeColor { get; set; }
        public float smokeScale { get; set; } = 1f;
        public float smokeBaseObscurance { get; set; }
        public float smokeSpeed { get; set; }
        public float upperLimit { get; set; } = 1f;
        public Color flaskTint { get; set; } = new Color(1f, 1f, 1f, 1f);
        public float flaskThickness { get; set; }
        public float flaskGlossinessExternal { get; set; }
        public float flaskGlossinessInternal { get; set; }
        public bool scatteringEnabled { get; set; }
        public int scatteringPower { get; set; }
        public float scatteringAmount { get; set; }
        public bool refractionBlur { get; set; }
        public float blurIntensity { get; set; }
        public int liquidRaySteps { get; set; }
        public int foamRaySteps { get; set; }
        public int smokeRaySteps { get; set; }
        public float bumpDistortionScale { get; set; }
        public Vector2 bumpDistortionOffset { get; set; }
        public Vector2 textureScale { get; set; } = new Vector2(1f, 1f);
        public Vector2 textureOffset { get; set; }
        public float distortionAmount { get; set; }
        public bool depthAware { get; set; }
        public bool depthAwareCustomPass { get; set; }
        public float doubleSidedBias { get; set; }
        public float rotationLevelBias { get; set; }
        public bool ignoreGravity { get; set; }
        public bool reactToForces { get; set; }
        public float textureAlpha { get; set; } = 1f;
        public Vector3 extentsScale { get; set; } = Vector3.one;
        public int noiseVariation { get; set; }
        public float physicsMass { get; set; } = 1f;
        public float physicsAngularDamp { get; set; }
        public float deepObscurance { get; set; }
        public float sparklingIntensity { get; set; }
        public float sparklingAmount { get; set; }
        public bool allowViewFromInside { get; set; }
        public bool debugSpillPoint { get; set; }
        public int renderQueue { get; set; }

        /// <summary>The world height of the liquid surface: the level's share of the container's world bounds.</summary>
        public float liquidSurfaceYPosition
        {
            get
            {
                Renderer r = GetComponent<Renderer>();
                if (r == null) return transform.position.y;
                Bounds b = r.bounds;
                return b.min.y + b.size.y * level;
            }
        }

        public bool GetSpillPoint(ref Vector3 spillPosition, float apertureStart = 1f)
        {
            float spillAmount = 0f;
            return GetSpillPoint(ref spillPosition, ref spillAmount, apertureStart);
        }

        /// <summary>
        /// The lowest world point of the opening, the mesh's vertices at or above apertureStart of its
        /// height, if the liquid surface is above it; spillAmount is the liquid's height above that
        /// point as a share of the container's height.
        /// </summary>
        public bool GetSpillPoint(ref Vector3 spillPosition, ref float spillAmount, float apertureStart = 1f)
        {
            Mesh mesh = GetComponent<MeshFilter>()?.sharedMesh;
            if (mesh == null || mesh.vertexCount == 0) return false;
            Bounds local = mesh.bounds;
            float rim = local.min.y + local.size.y * apertureStart - 1e-5f, lowest = float.PositiveInfinity;
            foreach (Vector3 v in mesh.vertices)
            {
                Vector3 world = transform.TransformPoint(v);
                if (v.y >= rim && world.y < lowest)
                {
                    lowest = world.y;
                    spillPosition = world;
                }
            }
            float surface = liquidSurfaceYPosition, height = GetComponent<Renderer>()?.bounds.size.y ?? 0f;
            if (float.IsInfinity(lowest) || surface <= lowest) return false;
            spillAmount = height > 0f ? Mathf.Clamp01((surface - lowest) / height) : 0f;
            return true;
        }
    }
}

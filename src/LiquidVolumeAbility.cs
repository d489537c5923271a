using UnityEngine;
using LiquidVolumeFX;




namespace VLabGeneralAbility
{
    /// <summary>
    /// Plain pass-through to LiquidVolume; Init must run before any member, as liq is otherwise
    /// null.
    /// </summary>
    public class LiquidVolumeAbility : MonoBehaviour
    {
        private LiquidVolume liq;

        public void Init()
        {
            liq = gameObject.GetComponent<LiquidVolume>();
            if (liq == null) {
                liq = gameObject.AddComponent<LiquidVolume>();
                // 2009 sits in the Geometry range, unlike the 2999 used by LiquidDataAdaptation.
                liq.renderQueue = 2009;
            }
        }

        public bool GetSpillPoint(ref Vector3 spillPosition, float apertureStart = 1f)
        {
            return liq.GetSpillPoint(ref spillPosition, apertureStart);
        }

        public bool GetSpillPoint(ref Vector3 spillPosition, ref float spillAmount, float apertureStart = 1f)
        {
            return liq.GetSpillPoint(ref spillPosition, ref spillAmount, apertureStart);
        }

        public void SetEnabled(bool isAction)
        {
            liq.enabled = isAction;
        }

        /// <summary>
        /// Exposed as int; the int is cast to the enum without a range check.
        /// </summary>
        public int topology { get { return (int)liq.topology; } set { liq.topology = (TOPOLOGY)value; } }	// Defines the overal topology shape for the liquid volume

        /// <summary>
        /// Exposed as int; the int is cast to the DETAIL enum without a range check.
        /// </summary>
        public int detail { get { return (int)liq.detail; } set { liq.detail = (DETAIL)value; } }	// Quality of mesh as well as ray-marching processes

        public float level { get { return liq.level; } set { liq.level = value; } }	// The level (altitude) of the liquid. 0 means empty, 1 means full container.

        public Color liquidColor1 { get { return liq.liquidColor1; } set { liq.liquidColor1 = value; } } // The color of the liquid. It's a composite of two colors (bottom and top). The alpha channel control the cutoff point of both colors.

        public float liquidScale1 { get { return liq.liquidScale1; } set { liq.liquidScale1 = value; } } // Scale of first liquid's noise

        public Color liquidColor2 { get { return liq.liquidColor2; } set { liq.liquidColor2 = value; } } // The color of the liquid. It's a composite of two colors (bottom and top). The alpha channel control the cutoff point of both colors.

        public float liquidScale2 { get { return liq.liquidScale2; } set { liq.liquidScale2 = value; } } // Scale of second liquid's noise (adds more detail to first color)

        public float alpha { get { return liq.alpha; } set { liq.alpha = value; } } // Controls the alpha of the liquid

        public Color emissionColor { get { return liq.emissionColor; } set { liq.emissionColor = value; } } // Makes the liquid glow

        public bool ditherShadows { get { return liq.ditherShadows; } set { liq.ditherShadows = value; } } // Scale dither pattern when light reaches liquid surface (simulates light scattering)

        /// <summary>
        /// Write-only: there is no getter.
        /// </summary>
        public float emissionBrightness { set { liq.emissionBrightness = value; } } // Makes the liquid glow

        public float murkiness { get { return liq.murkiness; } set { liq.murkiness = value; } } // Controls the murkiness of the liquid (softens noise to simulate impurities)

        public float turbulence1 { get { return liq.turbulence1; } set { liq.turbulence1 = value; } } // Second set of noise (can be combined with turbulence2) to vary liquid aspect

        public float turbulence2 { get { return liq.turbulence2; } set { liq.turbulence2 = value; } } // Third set of noise (can be combined with turbulence1) to vary liquid aspect

        public float frecuency { get { return liq.frecuency; } set { liq.frecuency = value; } } // Controls the movement speed of the turbulence noise

        public float speed { get { return liq.speed; } set { liq.speed = value; } } // The texture scroll speed for both turbulence 1 and turbulence 2

        public Color foamColor { get { return liq.foamColor; } set { liq.foamColor = value; } } // Tint for the foam mesh

        public float foamScale { get { return liq.foamScale; } set { liq.foamScale = value; } } // Scale for the near and far foam texture

        public float foamThickness { get { return liq.foamThickness; } set { liq.foamThickness = value; } } // Increases visibility of foam (to be used when the container and the liquid color is similar or the former uses transparency)

        public float foamDensity { get { return liq.foamDensity; } set { liq.foamDensity = value; } } // Controls how "dense" the foam will be (no alpha blending)

        public float foamWeight { get { return liq.foamWeight; } set { liq.foamWeight = value; } } // Controls how fast the foam settles back into the liquid

        public float foamTurbulence { get { return liq.foamTurbulence; } set { liq.foamTurbulence = value; } } // Changes the appearance of the foam mesh

        public bool foamVisibleFromBottom { get { return liq.foamVisibleFromBottom; } set { liq.foamVisibleFromBottom = value; } } // Foam visible from below liquid

        public bool smokeEnabled { get { return liq.smokeEnabled; } set { liq.smokeEnabled = value; } } // Adds smoke to the top of the volume

        public Color smokeColor { get { return liq.smokeColor; } set { liq.smokeColor = value; } } // Color of the smoke

        public float smokeScale { get { return liq.smokeScale; } set { liq.smokeScale = value; } } // Scale of smoke's noise

        public float smokeBaseObscurance { get { return liq.smokeBaseObscurance; } set { liq.smokeBaseObscurance = value; } } // Minimum obscurance effect that will be available at the base of the smoke mesh

        public float smokeSpeed { get { return liq.smokeSpeed; } set { liq.smokeSpeed = value; } } // The smoke scrolling speed

        public float upperLimit { get { return liq.upperLimit; } set { liq.upperLimit = value; } } // Max heigth of smoke (and cutoff point for foam and liquid)

        public Color flaskTint { get { return liq.flaskTint; } set { liq.flaskTint = value; } }  // Tint and transparency of container

        public float flaskThickness { get { return liq.flaskThickness; } set { liq.flaskThickness = value; } } // The apparent thickness of the container while oberved from outside

        public float flaskGlossinessExternal { get { return liq.flaskGlossinessExternal; } set { liq.flaskGlossinessExternal = value; } } // External face glossiness

        public float flaskGlossinessInternal { get { return liq.flaskGlossinessInternal; } set { liq.flaskGlossinessInternal = value; } } // Internal face glossiness

        public bool scatteringEnabled { get { return liq.scatteringEnabled; } set { liq.scatteringEnabled = value; } } // Controls whether scattering effect is rendered

        public int scatteringPower { get { return liq.scatteringPower; } set { liq.scatteringPower = value; } } // Uniform for the scattering effect

        public float scatteringAmount { get { return liq.scatteringAmount; } set { liq.scatteringAmount = value; } } // Amount of scattering shone through the external face of the container (flask)

        public bool refractionBlur { get { return liq.refractionBlur; } set { liq.refractionBlur = value; } } // Adds blur effect to container glass based on thickness

        public float blurIntensity { get { return liq.blurIntensity; } set { liq.blurIntensity = value; } } // Maximum amount of blur (when glass is the thickest)

        public int liquidRaySteps { get { return liq.liquidRaySteps; } set { liq.liquidRaySteps = value; } } // Controls how high for 3D appearance of liquid surface

        public int foamRaySteps { get { return liq.foamRaySteps; } set { liq.foamRaySteps = value; } } // Controls how high for 3D appearance of foam mesh

        public int smokeRaySteps { get { return liq.smokeRaySteps; } set { liq.smokeRaySteps = value; } } // Controls how high for 3D appearance of smoke mesh

        public float bumpDistortionScale { get { return liq.bumpDistortionScale; } set { liq.bumpDistortionScale = value; } } // Scale factor of the distort effect

        public Vector2 bumpDistortionOffset { get { return liq.bumpDistortionOffset; } set { liq.bumpDistortionOffset = value; } } // The offset of the distort effect

        public Vector2 textureScale { get { return liq.textureScale; } set { liq.textureScale = value; } } // Scale of overlay texture (it's a polygon overlay on the container)

        public Vector2 textureOffset { get { return liq.textureOffset; } set { liq.textureOffset = value; } } // Offset of the overlay texture on the container (looks like texture 'floats' on top of glass)

        public float distortionAmount { get { return liq.distortionAmount; } set { liq.distortionAmount = value; } } // Amount of distortion on texture overlay

        public bool depthAware { get { return liq.depthAware; } set { liq.depthAware = value; } } // If enabled, liquid appearance will change when camera reaches near plane (camera is inside container)

        public bool depthAwareCustomPass { get { return liq.depthAwareCustomPass; } set { liq.depthAwareCustomPass = value; } } // Enable when camera links = None

        public float doubleSidedBias { get { return liq.doubleSidedBias; } set { liq.doubleSidedBias = value; } } // Used when liquid is for double-sided mesh (mesh like a plane)

        public float rotationLevelBias { get { return liq.rotationLevelBias; } set { liq.rotationLevelBias = value; } } // Lowers the liquid level when the object is tilted more than 30 degrees.

        public bool ignoreGravity { get { return liq.ignoreGravity; } set { liq.ignoreGravity = value; } } // Should the emulated water fight against gravity?

        public bool reactToForces { get { return liq.reactToForces; } set { liq.reactToForces = value; } } // Should the emulated water react to forces added to the container?

        public float textureAlpha { get { return liq.textureAlpha; } set { liq.textureAlpha = value; } } // Amount of alpha cutoff for texture overlay

        public Vector3 extentsScale { get { return liq.extentsScale; } set { liq.extentsScale = value; } } // Usually you don't need to edit this or figure out what's this for, this correctly for meshes have different dimesions than y = 2, x = 2, z = 2

        public int noiseVariation { get { return liq.noiseVariation; } set { liq.noiseVariation = value; } } // Changes the interpretation of noise (sample for values). 

        public float physicsMass { get { return liq.physicsMass; } set { liq.physicsMass = value; } }  //Changes the mass of the liquid

        public float physicsAngularDamp { get { return liq.physicsAngularDamp; } set { liq.physicsAngularDamp = value; } }  //Changes the angular damp

        /// <summary>
        /// Write-only, like emissionBrightness and the sparkling settings.
        /// </summary>
        public float deepObscurance { set { liq.deepObscurance = value; } }  // Obscurance of deep-water

        public float sparklingIntensity { set { liq.sparklingIntensity = value; } }  // Intensity of the sparkling effect

        public float sparklingAmount { set { liq.sparklingAmount = value; } }  // Amount of sparkles

        public bool allowViewFromInside  { get { return liq.allowViewFromInside; } set { liq.allowViewFromInside = value; } } // Unless true, the container will block inner view of the liquid, very useful for islands and similar objects.

        public bool debugSpillPoint  { get { return liq.debugSpillPoint; } set { liq.debugSpillPoint = value; } }

        public int renderQueue { get { return liq.renderQueue; } set { liq.renderQueue = value; } } // Rendering layer, for example for Oculus you need to set this to 4000.
    }
}

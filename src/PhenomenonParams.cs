using System.Collections.Generic;
using UnityEngine;

namespace VLabGeneralAbility.Phenomenon
{
    /// <summary>
    /// One named parameter of a chemical phenomenon. It acts on the GameObject it was made for, gets
    /// each value sent under its name through Check and then Process (with all the values sent at the
    /// same time, for companion keys), and releases what it made in OnDestroy.
    /// </summary>
    public abstract class Params
    {
        protected readonly GameObject go;
        protected readonly string paramName;
        protected ChemicalPhenomenon owner;

        protected Params(GameObject go, string paramName)
        {
            this.go = go;
            this.paramName = paramName;
        }

        public virtual void Init(ChemicalPhenomenon owner)
        {
            this.owner = owner;
        }

        public virtual bool Check(string value)
        {
            return !string.IsNullOrEmpty(value);
        }

        public abstract void Process(string value, Dictionary<string, string> allParams);

        public virtual void OnDestroy()
        {
        }

        /// <summary>The particle systems under the object now, since effects are swapped in later.</summary>
        protected ParticleSystem[] Systems()
        {
            return go.GetComponentsInChildren<ParticleSystem>(true);
        }
    }

    /// <summary>A parameter whose value must be a number.</summary>
    public abstract class NumberParams : Params
    {
        protected NumberParams(GameObject go, string paramName) : base(go, paramName)
        {
        }

        public override bool Check(string value)
        {
            float number;
            return float.TryParse(value, out number);
        }
    }

    /// <summary>A number applied to every particle system under the object.</summary>
    public abstract class ParticleParams : Params
    {
        private readonly Dictionary<ParticleSystem, float> authoredSizes = new Dictionary<ParticleSystem, float>();
        private readonly Dictionary<ParticleSystem, float> authoredRates = new Dictionary<ParticleSystem, float>();

        protected ParticleParams(GameObject go, string paramName) : base(go, paramName)
        {
        }

        public override bool Check(string value)
        {
            float number;
            return TryValue(value, out number);
        }

        public override void Process(string value, Dictionary<string, string> allParams)
        {
            float number;
            TryValue(value, out number);
            foreach (ParticleSystem ps in Systems())
            {
                Apply(ps, number);
            }
        }

        protected virtual bool TryValue(string value, out float number)
        {
            return float.TryParse(value, out number);
        }

        protected abstract void Apply(ParticleSystem ps, float value);

        /// <summary>Sets the start size to the size the system had when first seen, times the factor.</summary>
        protected void ScaleSize(ParticleSystem ps, float factor)
        {
            var main = ps.main;
            float authored;
            if (!authoredSizes.TryGetValue(ps, out authored))
            {
                authored = authoredSizes[ps] = main.startSize.constant;
            }
            main.startSize = authored * factor;
        }

        /// <summary>Sets the emission rate to the rate the system had when first seen, times the factor.</summary>
        protected void ScaleEmission(ParticleSystem ps, float factor)
        {
            var emission = ps.emission;
            float authored;
            if (!authoredRates.TryGetValue(ps, out authored))
            {
                authored = authoredRates[ps] = emission.rateOverTime.constant;
            }
            emission.rateOverTime = authored * factor;
        }
    }

    /// <summary>Scales the particles' start size.</summary>
    public class ParticleSizeScaleParams : ParticleParams
    {
        public ParticleSizeScaleParams(GameObject go, string paramName) : base(go, paramName)
        {
        }

        protected override void Apply(ParticleSystem ps, float value)
        {
            ScaleSize(ps, value);
        }
    }

    /// <summary>Sets the particles emitted per second.</summary>
    public class ParticleEmitRateParams : ParticleParams
    {
        public ParticleEmitRateParams(GameObject go, string paramName) : base(go, paramName)
        {
        }

        protected override void Apply(ParticleSystem ps, float value)
        {
            var emission = ps.emission;
            emission.rateOverTime = value;
        }
    }

    /// <summary>Sets the particles' lifetime in seconds.</summary>
    public class ParticleLifeTimeParams : ParticleParams
    {
        public ParticleLifeTimeParams(GameObject go, string paramName) : base(go, paramName)
        {
        }

        protected override void Apply(ParticleSystem ps, float value)
        {
            var main = ps.main;
            main.startLifetime = value;
        }
    }

    /// <summary>How thick a fog is: a factor on the fog's emission.</summary>
    public class FogParams : ParticleParams
    {
        public FogParams(GameObject go, string paramName) : base(go, paramName)
        {
        }

        protected override void Apply(ParticleSystem ps, float value)
        {
            ScaleEmission(ps, value);
        }
    }

    /// <summary>How much smoke: a preset ("small", "middle", "big") that is a factor on the emission.</summary>
    public class SmokeAmountParams : ParticleParams
    {
        public SmokeAmountParams(GameObject go, string paramName) : base(go, paramName)
        {
        }

        protected override bool TryValue(string value, out float number)
        {
            var manager = Singleton<ChemicalPhenomenonManager>.Instance;
            bool known = manager.HasParamValue(paramName, value);
            number = known ? manager.GetParamValue<float>(paramName, value) : 0f;
            return known;
        }

        protected override void Apply(ParticleSystem ps, float value)
        {
            ScaleEmission(ps, value);
        }
    }

    /// <summary>The particles' colour: a preset ("tint", "deep") of the two colours the start colour lies between.</summary>
    public class ParticleColorParams : Params
    {
        public ParticleColorParams(GameObject go, string paramName) : base(go, paramName)
        {
        }

        public override bool Check(string value)
        {
            return Singleton<ChemicalPhenomenonManager>.Instance.HasParamValue(paramName, value);
        }

        public override void Process(string value, Dictionary<string, string> allParams)
        {
            var colors = Singleton<ChemicalPhenomenonManager>.Instance.GetParamValue<Color[]>(paramName, value);
            foreach (ParticleSystem ps in Systems())
            {
                var main = ps.main;
                main.startColor = new ParticleSystem.MinMaxGradient(colors[0], colors[1]);
            }
        }
    }

    /// <summary>Shows the phenomenon's prefab of the given name under the object, in place of the last one.</summary>
    public class CustomResouceParams : Params
    {
        private GameObject instance;

        public CustomResouceParams(GameObject go, string paramName) : base(go, paramName)
        {
        }

        public override void Process(string value, Dictionary<string, string> allParams)
        {
            GameObject prefab = ChemicalPhenomenon.LoadPrefabInRes(value);
            if (prefab == null)
            {
                Debug.LogWarning(paramName + " no found the prefab " + value);
                return;
            }
            OnDestroy();
            instance = Object.Instantiate(prefab, go.transform);
        }

        public override void OnDestroy()
        {
            if (instance != null)
            {
                Object.Destroy(instance);
                instance = null;
            }
        }
    }

    /// <summary>A block floating with the object: the block prefab of the given name.</summary>
    public class FlotageBlockParams : CustomResouceParams
    {
        public FlotageBlockParams(GameObject go, string paramName) : base(go, paramName)
        {
        }
    }

    /// <summary>Plays the phenomenon's sound of the given name on the object's AudioSource.</summary>
    public class CustomSoundResouceParams : Params
    {
        public CustomSoundResouceParams(GameObject go, string paramName) : base(go, paramName)
        {
        }

        public override void Process(string value, Dictionary<string, string> allParams)
        {
            AudioClip clip = ChemicalPhenomenon.LoadSoundInRes(value);
            if (clip == null)
            {
                Debug.LogWarning(paramName + " no found the sound " + value);
                return;
            }
            AudioSource audio = go.GetOrAddComponent<AudioSource>();
            audio.clip = clip;
            audio.Play();
        }
    }

    /// <summary>The volume, 0 to 1, of the object's AudioSource.</summary>
    public class SoundVolumeParams : NumberParams
    {
        public SoundVolumeParams(GameObject go, string paramName) : base(go, paramName)
        {
        }

        public override void Process(string value, Dictionary<string, string> allParams)
        {
            go.GetOrAddComponent<AudioSource>().volume = Mathf.Clamp01(float.Parse(value));
        }
    }

    /// <summary>
    /// Emits bubbles at a world point: the value is a factor on the emission (0 stops it) and the keys
    /// "positionX", "positionY" and "positionZ" sent with it give the point.
    /// </summary>
    public class QiPaoEmitParams : ParticleParams
    {
        public QiPaoEmitParams(GameObject go, string paramName) : base(go, paramName)
        {
        }

        public override void Process(string value, Dictionary<string, string> allParams)
        {
            string x, y, z;
            if (allParams.TryGetValue("positionX", out x) && allParams.TryGetValue("positionY", out y) && allParams.TryGetValue("positionZ", out z))
            {
                go.transform.position = new Vector3(float.Parse(x), float.Parse(y), float.Parse(z));
            }
            base.Process(value, allParams);
        }

        protected override void Apply(ParticleSystem ps, float value)
        {
            ScaleEmission(ps, value);
            if (value > 0)
            {
                ps.Play();
            }
            else
            {
                ps.Stop();
            }
        }
    }

    /// <summary>The flame's size: a uniform scale of the current flame.</summary>
    public class HuoYanScaleParams : NumberParams
    {
        public HuoYanScaleParams(GameObject go, string paramName) : base(go, paramName)
        {
        }

        public override void Process(string value, Dictionary<string, string> allParams)
        {
            var huoYan = owner as ChemicalPhenomenon_HuoYan;
            if (huoYan != null && huoYan.huoGo != null)
            {
                huoYan.huoGo.transform.localScale = Vector3.one * float.Parse(value);
            }
        }
    }

    /// <summary>Swaps the flame for the flame prefab of the given name.</summary>
    public class HuoYanChangeParams : Params
    {
        public HuoYanChangeParams(GameObject go, string paramName) : base(go, paramName)
        {
        }

        public override void Process(string value, Dictionary<string, string> allParams)
        {
            owner.EmitEvent("ChangePhenomenon", value);
        }
    }

    /// <summary>How many 3D bubbles: "Strong"/"Much", "Middle", "Little"/"Week" or a number.</summary>
    public class QiPao3D_EmitParams : Params
    {
        public QiPao3D_EmitParams(GameObject go, string paramName) : base(go, paramName)
        {
        }

        public override void Process(string value, Dictionary<string, string> allParams)
        {
            ((ChemicalPhenomenon_QiPao3D)owner).SetQiPaoCounts(value);
        }
    }

    /// <summary>The 3D bubbles' starting speed.</summary>
    public class QiPao3D_SpeedParams : NumberParams
    {
        public QiPao3D_SpeedParams(GameObject go, string paramName) : base(go, paramName)
        {
        }

        public override void Process(string value, Dictionary<string, string> allParams)
        {
            ((ChemicalPhenomenon_QiPao3D)owner).SetSpeed(float.Parse(value));
        }
    }

    /// <summary>The oil layer's strength, 0 to 1.</summary>
    public class OilYeDi_EmitParams : NumberParams
    {
        public OilYeDi_EmitParams(GameObject go, string paramName) : base(go, paramName)
        {
        }

        public override void Process(string value, Dictionary<string, string> allParams)
        {
            ((ChemicalPhenomenon_OilYeDi)owner).SetPowerValue(float.Parse(value));
        }
    }
}

/*
 * Maps integer phenomenon codes to component classes and parameter names to Params classes, and
 * builds instances of them on demand. It also keeps a table of named preset values for some
 * parameters. The constructor groups that table by parameter name into paramValuesMap, which
 * GetParamValues, HasParamValue and both GetParamValue overloads read. CreateComponent adds the
 * mapped component to a GameObject and calls its Init, removing the component again if Init
 * reports failure. CreateParam builds the mapped Params type by reflection, passing the GameObject
 * and the parameter name to its constructor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using VLabGeneralAbility.Phenomenon;

namespace VLabGeneralAbility
{
    public class ChemicalPhenomenonManager : Singleton<ChemicalPhenomenonManager>
    {
        /// <summary>
        /// Keys are the codes that IsSupportType and CreateComponent accept; the order in the
        /// initializer does not matter. The collection initializer calls Add, so a repeated code
        /// would throw when the class is first used.
        /// </summary>
        public static readonly Dictionary<int, Type> typeProcessorMap = new Dictionary<int, Type>
        {
            {1, typeof(ChemicalPhenomenon_QiPao)},
            {2, typeof(ChemicalPhenomenon_YanWu)},
            {3, typeof(ChemicalPhenomenon_HuoYan)},
            {4, typeof(ChemicalPhenomenon_FaGuang)},
            {5, typeof(ChemicalPhenomenon_Movement)},
            {6, typeof(ChemicalPhenomenon_FeiTeng)},
            {7, typeof(ChemicalPhenomenon_QiPao3D)},
            {8, typeof(ChemicalPhenomenon_XuZhuangWu)},
            {9, typeof(ChemicalPhenomenon_Fog)},
            {98, typeof(ChemicalPhenomenon_CustomSound)},
            {99, typeof(ChemicalPhenomenon_Custom)},
            {10, typeof(ChemicalPhenomenon_OilYeDi)},
        };

        /// <summary>
        /// Keys are the strings CreateParam accepts, and they need not equal the type name:
        /// "FloatageBlock" builds a FlotageBlockParams.
        /// </summary>
        public static readonly Dictionary<string, Type> paramsProcessorMap = new Dictionary<string, Type>
        {
            {"ParticleSizeScaleParams", typeof(ParticleSizeScaleParams)},
            {"ParticleEmitRateParams", typeof(ParticleEmitRateParams)},
            {"ParticleLifeTimeParams", typeof(ParticleLifeTimeParams)},
            {"SmokeAmountParams", typeof(SmokeAmountParams)},
            {"ParticleColorParams", typeof(ParticleColorParams)},
            {"CustomResouceParams", typeof(CustomResouceParams)},
            {"FloatageBlock", typeof(FlotageBlockParams)},
            {"FogParams", typeof(FogParams)},
            {"CustomSoundResouceParams", typeof(CustomSoundResouceParams)},
            {"SoundVolumeParams", typeof(SoundVolumeParams)},
            {"QiPaoEmitParams", typeof(QiPaoEmitParams)},
            {"HuoYanScaleParams", typeof(HuoYanScaleParams)},
            {"HuoYanChangeParams", typeof(HuoYanChangeParams)},
            {"QiPao3D_EmitParams", typeof(QiPao3D_EmitParams)},
            {"QiPao3D_SpeedParams", typeof(QiPao3D_SpeedParams)},
            {"OilYeDi_EmitParams", typeof(OilYeDi_EmitParams)},
        };
        /// <summary>
        /// One named preset for a parameter. Value is typed as object so each parameter can hold
        /// its own kind of value: a float for SmokeAmountParams, a Color[] for ParticleColorParams.
        /// </summary>
        public struct ParamsModel
        {
            public string paramName;
            public string paramDesc;
            public object value;
        }

        /// <summary>
        /// Several entries may share a paramName, and lookups return them in list order. For
        /// example, "SmokeAmountParams" gets three presets: small = 1, middle = 2 and big = 4.
        /// </summary>
        public static readonly List<ParamsModel> paramConfig = new List<ParamsModel>
        {
            new ParamsModel{paramName = "SmokeAmountParams", paramDesc = "small", value = 1f},
            new ParamsModel{paramName = "SmokeAmountParams", paramDesc = "middle", value = 2f},
            new ParamsModel{paramName = "SmokeAmountParams", paramDesc = "big", value = 4f},
            new ParamsModel{paramName = "ParticleColorParams", paramDesc = "tint", value = new Color[]{new Color(1f,1f,1f), new Color(1f,1f,1f)}},
            new ParamsModel{paramName = "ParticleColorParams", paramDesc = "deep", value = new Color[]{new Color(1f,1f,1f), new Color(0f,0f,0f)}},
        };

        private Dictionary<string, List<ParamsModel>> paramValuesMap = new Dictionary<string, List<ParamsModel>>();

        /// <summary>
        /// Every new instance rebuilds its map from the static paramConfig list.
        /// </summary>
        public ChemicalPhenomenonManager()
        {
            foreach (var item in paramConfig)
            {
                // The first entry seen for a name creates its list, and later entries with that
                // name append to it.
                if (!paramValuesMap.ContainsKey(item.paramName))
                    paramValuesMap[item.paramName] = new List<ParamsModel>();
                paramValuesMap[item.paramName].Add(item);
            }
        }

        public bool IsSupportType(int type)
        {
            return typeProcessorMap.ContainsKey(type);
        }

        public ChemicalPhenomenon CreateComponent(GameObject go, int type)
        {
            // Unknown codes return null without touching the GameObject.
            if (!typeProcessorMap.ContainsKey(type))
                return null;
            var phenomenon = go.AddComponent(typeProcessorMap[type]) as ChemicalPhenomenon;
            // Init gets the same code used for the lookup. On failure the half-built component is
            // destroyed, so callers see only a null result.
            if(!phenomenon.Init(type))
            {
                UnityEngine.Object.Destroy(phenomenon);
                Debug.LogWarning("CreatePhenomenon fail, type = " + type);
                return null;
            }
            return phenomenon;
        }

        public Params CreateParam(GameObject go, string paramsName)
        {
            if (!paramsProcessorMap.ContainsKey(paramsName))
                return null;
            // The mapped type needs a constructor taking (GameObject, string); if it has none,
            // Activator throws MissingMethodException. The string passed is the map key, for
            // example "FloatageBlock", not the type name.
            return Activator.CreateInstance(paramsProcessorMap[paramsName], go, paramsName) as Params;
        }

        /// <summary>
        /// Returns a new array on each call, or null when the name has no presets. For example,
        /// "ParticleEmitRateParams" has no presets.
        /// </summary>
        public ParamsModel[] GetParamValues(string paramName)
        {
            if (paramValuesMap.ContainsKey(paramName))
                return paramValuesMap[paramName].ToArray();
            return null;
        }

        public bool HasParamValue(string paramName, string desc)
        {
            var values = GetParamValues(paramName);
            if (values == null)
                return false;
            for (int i = 0; i < values.Length; ++i)
            {
                // The string comparison is ordinal and case-sensitive, and the first matching
                // preset wins.
                if (values[i].paramDesc == desc)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the first preset value whose description matches, or null when either the name
        /// or the description is unknown.
        /// </summary>
        public object GetParamValue(string paramName, string paramDesc)
        {
            var values = GetParamValues(paramName);
            if (values == null)
                return null;
            for (int i = 0; i < values.Length; ++i)
            {
                if (values[i].paramDesc == paramDesc)
                    return values[i].value;
            }
            return null;
        }

        public T GetParamValue<T>(string paramName, string paramDesc)
        {
            // The cast unboxes exactly, so GetParamValue<float>("SmokeAmountParams", "big") yields
            // 4f, but asking for a double would throw. A miss returns null, and casting null to a
            // value type throws NullReferenceException.
            return (T)GetParamValue(paramName, paramDesc);
        }
    }
}

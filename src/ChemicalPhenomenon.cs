/*
 * Base component for a chemical phenomenon attached to a GameObject. Init stores the type and runs
 * the virtual InitParams, in which subclasses call AddParam to register named parameter handlers;
 * it then sets up sound. UpdateParams routes each incoming name and value to its handler, and
 * EmitEvent forwards to the emitter on which subclasses register. The static loaders read prefabs
 * and sounds from the Resources folder or from an asset loader, depending on UseLocalResource.
 * GetPrefabFromDb reads a base64 asset bundle from SQLite through ChemicalPhenomenonDao.
 */
using AssetBundles;
using Autofac;
using Community.CsharpSqlite;
using Community.CsharpSqlite.SQLiteClient;
using RalvoRo;
using RalvoRo.LabFramework;
using System.Collections.Generic;
using System.Data;
using System.IO;
using UnityEngine;

namespace VLabGeneralAbility
{
    public class ChemicalPhenomenon : MonoBehaviour
    {

        /// <summary>
        /// Assigned only after InitParams succeeds, so PlayPhenomenonSound needs a successful Init
        /// first.
        /// </summary>
        private ChemicalPhenomenon_SoundManager _SoundsManager;

        private const string LOCAL_RESOURCE_PATH = "ElementResource/ElementChemicalPhenomenon/Prefabs";
        private const string LOCAL_SOUND_RESOURCE_PATH = "ElementResource/ElementChemicalPhenomenon/Sounds";


        /// <summary>
        /// Filled by AddParam; Dictionary.Add throws if the same parameter name is added twice.
        /// </summary>
        private Dictionary<string, Phenomenon.Params> paramMap = new Dictionary<string, Phenomenon.Params>();
        protected EventEmitter _event = new EventEmitter();

        /// <summary>
        /// Stays -1 until Init is called.
        /// </summary>
        protected int _type = -1;
        public virtual bool Init(int type)
        {
            Debug.Log("ChemicalPhenomenon Init, type = " + type);
            _type = type;

            // InitParams runs before sound setup; if it fails, no sound manager is created and
            // Init returns false.
            if (!InitParams())
            {
                Debug.LogWarning("ChemicalPhenomenon InitParams fail, type = " + type);
                return false;
            }
            _SoundsManager = new ChemicalPhenomenon_SoundManager();
            var sChemicalType = _SoundsManager.GetChemicalType(type);
            _SoundsManager.InitPlaySounds(this.gameObject, sChemicalType);

            return true;
        }
        public void PlayPhenomenonSound()
        {
            _SoundsManager.PlaySound();
        }
        public int GetId()
        {
            return GetInstanceID();
        }

        public int GetPhenomenonType()
        {
            return _type;
        }

        ///<summary>
        ///paramData 传设置的所有参数，即使相同，由参数接收类自己过滤
        ///</summary>
        public void UpdateParams(Dictionary<string, string> paramData)
        {
            // Keys with no registered handler are skipped. The whole dictionary goes to Process,
            // so a handler can read companion keys such as the positionX, positionY and positionZ
            // sent alongside QiPaoEmitParams.
            foreach (var it in paramData)
            {
                if (paramMap.ContainsKey(it.Key))
                {
                    Phenomenon.Params param = paramMap[it.Key];
                    if (param.Check(it.Value))
                    {
                        param.Process(it.Value, paramData);
                    }
                }
            }
        }

        ///<summary>
        ///eventName 事件名称
        ///data 参数，具体根据事件的要求
        ///</summary>
        public void EmitEvent(string eventName, object data)
        {
            _event.EmitEvent(eventName, data);
        }

        public virtual void OnDestroy()
        {
            // Every registered handler gets OnDestroy; subclasses call this base method before
            // releasing their own objects.
            foreach (var it in paramMap)
            {
                it.Value.OnDestroy();
            }
        }





        public bool IsSupportParams(string name)
        {
            return paramMap.ContainsKey(name);
        }

        /// <summary>
        /// The base class registers nothing and reports success; subclasses override it to add
        /// handlers or to fail Init.
        /// </summary>
        protected virtual bool InitParams()
        {
            return true;
        }



        /// <summary>
        /// Instantiates the prefab as an active child of this object; returns null when the prefab
        /// cannot be loaded.
        /// </summary>
        protected GameObject GenerateResource(string prefabName)
        {
            GameObject targetPrefab = LoadPrefabInRes(prefabName);
            if (!targetPrefab)
            {
                Debug.LogWarning("ChemicalPhenomenon Init fail, no found the prefab " + prefabName);
                return null;
            }

            GameObject res = GameObject.Instantiate(targetPrefab, this.transform);
            res.SetActive(true);

            return res;
        }

        /// <summary>
        /// The handler is built by the manager for the given parent, which defaults to this object.
        /// It is initialised with this phenomenon and registered under its name; if the manager
        /// returns null, nothing is registered.
        /// </summary>
        protected void AddParam(string paramName, GameObject parent = null)
        {
            if (!parent)
            {
                parent = this.transform.gameObject;
            }
            Phenomenon.Params param = Singleton<ChemicalPhenomenonManager>.Instance.CreateParam(parent, paramName);
            if (null == param)
            {
                Debug.LogError("ChemicalPhenomenon AddParam fail, paramName = " + paramName);
                return;
            }

            param.Init(this);
            paramMap.Add(paramName, param);
        }


        public static GameObject LoadPrefabInRes(string prefabName)
        {
            // Resolved on each call, so the resource source follows the current UseLocalResource
            // setting.
            bool bUseLocal = DependencyInjection.Container.Resolve<IVLabCommon>().UseLocalResource;
            try
            {
                GameObject result = null;
                if (bUseLocal)
                {
                    string path = LOCAL_RESOURCE_PATH + "/" + prefabName;
                    return Resources.Load(path) as GameObject;
                }
                else
                {
                    result = null;
                    // The loader is disposed after a single load. The asset name passes through
                    // Path.GetFileNameWithoutExtension, so "Fx/Smoke.prefab" becomes "Smoke",
                    // while the local branch uses the name as given.
                    using (var loader = new ElementAssetLoader("ElementChemicalPhenomenon"))
                    {
                        //不能带后缀
                        result = loader.LoadAsset<GameObject>(Path.GetFileNameWithoutExtension(prefabName));
                    }
                }

                return result;

            }
            catch (System.Exception ex)
            {
                // Any failure from either source is logged and returns null, the same result as a
                // missing asset.
                Debug.LogError("LoadPrefabInRes err, msg = " + ex.Message + ", prefabName = " + prefabName + ", bUseLocal = " + bUseLocal.ToString());
                return null;
            }
        }

        /// <summary>
        /// Same flow as LoadPrefabInRes, but it returns an AudioClip and uses the sounds folder for
        /// local loading.
        /// </summary>
        public static AudioClip LoadSoundInRes(string soundName)
        {
            bool bUseLocal = DependencyInjection.Container.Resolve<IVLabCommon>().UseLocalResource;
            try
            {
                AudioClip result = null;
                if (bUseLocal)
                {
                    string path = LOCAL_SOUND_RESOURCE_PATH + "/" + soundName;
                    return Resources.Load(path) as AudioClip;
                }
                else
                {
                    result = null;
                    using (var loader = new ElementAssetLoader("ElementChemicalPhenomenon"))
                    {
                        result = loader.LoadAsset<AudioClip>(Path.GetFileNameWithoutExtension(soundName));
                    }
                }

                return result;

            }
            catch (System.Exception ex)
            {
                Debug.LogError("LoadSoundInRes err, msg = " + ex.Message + ", soundName = " + soundName + ", bUseLocal = " + bUseLocal.ToString());
                return null;
            }
        }

        /// <summary>
        /// Finds the row by name, decodes its strData from base64, loads an AssetBundle from those
        /// bytes and takes the asset with the same name. A missing row or bad data is caught and
        /// logged, and null is returned.
        /// </summary>
        public static GameObject GetPrefabFromDb(string name)
        {
            AssetBundle assetBundle = null;
            GameObject prefab = null;

            try
            {
                using (var dao = new ChemicalPhenomenonDao())
                {
                    var data = dao.FindOne(name);
                    byte[] binaryValue = System.Convert.FromBase64String(data.strData);
                    assetBundle = AssetBundle.LoadFromMemory(binaryValue);
                    if (null != assetBundle)
                    {
                        prefab = assetBundle.LoadAsset<GameObject>(name);
                    }
                }
            }
            catch (System.Exception ex)
            {
                Debug.LogWarning("DatabaseResouceParams:GetPrefab fail, err = " + ex.Message + ", name = " + name);
            }
            finally
            {
                if (null != assetBundle)
                {
                    // Unload(false) frees the bundle but keeps the already loaded prefab alive for
                    // the caller.
                    assetBundle.Unload(false);
                }
            }

            return prefab;
        }
    }

    /// <summary>
    /// Opens the database connection in its constructor and closes it on Dispose, so it is meant to
    /// live inside a using block.
    /// </summary>
    class ChemicalPhenomenonDao : System.IDisposable
    {
        private SqliteConnection connection;

        public ChemicalPhenomenonDao()
        {
            // The database file is read from the DataBase folder under StreamingAssets.
            connection = new SqliteConnection("Version=3;Data Source=file:" + Path.Combine(Application.streamingAssetsPath, "DataBase/tmp111.db"));
            connection.Open();
        }

        public Data FindOne(string name)
        {
            Data data;
            using (SqliteCommand cmd = connection.CreateCommand() as SqliteCommand)
            {
                // The name is bound as a parameter, and limit 1 returns only the first matching
                // row.
                cmd.CommandText = "select name,strdata,data from test where name = @name limit 1";
                var nameParam = cmd.CreateParameter();
                nameParam.ParameterName = "@name";
                nameParam.Value = name;
                cmd.Parameters.Add(nameParam);
                SqliteDataReader reader = cmd.ExecuteReader();
                if (reader.Read())
                {
                    data.name = reader.GetString(0);
                    data.strData = reader.GetString(1);
                    // The cast yields null when the data column does not hold a byte array.
                    data.data = reader.GetValue(2) as byte[];
                }
                else
                {
                    // A missing row raises an exception rather than returning an empty Data;
                    // GetPrefabFromDb catches it.
                    throw new SqliteException("no found data where name = " + name);
                }
            }
            return data;
        }


        /// <summary>
        /// An explicit interface implementation, so it can only be called through IDisposable, as
        /// the using statement does.
        /// </summary>
        void System.IDisposable.Dispose()
        {
            if (connection != null) connection.Dispose();
        }

        /// <summary>
        /// One row of the lookup; GetPrefabFromDb reads only strData.
        /// </summary>
        public struct Data
        {
            public string name;
            public string strData;
            public byte[] data;
        }
    }
}

/*
 * Resolves a sound name to a resource path through the sounds database, loads it as an AudioClip
 * and plays it on an AudioSource of a given GameObject. InitPlaySounds must run first: it finds or
 * adds the AudioSource, then loads the clip. SetSoundRes swaps the clip later, and PlaySound
 * starts playback. Whether loading uses local Resources or a remote asset loader depends on
 * UseLocalResource, resolved from the dependency container on each load.
 */
using NDVLab;
using NDVLab.LabFramework;
using Autofac;
using UnityEngine;
using UnityEngine.UI;
using System.IO;

namespace VLabGeneralAbility
{
public class ChemicalPhenomenon_SoundManager
{

    private ChemicalPhenomenonSoundData SoundDat;

    /// <summary>
    /// Opens the database under streamingAssetsPath/DataBase/sounds.db on first access and reuses
    /// it afterwards.
    /// </summary>
    public ChemicalPhenomenonSoundData SoundsDB
    {
        get
        {
            if (SoundDat == null)
            {
                SoundDat = new ChemicalPhenomenonSoundData(Path.Combine(Application.streamingAssetsPath, "DataBase/sounds.db"));
            }
            return SoundDat;
        }
    }
    AudioClip currentSound;
    AudioSource audioSource;

    public void InitPlaySounds(GameObject owner, string soundname)
    {        
        AudioSource sound = owner.GetComponent<AudioSource>();
        if (sound == null)
        {
            sound = owner.AddComponent<AudioSource>();
        }
        audioSource = sound;
 
        SetSoundRes(soundname);
    }

    /// <summary>
    /// Needs audioSource from InitPlaySounds; if a clip loads before that, Stop dereferences null.
    /// When loading fails, the previous clip stays assigned.
    /// </summary>
    public void SetSoundRes(string soundname)
    {
        AudioClip clip = LoadSoundInRes(soundname);
        if (null == clip)
        {
            Debug.LogWarning("ChemicalPhenomenon_SoundManager SetSoundRes fail, no found the sound " + soundname);
            return;
        }
        // Stop comes first so the old clip does not keep playing after the swap.
        audioSource.Stop();
        audioSource.clip = clip;
        currentSound = clip;

    }

    public void PlaySound()
    {
        if(null == audioSource)
        {
            Debug.LogWarning("ChemicalPhenomenon_SoundManager PlaySound fail, audioSource is null ");
            return;
        }
        audioSource.Play();
    }


    /// <summary>
    /// Scans the public fields of ChemicalPhenomenonType and returns the name of the first field
    /// whose value, printed and parsed as an int, equals type. When no field matches, it logs a
    /// warning and returns null.
    /// </summary>
    public string GetChemicalType(int type)
    {
        var allField = typeof(ChemicalPhenomenonType).GetFields();
        foreach (var item in allField)
        {

            if (item.MemberType == System.Reflection.MemberTypes.Field)
            {
                if (int.Parse(item.GetValue(new object()).ToString()) == type)
                {
                    return item.Name;
                }
            }

        }
        Debug.LogWarning("ChemicalPhenomenon_SoundManager GetChemicalType fail, match name is null ");
        return null;
    }

    public string GetSoundsDB(string soundname, string typename)
    {

        // Queries are made with the sound name as ResID and the given type name.
        ChemicalSoundData[] list = SoundsDB.GetSoundData(soundname,typename);
        
        if (list == null || list.Length == 0)
        {
            // A missing sound is reported by an exception, not by null; LoadSoundInRes catches it.
            throw new InvalidDataException(string.Format("No data found for SoundName {0}", soundname));
        }
        // When several rows match, only the first row's Path is used.
        return list[0].Path;
    }
    //通过名称加载音频资源
    public AudioClip LoadSoundInRes(string soundName)
    {
        // Resolved outside the try, so a container failure propagates to the caller instead of
        // being logged here.
        bool bUseLocal = DependencyInjection.Container.Resolve<IVLabCommon>().UseLocalResource;
        try
        {      
            // The database lookup runs for both branches, so an unknown sound fails even when the
            // remote branch would not use the path.
            string modePath = GetSoundsDB(soundName, "ChemicalPhenomenon");
            AudioClip res = null;

                if (bUseLocal)
                {
                //localpath
                if (modePath.StartsWith("Assets/Resources/"))
                {
                    // Resources.Load expects a path relative to a Resources folder without an
                    // extension. For example, "Assets/Resources/Sounds/boil.wav" becomes
                    // "Sounds/boil". Paths without that prefix are passed unchanged, extension
                    // included.
                    modePath = modePath.Substring("Assets/Resources/".Length);
                    string ext = Path.GetExtension(modePath);
                    if(ext.Length > 0)
                    {
                        modePath = modePath.Substring(0, modePath.Length - ext.Length);
                    }
                }
                return Resources.Load(modePath) as AudioClip;
                }
                else
                {
                //远程加载音频
                res = null;
                using (ElementAssetLoader loader = new ElementAssetLoader("ElementChemicalPhenomenon"))
                {
                   // The remote branch loads by the sound name without its extension, not by the
                   // database path. The using block disposes the loader once the clip is returned.
                   res = loader.LoadAsset<AudioClip>(Path.GetFileNameWithoutExtension(soundName));
                }
                return res ;
                }
        }
        catch (System.Exception e)
        {
            // Any failure, including a missing database row, ends as a logged warning and a null
            // clip, and SetSoundRes then logs its own warning.
            Debug.LogWarning("LoadSoundInRes err, msg = " + e.Message + ", soundName = " + soundName + ", bUseLocal = " + bUseLocal.ToString());
            return null;
        }
    }

}
}

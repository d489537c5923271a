using System.Collections.Generic;
using UnityEngine;
using VLabGeneralAbility;

/// <summary>
/// The lab's sound-effect sources, on one persistent object. PlaySFX reuses a free source of the pool;
/// GetSFXSource hands a source to a caller that keeps it until RemoveSFXSource.
/// </summary>
public class SoundResourcesAPI : MonoSingleton<SoundResourcesAPI>
{
    public List<AudioSource> sfxSources = new List<AudioSource>();

    private readonly HashSet<AudioSource> _kept = new HashSet<AudioSource>();

    public static SoundResourcesAPI GetInstance()
    {
        return Instance;
    }

    public static AudioSource PlaySFX(AudioClip clip, bool loop, float volume)
    {
        SoundResourcesAPI api = GetInstance();
        AudioSource source = api.sfxSources.Find(s => s && !s.isPlaying && !api._kept.Contains(s));
        if (source == null)
        {
            source = api.gameObject.AddComponent<AudioSource>();
            api.sfxSources.Add(source);
        }
        source.clip = clip;
        source.loop = loop;
        source.volume = volume;
        source.Play();
        return source;
    }

    public AudioSource GetSFXSource()
    {
        AudioSource source = gameObject.AddComponent<AudioSource>();
        sfxSources.Add(source);
        _kept.Add(source);
        return source;
    }

    public void RemoveSFXSource(AudioSource source)
    {
        sfxSources.Remove(source);
        _kept.Remove(source);
        Destroy(source);
    }
}

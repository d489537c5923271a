// Stand-in for the third-party sound manager (global namespace): PlaySFX plays a clip on a free audio
// source of its persistent object and returns that source. The third argument is the volume.
using System;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    static SoundManager s_Instance;

    public static AudioSource PlaySFX(AudioClip clip, bool looping, float volume)
    {
        if (!s_Instance)
        {
            var go = new GameObject("SoundManager");
            DontDestroyOnLoad(go);
            s_Instance = go.AddComponent<SoundManager>();
        }
        AudioSource source = Array.Find(s_Instance.GetComponents<AudioSource>(), s => !s.isPlaying) ?? s_Instance.gameObject.AddComponent<AudioSource>();
        source.clip = clip;
        source.loop = looping;
        source.volume = volume;
        source.Play();
        return source;
    }
}

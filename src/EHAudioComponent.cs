/*
 * A simpler player that finds a sound effect by AudioId with a linear scan of its list on every
 * call. It stops whatever is playing, then applies the asset's randomized clip, volume, pitch and
 * loop settings to the required AudioSource.
 */
using System.Collections.Generic;
using UnityEngine;



[RequireComponent(typeof(AudioSource))]
public class EHAudioComponent : MonoBehaviour
{
    private AudioSource audioSource;
    [SerializeField] List<EHAudioSoundFX> SoundFXList;

    private void Awake()
    {
        audioSource = GetComponent<AudioSource>();
    }

    public void PlaySoundFX(string SoundFXId)
    {
        EHAudioSoundFX Clip = GetAudioSoundFX(SoundFXId);
        if (Clip == null)
        {
            Debug.LogWarning("Did not find SoundFX with ID: " + SoundFXId);
            return;
        }

        StopCurrentSoundFX();
        FAudioData AudioData = Clip.GetAudioData();

        audioSource.clip = AudioData.Clip;
        audioSource.volume = AudioData.Volume;
        audioSource.pitch = AudioData.Pitch;
        audioSource.loop = AudioData.IsLooping;
        audioSource.Play();

    }

    public void StopCurrentSoundFX()
    {
        audioSource.Stop();
    }

    private EHAudioSoundFX GetAudioSoundFX(string SoundFxId)
    {
        // Returns the first match, so when ids are duplicated the earliest entry wins.
        foreach (EHAudioSoundFX SoundFX in SoundFXList)
        {
            if (SoundFX.AudioId == SoundFxId)
            {
                return SoundFX;
            }
        }

        return null;
    }
}

/*
 * A sound-effect asset that pairs an id with weighted clip choices and with volume and pitch
 * ranges. GetAudioData draws a fresh random clip, volume and pitch on every call, so repeated
 * plays of the same asset vary.
 */
using System.Collections.Generic;
using UnityEngine;




[CreateAssetMenu(fileName = "AudioFX", menuName = "ScriptableObjects/AudioFX", order = 1)]
public class EHAudioSoundFX : ScriptableObject
{
    /// <summary>
    /// One weighted choice. Frequency is a relative weight, not a percentage, so weights of 100 and
    /// 300 give a 1-in-4 and 3-in-4 split.
    /// </summary>
    [System.Serializable]
    private class EHAudioClipFrequency
    {
        public AudioClip Clip;
        public ushort Frequency = 100;
    }


    // The speciifer ID that used to play a sound.
    [SerializeField] string audioId;

    [SerializeField] private List<EHAudioSoundFX.EHAudioClipFrequency> AudioClipList;


    [SerializeField][Range(0.0f, 1.0f)] float MinVolume = 1.0f;
    [SerializeField][Range(0.0f, 1.0f)] float MaxVolume = 1.0f;

    [SerializeField][Range(0.0f, 3.0f)] float MinPitch = 1.0f;
    [SerializeField][Range(0.0f, 3.0f)] float MaxPitch = 1.0f;

    [SerializeField] bool IsLooping;

    public string AudioId => audioId;

    /// <summary>
    /// Editor clamping that keeps each Min no greater than its Max. When Min exceeds Max, Min is
    /// lowered to Max, so the second check in each pair then has nothing left to do.
    /// </summary>
    private void OnValidate()
    {
        if (MinVolume > MaxVolume)
        {
            MinVolume = MaxVolume;
        }
        if (MaxVolume < MinVolume)
        {
            MaxVolume = MinVolume;
        }

        if (MinPitch > MaxPitch)
        {
            MinPitch = MaxPitch;
        }
        if (MaxPitch < MinPitch)
        {
            MaxPitch = MinPitch;
        }
    }

    public FAudioData GetAudioData()
    {
        return new FAudioData
        {
            Clip = GetRandomAudioClip(),
            Volume = Random.Range(MinVolume, MaxVolume),
            Pitch = Random.Range(MinPitch, MaxPitch),
            IsLooping = IsLooping
        };
    }

    private AudioClip GetRandomAudioClip()
    {
        if(AudioClipList.Count == 0)
        {
            return null;
        }
        // A single entry is returned whatever its weight.
        if(AudioClipList.Count == 1)
        {
            return AudioClipList[0].Clip;
        }

        // With weights 100 and 50 the total is 150, and Random.Range(0,150) draws an int from 0 to
        // 149. Draws 0 to 99 go negative after subtracting 100 and pick the first clip; draws 100
        // to 149 go negative after subtracting 50 more and pick the second.
        int NumTotalAudio = 0;
        foreach (EHAudioClipFrequency Audio in AudioClipList)
        {
            NumTotalAudio += Audio.Frequency;
        }

        int RandomIndex = Random.Range(0, NumTotalAudio);
        foreach (EHAudioClipFrequency Audio in AudioClipList)
        {
            RandomIndex -= Audio.Frequency;
            if (RandomIndex < 0)
            {
                return Audio.Clip;
            }
        }

        return null;
    }
}

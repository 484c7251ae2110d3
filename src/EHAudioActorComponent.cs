/*
 * Plays sound effects for an actor from a serialized list of EHAudioSoundFX assets, which are
 * addressed by string ids such as the constants below. Awake caches the required AudioSource and
 * builds a dictionary from each asset's AudioId to its list index, so playing by id is a single
 * lookup. Each play stops the current sound first, so only one clip sounds at a time. While the
 * rollback flag is set, play requests are dropped.
 */
using UnityEngine;
using Unity.Netcode;
using System.Collections.Generic;



[RequireComponent(typeof(AudioSource))]
public class EHAudioActorComponent : EHActorComponent
{
    public const string DashSoundFX = "Dash";
    public const string HitConfirmSoundFX = "HitConfirm";
    public const string HitConfirmPenaltyFX = "penalty";
    public const string HitBlockSoundFX = "HitBlock";
    public const string JumpSoundFX = "Jump";

    private AudioSource AssociatedAudioSource;
    [SerializeField] private List<EHAudioSoundFX> SoundFXList;

    /// <summary>
    /// Built once in Awake, so reordering SoundFXList afterwards would make ids point at the wrong
    /// assets.
    /// </summary>
    private Dictionary<string, int> LookUpAudioDictionary = new Dictionary<string, int>();

  
    /// <summary>
    /// Set through OnRollbackStateChanged; play requests made while it is true are not queued or
    /// replayed later.
    /// </summary>
    private bool IsRollingBack;

    protected override void Awake()
    {
        base.Awake();
        AssociatedAudioSource = GetComponent<AudioSource>();
        InitializeAudio();
        BindIfNetworkedType(true);
    }

    private void OnDestroy()
    {
        BindIfNetworkedType(false);
    }


    public void PlayAudioClipById(string AudioId)
    {
        EHAudioSoundFX Clip = GetAudioSoundFX(AudioId);
        if (Clip == null)
        {
            Debug.LogWarning("Dis no find SoundFX with ID: " + AudioId);
            return;
        }

        PlayAudioClip(Clip);
    }

    public void PlayAudioClip(EHAudioSoundFX AudioFX)
    {
        if(IsRollingBack)
        {
            return;
        }

        StopAudio();
        FAudioData AudioData = AudioFX.GetAudioData();

        AssociatedAudioSource.clip = AudioData.Clip;
        AssociatedAudioSource.volume = AudioData.Volume;
        AssociatedAudioSource.pitch = AudioData.Pitch;
        AssociatedAudioSource.loop = AudioData.IsLooping;
        AssociatedAudioSource.Play();
    }



    public void StopAudio()
    {
        AssociatedAudioSource.Stop();
    }

    private void InitializeAudio()
    {
        for (int AudioIndex = 0; AudioIndex < SoundFXList.Count; AudioIndex++)
        {
            EHAudioSoundFX AudioFX = SoundFXList[AudioIndex];
            // Null list slots get no id but still take up an index, so the stored indices stay
            // aligned with the list.
            if (AudioFX)
            {
                // When two assets share an id, the first one in the list wins and later ones are
                // only logged.
                if (LookUpAudioDictionary.ContainsKey(AudioFX.AudioId))
                {
                    Debug.LogWarning("There is a duplicated Id: " + AudioFX.AudioId);
                    continue;
                }

                if(string.IsNullOrEmpty(AudioFX.AudioId))
                {
                    Debug.LogWarning("Invalid Id: " + AudioFX.AudioId);
                }

                LookUpAudioDictionary.Add(AudioFX.AudioId, AudioIndex);
            }
        }
    }

    private EHAudioSoundFX GetAudioSoundFX(string AudioId)
    {
        if (!LookUpAudioDictionary.ContainsKey(AudioId))
        {
            return null;
        }

        return SoundFXList[LookUpAudioDictionary[AudioId]];
    }



    private void BindIfNetworkedType(bool IsBinding)
    {
       
    }

    private void OnRollbackStateChanged(bool IsRollingBack)
    {
        this.IsRollingBack = IsRollingBack;
    }
}

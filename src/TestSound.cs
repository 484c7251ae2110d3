/*
 * Plays a configured sound effect through this object's AudioSource when OnButtonPressed is
 * called.
 */
using UnityEngine;
using UnityEngine.UI;

public class TestSound : MonoBehaviour
{
    private AudioSource audioSource;
    public EHAudioSoundFX AudioSoundFX;

    private void Awake()
    {
        audioSource = GetComponent<AudioSource>();
    }

    public void OnButtonPressed()
    {
        if (AudioSoundFX == null)
        {
            return;
        }

        // Stops any current clip first, so each press restarts playback with the new settings.
        audioSource.Stop();

        // The clip, volume, pitch and looping all come from the sound effect's audio data.
        FAudioData audioData = AudioSoundFX.GetAudioData();
        audioSource.clip = audioData.Clip;
        audioSource.volume = audioData.Volume;
        audioSource.pitch = audioData.Pitch;
        audioSource.loop = audioData.IsLooping;
        audioSource.Play();
    }
}
